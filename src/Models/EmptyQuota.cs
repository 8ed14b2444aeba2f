/*
 * One row of the empty quota list, with figures kept as strings and a display colour for each
 * variance.
 */
using Xamarin.Forms;

namespace VelriVan.Models
{
    public class EmptyQuota
    {
        public string Description { get; set; }
        public string ThresholdLock { get; set; }
        public string Variance { get; set; }
        public string VarianceDouble { get; set; }
        public Color varianceColor { get; set; }
        public Color varianceDoubleColor { get; set; }
    }
}
