/*
 * Fetches the empty quota list with a GET and tags each entry with Xamarin.Forms colors for
 * display. A pass after deserializing sets the colors: a locked threshold wins, otherwise each
 * variance is banded into red, yellow or green. Any failure returns the list as it stood, empty
 * before deserialization and partly colored if the pass stopped midway.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using System.Collections.Generic;
using VelriVan.Models;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using VelriVan.Services.Interface;
using Newtonsoft.Json;

namespace VelriVan.Services
{
    public class EmptyQuotaService : IEmptyQuota<EmptyQuota>
    {
        public EmptyQuotaService()
        {

        }

        public async Task<IEnumerable<EmptyQuota>> GetItemsAsync()
        {
            return await LoadData();
        }

        /// <summary>
        /// varianceColor follows Variance and varianceDoubleColor follows VarianceDouble; a
        /// threshold lock turns both red regardless of variance.
        /// </summary>
        private async Task<IEnumerable<EmptyQuota>> LoadData()
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 2000000;

            string RestUrl = App.MobilePortHost + "/MobilePortServices/Services/EmptyQuotaService.svc/GetEmptyQuotas";
            List<EmptyQuota> emptyQuotas = new List<EmptyQuota>();

            try
            {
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
                    emptyQuotas = JsonConvert.DeserializeObject<List<EmptyQuota>>(result, settings);
                }

                // Runs even after a failed status; the list is then empty and the loop does
                // nothing.
                foreach(EmptyQuota emptyQuota in emptyQuotas)
                {
                    // The match is exact and case-sensitive after trimming, so 'y' or 'Yes' counts
                    // as unlocked. A null ThresholdLock throws and ends the pass.
                    if(emptyQuota.ThresholdLock.Trim() == "Y")
                    {
                        emptyQuota.varianceColor = Color.Red;
                        emptyQuota.varianceDoubleColor = Color.Red;
                    }
                    else
                    {
                        // Bands: 0 or below is red, 1 to 20 is yellow, above 20 is green; for
                        // example 0 gives red, 15 yellow and 21 green. Convert.ToInt16 throws when
                        // the value can't be read as a 16-bit integer, which stops the coloring at
                        // that entry.
                        if(Convert.ToInt16(emptyQuota.Variance) <= 0)
                        {
                            emptyQuota.varianceColor = Color.Red;
                        }
                        else if (Convert.ToInt16(emptyQuota.Variance) <= 20)
                        {
                            emptyQuota.varianceColor = Color.Yellow;
                        }
                        else
                        {
                            emptyQuota.varianceColor = Color.Green;
                        }

                        // The same bands are applied on their own, so an entry can show a green
                        // Variance beside a red VarianceDouble.
                        if(Convert.ToInt16(emptyQuota.VarianceDouble) <= 0)
                        {
                            emptyQuota.varianceDoubleColor = Color.Red;
                        }
                        else if (Convert.ToInt16(emptyQuota.VarianceDouble) <= 20)
                        {
                            emptyQuota.varianceDoubleColor = Color.Yellow;
                        }
                        else
                        {
                            emptyQuota.varianceDoubleColor = Color.Green;
                        }
                    }
                }
                return emptyQuotas;
            }
            catch (Exception)
            {
                // Entries before a throwing one keep their colors; that entry and the later ones
                // are left uncolored by this pass.
                return emptyQuotas;
            }
            finally
            {
                httpClient.Dispose();
            }
        }
    }
}
