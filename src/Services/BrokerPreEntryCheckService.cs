/*
 * Wraps three calls to the port's BrokerPreEntryCheckService: a lookup that posts search
 * parameters and returns one ContainerRecord, a GET that lists boom gates, and a post that
 * overrides a boom gate. Each public method just awaits a private worker. Each worker builds its
 * own HttpClient, uses the same JSON settings and disposes the client in finally. The two reads
 * swallow any exception and hand back whatever they had built, while the override rethrows. The
 * lookup also rewrites the record's DataValue, turning '%'-separated segments into trimmed lines.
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
    public class BrokerPreEntryCheckService : IBrokerPreEntryCheck<ContainerRecord>
    {
        public BrokerPreEntryCheckService()
        {
        }

        public async Task<ContainerRecord> GetSearchItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await LoadData(containerRecordParams);
        }

        public async Task<IEnumerable<ContainerRecord>> LoadBoothItemsAsync()
        {
            return await LoadBooth();
        }

        public async Task<ContainerRecord> SendOverrideItemsAsync(BoomGateParam boomGateParam)
        {
            return await SendOverride(boomGateParam);
        }

        /// <summary>
        /// Returns an empty list when the status is not a success or when anything throws, so
        /// callers cannot tell a failure from a gate list with no entries.
        /// </summary>
        private async Task<List<ContainerRecord>> LoadBooth()
        {
            HttpClient httpClient = new HttpClient();
            // Caps the buffered response at 2,000,000 bytes; a larger body makes the call throw,
            // which here ends in the catch and an empty list.
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/BrokerPreEntryCheckService.svc/GetBoomGates";
            List<ContainerRecord> containerRecords = new List<ContainerRecord>();

            try
            {
                // NullValueHandling.Ignore skips nulls and MissingMemberHandling.Ignore lets
                // unknown JSON fields pass. When writing, DateFormatString takes precedence over
                // DateFormatHandling, so dates go out as text in that pattern rather than in the
                // /Date()/ form.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                HttpResponseMessage response = await httpClient.GetAsync(new Uri(RestUrl)).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerRecords = JsonConvert.DeserializeObject<List<ContainerRecord>>(result, settings);
                }

                return containerRecords;
            }
            catch (Exception)
            {
                // An unreachable host, an oversize body or malformed JSON all land here and yield
                // the empty list.
                return containerRecords;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Posts the override and returns the server's record; on a failed status the caller gets a
        /// blank ContainerRecord, and a request that does not complete throws to the caller.
        /// </summary>
        private async Task<ContainerRecord> SendOverride(BoomGateParam boomGateParam)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/BrokerPreEntryCheckService.svc/OverrideBoomGate";
            // Starts as a blank record so a non-success status still returns a non-null object.
            ContainerRecord containerRecord = new ContainerRecord();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var content = new StringContent(JsonConvert.SerializeObject(boomGateParam, settings), Encoding.UTF8, "application/json");
                // Replaces the content type that the StringContent constructor set, dropping its
                // charset parameter, so the request goes out as bare application/json.
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerRecord = JsonConvert.DeserializeObject<ContainerRecord>(result, settings);
                }

                return containerRecord;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Returns a blank record when the status fails. Any exception, including one from the
        /// reformatting below, returns the record as it stood at that moment.
        /// </summary>
        private async Task<ContainerRecord> LoadData(ContainerRecordParams containerRecordParams)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/BrokerPreEntryCheckService.svc/GetBrokerPreEntryCheck";
            ContainerRecord containerRecord = new ContainerRecord();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var content = new StringContent(JsonConvert.SerializeObject(containerRecordParams, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerRecord = JsonConvert.DeserializeObject<ContainerRecord>(result, settings);
                }

                // Splits on '%' and rejoins the trimmed pieces with CRLF, so 'A % B%C' becomes
                // 'A\r\nB\r\nC'. The loop tests for an empty accumulator rather than the first
                // index, so leading blank pieces are dropped ('%A' gives 'A') while later ones
                // stay as blank lines ('A%%B' gives A, a blank line, B). If DataValue is null,
                // Split throws and the catch returns the record unchanged.
                string[] values = containerRecord.DataValue.Split('%');
                string newVal = string.Empty;
                foreach (string s in values)
                {
                    if (newVal == string.Empty)
                    {
                        newVal = s.Trim();
                    }
                    else
                    {
                        newVal = newVal + "\r\n" + s.Trim();
                    }
                }
                // Only reached when the whole loop ran, so DataValue is never left half rewritten.
                containerRecord.DataValue = newVal;

                return containerRecord;
            }
            catch (Exception)
            {
                return containerRecord;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
