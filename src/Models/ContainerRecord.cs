/*
 * One label/value row of a result list, plus the line break mode for its value.
 */
using Xamarin.Forms;

namespace VelriVan.Models
{
    public class ContainerRecord
    {
        public string ColumnValue { get; set; }
        public string DataValue { get; set; }
        public LineBreakMode lineBreakMode { get; set; }
    }
}
