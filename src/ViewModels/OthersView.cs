/*
 * Backs two email requests. Both commands copy the bound emailAddress and bodyMessage into an
 * EmailSender and pass it to the miscellaneous service, one to send a message and one to send the
 * password. The commands share the inherited IsBusy flag, so only one request runs at a time. Each
 * shows a loading dialog around the call and reports the outcome in an alert titled "Contact Us"
 * or "Forgot Password".
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace VelriVan.ViewModels
{
    public class OthersView : BaseView
    {
        /// <summary>
        /// Looked up on each access; a new MiscellaneousService is used when DependencyService has
        /// nothing registered.
        /// </summary>
        public IMiscellaneous<UserInformation> userInfo => DependencyService.Get<IMiscellaneous<UserInformation>>() ?? new MiscellaneousService();
        public Command SendMailItemsCommand { get; set; }
        public Command SendPasswordItemsCommand { get; set; }

        /// <summary>
        /// Starts as "" so an untouched field is sent as an empty string, not null.
        /// </summary>
        private string _emailAddress = "";
        public string emailAddress { get { return _emailAddress; } set { SetProperty(ref _emailAddress, value); } }

        private string _bodyMessage = "";
        public string bodyMessage { get { return _bodyMessage; } set { SetProperty(ref _bodyMessage, value); } }
        public OthersView()
        {
            SendMailItemsCommand = new Command(async () => await ExecuteSendMailCommand());
            SendPasswordItemsCommand = new Command(async () => await ExecuteSendPasswordCommand());
        }
        /// <summary>
        /// A null result or a null EmailStatus shows the generic error; otherwise the service's own
        /// EmailStatus text is shown as the alert message.
        /// </summary>
        private async Task ExecuteSendMailCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                EmailSender emailSender = new EmailSender();

                emailSender.BodyMessage = bodyMessage;
                emailSender.Sender = emailAddress;

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Sending mail, please wait .."));
                await Task.Run(async () =>
                {
                    EmailResult items = await userInfo.SendMailItemsAsync(emailSender);
                    if (items == null)
                    {
                        ShowAlert("Something went wrong, please try again.", "Contact Us");
                    }
                    else
                    {
                        if (items.EmailStatus == null)
                        {
                            ShowAlert("Something went wrong, please try again.", "Contact Us");
                            // Returns from the lambda only, so the background task completes
                            // normally and the continuation still hides the dialog.
                            return;
                        }
                        ShowAlert(items.EmailStatus, "Contact Us");
                    }
            })
                .ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
                    // Rethrows a fault from the background task after hiding the dialog, so a
                    // service exception reaches the catch and gets the generic alert.
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Contact Us");
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Mirrors ExecuteSendMailCommand but calls SendPasswordItemsAsync with the same two
        /// fields, so the bound bodyMessage is sent here too.
        /// </summary>
        private async Task ExecuteSendPasswordCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                EmailSender emailSender = new EmailSender();

                emailSender.BodyMessage = bodyMessage;
                emailSender.Sender = emailAddress;

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Retrieving and sending password, please wait .."));
                await Task.Run(async () =>
                {
                    EmailResult items = await userInfo.SendPasswordItemsAsync(emailSender);
                    if (items == null)
                    {
                        ShowAlert("Something went wrong, please try again.", "Forgot Password");
                    }else
                    {
                        if(items.EmailStatus == null)
                        {
                            ShowAlert("Something went wrong, please try again.", "Forgot Password");
                            // Same early exit as in the mail command; the continuation still hides
                            // the dialog.
                            return;
                        }
                        ShowAlert(items.EmailStatus, "Forgot Password");
                    }
                })
                .ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Forgot Password");
            }
            finally
            {
                // Cleared only after the continuation finishes, so any tap while the dialog is up
                // hits the IsBusy guard and is ignored.
                IsBusy = false;
            }
        }
    }
}
