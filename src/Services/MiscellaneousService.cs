/*
 * Talks to the billing host's miscellaneous service. It validates a login by posting
 * UserInformation, and sends mail or a password by posting EmailSender. Each public method awaits
 * one private method, and each of those serializes its argument to JSON, POSTs it to a fixed path
 * under App.BillingHost and deserializes the reply into UserInformation or EmailResult. No fields
 * are kept, and a failed or non-2xx call comes back as a new, empty result object instead of an
 * exception.
 */
using VelriVan.Models;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace VelriVan.Services
{
    /// <summary>
    /// Stateless; every call creates and disposes its own HttpClient.
    /// </summary>
    public class MiscellaneousService: IMiscellaneous<UserInformation>
    {
        public MiscellaneousService()
        {
        }

        /// <summary>
        /// Returns the user record the service answers with; an empty UserInformation means the
        /// call did not succeed or its reply could not be read.
        /// </summary>
        public async Task<UserInformation> GetSearchItemsAsync(UserInformation userInformation)
        {
            return await LoadData(userInformation);
        }

        public async Task<EmailResult> SendMailItemsAsync(EmailSender emailSender)
        {
            return await SendMail(emailSender);
        }

        public async Task<EmailResult> SendPasswordItemsAsync(EmailSender emailSender)
        {
            return await SendPassword(emailSender);
        }

        /// <summary>
        /// Uses the same request pattern as the invoice loaders: its own HttpClient capped at
        /// 2,000,000 buffered bytes, the same serializer settings, a POST, then parsing only on a
        /// 2xx status.
        /// </summary>
        async Task<UserInformation> LoadData(UserInformation userInformation)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/MiscellaneousService.svc/ValidateLogIn";

            var user = new UserInformation();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                // The caller's UserInformation becomes the request body with its null properties
                // omitted. A new object built from the reply is returned, and the argument itself
                // is not updated.
                var jsonData = JsonConvert.SerializeObject(userInformation, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                // On a non-success status the body is never read, and the blank user built above
                // is returned.
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // Expects a single JSON object; an array or malformed body throws and is
                    // handled by the catch.
                    user = JsonConvert.DeserializeObject<UserInformation>(result, settings);
                }

                return user;
            }
            catch (Exception ex)
            {
                // Any exception, including a bad URI or an oversized reply, yields the blank user
                // and is otherwise discarded.
                return user;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Posts the EmailSender to SendMail; the outcome is whatever EmailResult the service
        /// returns, or an empty one on failure.
        /// </summary>
        async Task<EmailResult> SendMail(EmailSender emailSender)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/MiscellaneousService.svc/SendMail";

            var emailResult = new EmailResult();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(emailSender, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // Fields in the reply with no matching EmailResult property are skipped rather
                    // than causing an error.
                    emailResult = JsonConvert.DeserializeObject<EmailResult>(result, settings);
                }

                return emailResult;
            }
            catch (Exception ex)
            {
                // A network failure or a parse failure both leave the caller with the empty
                // EmailResult, so the two cannot be told apart here.
                return emailResult;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// Identical to SendMail except for the SendPassword endpoint, so the two methods differ
        /// only in what the service does with the request.
        /// </summary>
        async Task<EmailResult> SendPassword(EmailSender emailSender)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.MaxResponseContentBufferSize = 1000000 * 2;
            string RestUrl = App.BillingHost + "/MobilePortServices/Services/MiscellaneousService.svc/SendPassword";

            var emailResult = new EmailResult();

            try
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateFormatString = "MMM dd, yyyy hh:mm:ss tt"
                };

                var jsonData = JsonConvert.SerializeObject(emailSender, settings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(new Uri(RestUrl), content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The reply replaces the preset empty EmailResult only when the status is
                    // successful and parsing works.
                    emailResult = JsonConvert.DeserializeObject<EmailResult>(result, settings);
                }

                return emailResult;
            }
            catch (Exception ex)
            {
                return emailResult;
            }
            finally
            {
                // Disposes the per-call client on every exit path, including after a caught
                // exception.
                httpClient.Dispose();
            }
        }
    }
}
