/*
 * Reads and updates records through the GetSLEIR and UpdateSLEIR endpoints of
 * DemurrageValidityService. Both public methods await a private worker that posts a JSON body and
 * deserializes a ContainerRecord list, each with its own HttpClient disposed in finally. The read
 * swallows any exception and returns an empty list. The update rethrows transport and parsing
 * failures, so its caller can tell them apart from an empty answer.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using VelriVan.Models;
using System.Threading.Tasks;
using System.Text;
using System.Net.Http.Headers;
using VelriVan.Services.Interface;
using Newtonsoft.Json;

namespace VelriVan.Services
{
    public class DemurrageValidityService : IDemurrageValidity<ContainerRecord>
    {
        public DemurrageValidityService()
        {

        }

        public async Task<IEnumerable<ContainerRecord>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await LoadData(containerRecordParams);
        }

        public async Task<IEnumerable<ContainerRecord>> UpdateItemsAsync(DemurrageValidity demurrageValidity)
        {
            return await UpdateData(demurrageValidity);
        }

        /// <summary>
        /// Posts the search parameters to GetSLEIR; a non-success status or any exception yields an
        /// empty list.
        /// </summary>
        private async Task<IEnumerable<ContainerRecord>> LoadData(ContainerRecordParams containerRecordParams)
        {
            HttpClient httpClient = new HttpClient();
            // A body beyond 2,000,000 bytes throws: the read swallows it, while the update passes
            // it up.
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/DemurrageValidityService.svc/GetSLEIR";
            List<ContainerRecord> containerRecords = new List<ContainerRecord>();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                // Dates in the parameters are written with the DateFormatString pattern, which
                // overrides DateFormatHandling when writing.
                var content = new StringContent(JsonConvert.SerializeObject(containerRecordParams, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerRecords = JsonConvert.DeserializeObject<List<ContainerRecord>>(result, settings);
                }

                return containerRecords;
            }
            catch (Exception)
            {
                return containerRecords;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Write side; an empty result means the update was rejected or answered with an error
        /// status, and a request that does not complete throws to the caller.
        /// </summary>
        private async Task<IEnumerable<ContainerRecord>> UpdateData(DemurrageValidity demurrageValidity)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/DemurrageValidityService.svc/UpdateSLEIR";
            // Created before the request so the error-status path has a non-null result to return.
            List<ContainerRecord> containerRecords = new List<ContainerRecord>();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                // The DemurrageValidity object is sent whole, and null members are omitted from
                // the JSON under NullValueHandling.Ignore.
                var content = new StringContent(JsonConvert.SerializeObject(demurrageValidity, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // Whatever list the server returns, possibly empty, becomes the result; a
                    // malformed body throws here and is rethrown below.
                    containerRecords = JsonConvert.DeserializeObject<List<ContainerRecord>>(result, settings);
                }

                return containerRecords;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, and the finally block still
                // disposes the client before the exception reaches the caller.
                throw;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
