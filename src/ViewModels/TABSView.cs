/*
 * A view model for four inquiries by TIN over a date range, all sent through ITABSInquiry with the
 * same parameter shape: dates as yyyy-MM-dd text and a location fixed at 1. The transaction,
 * penalty and rebate searches all replace tabsTransactions, so they share one list and the most
 * recent search decides what it shows. The balance search fills tabsBalances and sums its rows
 * into totalBalance. Each search shows a loading dialog during the call, reports any failure with
 * an alert titled after the search, and is skipped while another holds IsBusy.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;

using VelriVan.Services;
using VelriVan.Services.Interface;
using VelriVan.Views;
using VelriVan.Models;
using System.Collections.ObjectModel;

namespace VelriVan.ViewModels
{
    public class TABSView : BaseView
    {
        /// <summary>
        /// Resolved on every access; when there is no DependencyService registration, each read
        /// builds a new TABSInquiryService.
        /// </summary>
        public ITABSInquiry<TABSTransactions> tabsInquiry => DependencyService.Get<ITABSInquiry<TABSTransactions>>() ?? new TABSInquiryService();        
        /// <summary>
        /// Shared by three searches; each one assigns a new collection rather than filling this
        /// one, so bindings follow the property rather than this instance.
        /// </summary>
        private ObservableCollection<TABSTransactions> _tabsTransactions = new ObservableCollection<TABSTransactions>();
        private ObservableCollection<TABSBalance> _tabsBalances = new ObservableCollection<TABSBalance>();
        private decimal _totalBalance = 0;
        private string _tinNumber;
        /// <summary>
        /// Both dates start at the time of construction; only the date part reaches the query,
        /// because of the yyyy-MM-dd format.
        /// </summary>
        private DateTime _dateFrom = DateTime.Now;
        private DateTime _dateTo = DateTime.Now;

        public ObservableCollection<TABSTransactions> tabsTransactions
        {
            get { return _tabsTransactions; }
            set { SetProperty(ref _tabsTransactions, value); }
        }

        public ObservableCollection<TABSBalance> tabsBalances
        {
            get { return _tabsBalances; }
            set { SetProperty(ref _tabsBalances, value); }
        }

        public Xamarin.Forms.Command SearchTransactionsCommand { get; set; }
        public Xamarin.Forms.Command SearchPenaltiesCommand { get; set; }
        public Xamarin.Forms.Command SearchRebatesCommand { get; set; }
        public Xamarin.Forms.Command SearchBalancesCommand { get; set; }

        public string tinNumber
        {
            get { return _tinNumber; }
            set { SetProperty(ref _tinNumber, value); }
        }

        public decimal totalBalance
        {
            get { return _totalBalance; }
            set { SetProperty(ref _totalBalance, value); }
        }


        public DateTime dateFrom
        {
            get { return _dateFrom; }
            set { SetProperty(ref _dateFrom, value); }
        }

        public DateTime dateTo
        {
            get { return _dateTo; }
            set { SetProperty(ref _dateTo, value); }
        }

        public TABSView()
        {
            // Replaces the collection created by the field initializer with another empty one
            // before any search runs.
            tabsTransactions = new ObservableCollection<TABSTransactions>();
            SearchTransactionsCommand = new Xamarin.Forms.Command(async () => await ExecuteTransactionsCommand());
            SearchBalancesCommand = new Xamarin.Forms.Command(async () => await ExecuteBalanceCommand());
            SearchPenaltiesCommand = new Xamarin.Forms.Command(async () => await ExecutePenaltiesCommand());
            SearchRebatesCommand = new Xamarin.Forms.Command(async () => await ExecuteRebatesCommand());
        }


        /// <summary>
        /// Searches transactions for tinNumber between dateFrom and dateTo; a null TIN is passed on
        /// as it is.
        /// </summary>
        private async Task ExecuteTransactionsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // The format gives a four-digit year with a two-digit month and day, so
                // single-digit months and days get a leading zero.
                TABSParameters tabsParameters = new TABSParameters
                {
                    dateFrom = dateFrom.ToString("yyyy-MM-dd"),
                    dateTo = dateTo.ToString("yyyy-MM-dd"),
                    TIN = tinNumber,
                    Location = 1
                };

                // Cleared before the call, so a failed search leaves an empty list rather than the
                // previous results.
                tabsTransactions.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Checking transactions for TIN " + tinNumber + " ..", MaskType.Black);
                });

                // The continuation hides the loading dialog and passes a failed lookup on to the
                // catch, which shows an alert.
                await Task.Run(async () =>
                {
                    var items = await tabsInquiry.GetSearchTransactionsAsync(tabsParameters);
                    // Assigned inside Task.Run, so the property changes from the background task.
                    tabsTransactions = new ObservableCollection<TABSTransactions>(items);
                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "TABS Transactions");
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Works like the transaction search but calls GetSearchPenaltiesAsync and fills the same
        /// tabsTransactions list.
        /// </summary>
        private async Task ExecutePenaltiesCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                TABSParameters tabsParameters = new TABSParameters
                {
                    dateFrom = dateFrom.ToString("yyyy-MM-dd"),
                    dateTo = dateTo.ToString("yyyy-MM-dd"),
                    TIN = tinNumber,
                    Location = 1
                };

                tabsTransactions.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Checking penalties for TIN " + tinNumber + " ..", MaskType.Black);
                });

                await Task.Run(async () =>
                {
                    var items = await tabsInquiry.GetSearchPenaltiesAsync(tabsParameters);
                    tabsTransactions = new ObservableCollection<TABSTransactions>(items);
                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "TABS Penalties");
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Works like the transaction search but calls GetSearchRebatesAsync, again writing into
        /// tabsTransactions.
        /// </summary>
        private async Task ExecuteRebatesCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                TABSParameters tabsParameters = new TABSParameters
                {
                    dateFrom = dateFrom.ToString("yyyy-MM-dd"),
                    dateTo = dateTo.ToString("yyyy-MM-dd"),
                    TIN = tinNumber,
                    Location = 1
                };

                tabsTransactions.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Checking rebates for TIN " + tinNumber + " ..", MaskType.Black);
                });

                await Task.Run(async () =>
                {
                    var items = await tabsInquiry.GetSearchRebatesAsync(tabsParameters);
                    tabsTransactions = new ObservableCollection<TABSTransactions>(items);
                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "TABS Rebates");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches current balances and computes their total; the loading text and alert title name
        /// the current balance.
        /// </summary>
        private async Task ExecuteBalanceCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Reset first, and the sum is assigned only after the loop finishes, so any
                // failure leaves the total at 0.
                totalBalance = 0;
                TABSParameters tabsParameters = new TABSParameters
                {
                    dateFrom = dateFrom.ToString("yyyy-MM-dd"),
                    dateTo = dateTo.ToString("yyyy-MM-dd"),
                    TIN = tinNumber,
                    Location = 1
                };

                tabsBalances.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Checking current balance for TIN " + tinNumber + " ..", MaskType.Black);
                });

                await Task.Run(async () =>
                {
                    var items = await tabsInquiry.GetSearchCurrentBalancesAsync(tabsParameters);
                    // The rows are published before summing, so if a balance cannot be converted
                    // the rows still show while the total stays 0.
                    tabsBalances = new ObservableCollection<TABSBalance>(items);
                    decimal total = 0;
                    foreach (TABSBalance balance in tabsBalances)
                    {
                        // Sums ORBalance over all returned rows; e.g. 100.50 and 25 give 125.50. A
                        // value that cannot be converted ends the search with an alert and no
                        // total.
                        total += Convert.ToDecimal(balance.ORBalance);
                    }
                    totalBalance = total;
                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "TABS Current Balance");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

}
