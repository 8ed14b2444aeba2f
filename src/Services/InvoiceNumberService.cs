/*
 * Fetches invoice data from the billing host over HTTP: invoice-number search results, a single
 * invoice header, and arrastre, storage and reefer proforma objects. Each public Get…ItemsAsync
 * method only awaits a private loader. Every loader follows the same path: serialize the
 * BillingParameters to JSON, POST it to its own endpoint under App.BillingHost, and deserialize
 * the reply into the result type. The class keeps no fields, so calls share no state within it. A
 * failed request or an unreadable reply comes back as a freshly constructed default object rather
 * than as an exception.
 */
using VelriVan.Models;
using VelriVan.Models.Proforma;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace VelriVan.Services
{
    /// <summary>
    /// Has no fields; each request builds its own HttpClient and serializer settings, so one
    /// instance can serve any number of calls.
    /// </summary>
    public class InvoiceNumberService : IInvoiceNumber<InvoiceNumber>
    {
        public InvoiceNumberService()
        {
        }

        /// <summary>
        /// On a non-success status or a caught exception, the caller receives a new, empty Arrastre
        /// rather than an error.
        /// </summary>
        public async Task<Arrastre> GetArrastreItemsAsync(BillingParameters billingParameters)
        {
            return await LoadArrastre(billingParameters);
        }

        /// <summary>
        /// Yields only the first header of the list the service sends; LoadHeader shows what
        /// happens when that list is empty.
        /// </summary>
        public async Task<InvoiceHeader> GetDetailsItemsAsync(BillingParameters billingParameters)
        {
            return await LoadHeader(billingParameters);
        }

        public async Task<Reefer> GetReeferItemsAsync(BillingParameters billingParameters)
        {
            return await LoadReefer(billingParameters);
        }

        /// <summary>
        /// Yields an empty list on failure, so an empty result can mean either no matches or no
        /// usable answer.
        /// </summary>
        public async Task<IEnumerable<InvoiceNumber>> GetSearchItemsAsync(BillingParameters billingParameters)
        {
            return await LoadData(billingParameters);
        }

        public async Task<Storage> GetStorageItemsAsync(BillingParameters billingParameters)
        {
            return await LoadStorage(billingParameters);
        }

        /// <summary>
        /// This is the template all five loaders share: the serialized parameters go in the POST
        /// body, and the reply is read only when the status code is in the 200–299 range.
        /// </summary>
        async Task<IEnumerable<InvoiceNumber>> LoadData(BillingParameters billingParameters)
        {
            // A new client is made for each call and released in the finally block, whether the
            // method returns normally or after a caught exception.
            HttpClient httpClient = new HttpClient();
            // Caps the buffered reply at 2,000,000 bytes (1000000 * 2); a larger body makes the
            // request throw, and the catch below turns that into the default result.
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            // If App.BillingHost plus this path is not an absolute URI, new Uri throws inside the
            // try and the empty list is returned.
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/InvoiceNumberService.svc/GetInvoiceNumber";

            var invoiceNumbers = new List<InvoiceNumber>();

            try
            {
                // NullValueHandling.Ignore leaves null properties of the parameters out of the
                // request body. MissingMemberHandling.Ignore lets reply fields with no matching
                // property pass. Because DateFormatString is set, dates are written and parsed
                // with that pattern (three-letter month, two-digit day, four-digit year, 12-hour
                // time with an AM/PM marker) instead of the Microsoft /Date()/ form named by
                // DateFormatHandling.
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(billingParameters, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                // Replaces the header StringContent already set, which carries a charset
                // parameter, with a bare application/json type.
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                // ConfigureAwait(false) lets the rest of the method resume on any thread rather
                // than on the caller's context.
                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // Parses the body as a JSON array; a body of any other shape throws, and the
                    // catch returns the empty list.
                    invoiceNumbers = JsonConvert.DeserializeObject<List<InvoiceNumber>>(result, settings);
                }

                return invoiceNumbers;
            }
            catch (Exception ex)
            {
                // Every exception ends here, whether it comes from the network, the URI, the
                // buffer limit or the JSON, and the exception object is discarded.
                return invoiceNumbers;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Uses the same request flow as LoadData against GetInvoiceDetails, but keeps only the
        /// first element of the list the service replies with.
        /// </summary>
        async Task<InvoiceHeader> LoadHeader(BillingParameters billingParameters)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/InvoiceNumberService.svc/GetInvoiceDetails";

            var invoiceHeaders = new List<InvoiceHeader>();
            // Built up front so the method has a header to return when the status is not
            // successful or a later step throws.
            InvoiceHeader invoiceHeader = new InvoiceHeader();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(billingParameters, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    invoiceHeaders = JsonConvert.DeserializeObject<List<InvoiceHeader>>(result, settings);

                    // An empty list throws ArgumentOutOfRangeException and a null list throws
                    // NullReferenceException. Both are caught, and the blank header from above is
                    // returned because this assignment never ran. Any elements after index 0 are
                    // dropped.
                    invoiceHeader = invoiceHeaders[0];
                }

                return invoiceHeader;
            }
            catch (Exception ex)
            {
                // Returns either the blank header or the first element, depending on whether the
                // indexing above completed.
                return invoiceHeader;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Posts to CreateArrastreProforma and deserializes a single Arrastre object, not a list.
        /// </summary>
        async Task<Arrastre> LoadArrastre(BillingParameters billingParameters)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/InvoiceNumberService.svc/CreateArrastreProforma";

            var arrastre = new Arrastre();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(billingParameters, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    arrastre = JsonConvert.DeserializeObject<Arrastre>(result, settings);
                }

                return arrastre;
            }
            catch (Exception ex)
            {
                return arrastre;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Follows the same flow against the storage proforma endpoint, yielding the service's
        /// Storage object or an empty one on failure.
        /// </summary>
        async Task<Storage> LoadStorage(BillingParameters billingParameters)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/InvoiceNumberService.svc/CreateStorageProforma";

            var storage = new Storage();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(billingParameters, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // Parses the body as one JSON object; an array body throws and falls to the
                    // catch, which keeps the empty Storage.
                    storage = JsonConvert.DeserializeObject<Storage>(result, settings);
                }

                return storage;
            }
            catch (Exception ex)
            {
                return storage;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Follows the same flow against the reefer proforma endpoint, yielding a Reefer object or
        /// an empty one on failure.
        /// </summary>
        async Task<Reefer> LoadReefer(BillingParameters billingParameters)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/InvoiceNumberService.svc/CreateReeferProforma";

            var reefer = new Reefer();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(billingParameters, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    reefer = JsonConvert.DeserializeObject<Reefer>(result, settings);
                }

                return reefer;
            }
            catch (Exception ex)
            {
                return reefer;
            }
            finally
            {
                // The finally block runs after the return value above is computed, so the client
                // is disposed only once the reply has been fully read.
                httpClient.Dispose();
            }
        }
    }
}
