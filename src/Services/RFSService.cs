/*
 * Sends each RFS call to its own RFSService.svc path through ServiceRequest.PostAsync, passing the
 * request body and an empty object of the expected result type. The header, customer and service
 * lookups all take the same ContainerRecordParams, and the save posts the edited RFSHeader
 * together with its detail lines.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.Services
{
    /// <summary>
    /// Client for requests for services: the container's header, the customer and service lists,
    /// and the save.
    /// </summary>
    public class RFSService : IRFSService<RFSHeader>
    {
        public async Task<RFSHeader> GetSearchItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await ServiceRequest.PostAsync("RFSService.svc/GetContainerDetails", containerRecordParams, new RFSHeader());
        }

        public async Task<IEnumerable<CustomerData>> LoadCustomerItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await ServiceRequest.PostAsync("RFSService.svc/GetCustomers", containerRecordParams, new List<CustomerData>());
        }

        public async Task<IEnumerable<ServiceData>> LoadServiceItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await ServiceRequest.PostAsync("RFSService.svc/GetServices", containerRecordParams, new List<ServiceData>());
        }

        /// <summary>
        /// The save's answer is typed as a single ContainerRecord row, not as an RFSHeader.
        /// </summary>
        public async Task<ContainerRecord> UpdateItemsAsync(RFSHeader rfsHeader)
        {
            return await ServiceRequest.PostAsync("RFSService.svc/SaveRFS", rfsHeader, new ContainerRecord());
        }
    }
}
