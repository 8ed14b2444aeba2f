/*
 * Posts container search parameters to the ContainerInquiryService endpoint and returns the
 * matching records as a list. After deserializing, the first record whose ColumnValue is exactly
 * 'Remarks' has its '%'-separated DataValue rewritten into trimmed, CRLF-separated lines. Every
 * failure is swallowed, and the list is returned as far as it got.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using VelriVan.Models;
using System.Threading.Tasks;
using System.Text;
using System.Net.Http.Headers;
using System.Linq;
using VelriVan.Services.Interface;
using Newtonsoft.Json;

namespace VelriVan.Services
{
    public class ContainerInquiryService : IContainerInquiry<ContainerRecord>
    {
        public ContainerInquiryService()
        {

        }

        public async Task<IEnumerable<ContainerRecord>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams)
        {
            return await LoadData(containerRecordParams);
        }

        private async Task<IEnumerable<ContainerRecord>> LoadData(ContainerRecordParams containerRecordParams)
        {
            HttpClient httpClient = new HttpClient();
            // A buffered body larger than 2,000,000 bytes throws and ends in the catch with an
            // empty list.
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/ContainerInquiryService.svc/GetContainerRecords";
            // Stays empty on a non-success status, so callers get no records rather than null.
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

                var content = new StringContent(JsonConvert.SerializeObject(containerRecordParams, settings), Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    containerRecords = JsonConvert.DeserializeObject<List<ContainerRecord>>(result, settings);
                }

                // The match is case-sensitive and only the first Remarks record is rewritten; any
                // later duplicates keep their '%' text.
                if (containerRecords.Where(x => x.ColumnValue == "Remarks").FirstOrDefault() != null)
                {
                    ContainerRecord containerRecord = containerRecords.Where(x => x.ColumnValue == "Remarks").FirstOrDefault();

                    // 'Gate%  hold ' becomes 'Gate\r\nhold'. An empty leading piece vanishes
                    // because the accumulator is still empty when it is trimmed.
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
                    containerRecord.DataValue = newVal;
                }

                return containerRecords;
            }
            catch (Exception)
            {
                // If the rewrite throws, for example on a null DataValue, the list that was
                // already deserialized is returned with that record untouched.
                return containerRecords;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
