/*
 * Checks a user name and password with the service and, on success, records the user's details in
 * SecureStorage. ExecuteSearchItemsCommand clears the IsLogIn flag and sends the credentials from
 * a worker thread. It accepts the response only when it is non-null and has a user name that is
 * not blank after trimming. It then stores company, full name, user name, two access flags and the
 * boom-gate settings, and sets IsLogIn last. It returns true only in that case, and false when
 * busy, rejected or failing.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VelriVan.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.ViewModels
{
    public class LogInPageView : BaseView
    {
        public IMiscellaneous<UserInformation> userInfo => DependencyService.Get<IMiscellaneous<UserInformation>>() ?? new MiscellaneousService();

        public Command SearchItemsCommand { get; set; }

        private string _userName = "";
        private string _passWord = "";

        public string userName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string passWord
        {
            get => _passWord;
            set => SetProperty(ref _passWord, value);
        }

        public LogInPageView()
        {
        }

        public async Task<bool> ExecuteSearchItemsCommand()
        {
            // A call made while a check is running returns false at once, without contacting the
            // service.
            if (IsBusy) return false;

            IsBusy = true;

            try
            {
                // Removing the flag first means a rejected or failed attempt leaves no IsLogIn
                // flag from an earlier session.
                SecureStorage.Remove("IsLogIn");

                // Captured by the worker lambda and read after the await, so the value set on the
                // worker thread is the one the method returns.
                bool isValid = false;

                UserInformation userInformation = new UserInformation();

                userInformation.UserName = userName;
                userInformation.Password = passWord;

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Validating credentials, please wait ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await userInfo.GetSearchItemsAsync(userInformation);

                    if (items != null)
                    {
                        if (items.UserName != null)
                        {
                            // A user name made only of spaces counts as a rejection, the same as a
                            // null response or a null user name.
                            if (items.UserName.Trim() != "")
                            {
                                await SecureStorage.SetAsync("Company", items.Company);
                                await SecureStorage.SetAsync("Fullname", items.Fullname);
                                await SecureStorage.SetAsync("UserName", items.UserName);

                                // IsSLEIR is compared with 1 and IsPRIRETIA with true, but both
                                // are stored as the string "1" or "0".
                                await SecureStorage.SetAsync("IsSLEIR", items.IsSLEIR == 1 ? "1" : "0");
                                await SecureStorage.SetAsync("IsPRIRETIA", items.IsPRIRETIA == true ? "1" : "0");

                                if (items.WithBoomGate == true)
                                {
                                    await SecureStorage.SetAsync("WithBoomGate", "1");
                                    await SecureStorage.SetAsync("SecurityCode", items.SecurityCode);
                                }
                                else
                                {
                                    await SecureStorage.SetAsync("WithBoomGate", "0");
                                    // Without a boom gate, the security code is overwritten with
                                    // an empty string, so a code saved by an earlier login does
                                    // not remain.
                                    await SecureStorage.SetAsync("SecurityCode", "");
                                }

                                isValid = true;

                                // Written after every other value, so the flag is set only when
                                // all the earlier writes completed without throwing.
                                await SecureStorage.SetAsync("IsLogIn", "1");
                            }
                            else
                            {
                                isValid = false;
                            }
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                    else
                    {
                        isValid = false;
                    }

                }).ContinueWith((result) =>
                {
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    // GetResult rethrows a worker failure, which sends it to the catch, and the
                    // catch returns false.
                    result.GetAwaiter().GetResult();
                });

                return isValid;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
