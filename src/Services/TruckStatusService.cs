using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.Services
{
    /// <summary>
    /// Client for truck status; the plate number travels as CN.
    /// </summary>
    public class TruckStatusService : ITruckStatus<ContainerRecord>
    {
        public async Task<IEnumerable<ContainerRecord>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await ServiceRequest.PostAsync("TruckStatusService.svc/GetTruckStatus", containerRecordParams, new List<ContainerRecord>());
        }
    }
}
