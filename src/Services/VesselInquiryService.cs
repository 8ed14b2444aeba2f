using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.Services
{
    /// <summary>
    /// Client for the vessel schedules within a date range.
    /// </summary>
    public class VesselInquiryService : IVesselInquiry<VesselHeader>
    {
        public async Task<IEnumerable<VesselHeader>> GetSearchItemsAsync(QueryDateRange queryDateRange)
        {
            return await ServiceRequest.PostAsync("VesselInquiryService.svc/GetVesselSchedules", queryDateRange, new List<VesselHeader>());
        }
    }
}
