/*
 * Sends an object as JSON to a named path under App.MobilePortHost and decodes the reply with the
 * same serializer settings. Requests and replies therefore share one date format, and both skip
 * null and unknown members. A new HttpClient is made and disposed on each call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VelriVan.Services
{
    /// <summary>
    /// The post the newer clients share, in the pattern of the other services: the reply is
    /// decoded into T, and on a failed status or any exception the caller gets the default passed
    /// in.
    /// </summary>
    static class ServiceRequest
    {
        public static async Task<T> PostAsync<T>(string service, object data, T result)
        {
            HttpClient httpClient = new HttpClient();
            // A reply larger than 2,000,000 bytes makes the read throw, and the catch then returns
            // the default.
            httpClient.MaxResponseContentBufferSize = 2000000;

            // For example, "TruckStatusService.svc/GetTruckStatus" becomes MobilePortHost +
            // "/MobilePortServices/Services/TruckStatusService.svc/GetTruckStatus".
            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/" + service;

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var content = new StringContent(JsonConvert.SerializeObject(data, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                // On a non-success status the body is never read and the default comes back
                // unchanged.
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    // A body of "null" decodes to null, which replaces the default.
                    result = JsonConvert.DeserializeObject<T>(json, settings);
                }

                return result;
            }
            catch (Exception)
            {
                return result;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
