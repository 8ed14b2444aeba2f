/*
 * Posts billing parameters to the OLRS endpoint and returns the deserialized ContainerOLRS list.
 * Each call creates and disposes its own HttpClient and sends the parameters as JSON with the same
 * settings used for reading. A failed status or any exception returns an empty list, so an error
 * and an empty result look alike to callers.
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
    public class ContainerOLRSService : IContainerOLRS<ContainerOLRS>
    {
        public ContainerOLRSService()
        {

        }

        public async Task<IEnumerable<ContainerOLRS>> GetSearchItemsAsync(BillingParameters billingParameters)
        {
            return await LoadData(billingParameters);
        }

        private async Task<IEnumerable<ContainerOLRS>> LoadData(BillingParameters billingParameters)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/OLRSService.svc/GetOLRS";
            List<ContainerOLRS> containerOLRS = new List<ContainerOLRS>();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                // Null properties of billingParameters are left out of the body because of
                // NullValueHandling.Ignore, so the server sees them as absent rather than null.
                var content = new StringContent(JsonConvert.SerializeObject(billingParameters, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerOLRS = JsonConvert.DeserializeObject<List<ContainerOLRS>>(result, settings);
                }

                return containerOLRS;
            }
            catch (Exception)
            {
                // An unreachable host, an oversize body or malformed JSON all end here with the
                // empty list.
                return containerOLRS;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
