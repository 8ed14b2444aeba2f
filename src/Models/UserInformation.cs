/*
 * Carries one user's account, contact and access settings as plain properties.
 */
namespace VelriVan.Models
{
    public class UserInformation
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Fullname { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string Designation { get; set; }
        public string Department { get; set; }
        public string Phone { get; set; }
        public bool IsChanged { get; set; }
        /// <summary>
        /// IsSLEIR is an int, while IsPRIRETIA and WithBoomGate are bools. WithBoomGate's explicit
        /// false matches the bool default.
        /// </summary>
        public int IsSLEIR { get; set; }
        public bool IsPRIRETIA { get; set; }
        public bool WithBoomGate { get; set; } = false;
        public string SecurityCode { get; set; }
    }
}
