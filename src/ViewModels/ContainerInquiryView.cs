/*
 * Backs a container inquiry screen that searches one container and steps back and forth through
 * its history entries. Search sends the upper-cased number with a history index and a pointer
 * letter, then rewrites the returned rows. The Container Number row carries the index after a
 * dash, and Transport Remarks are split into numbered lines. Next and Previous only move the
 * index, set the pointer to N or P, and rerun Search. State kept between calls (the last searched
 * number, the first index returned and the current index) decides which navigation buttons show,
 * and all of it is reset when a different number is searched.
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;

using Xamarin.Forms;
using Acr.UserDialogs;

using System.Linq;
using Application = Xamarin.Forms.Application;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace VelriVan.ViewModels
{
    public class ContainerInquiryView : BaseView
    {
        /// <summary>
        /// Read anew on every access. Falls back to a new ContainerInquiryService when no
        /// implementation is registered.
        /// </summary>
        public IContainerInquiry<ContainerRecord> containerInquiry => DependencyService.Get<IContainerInquiry<ContainerRecord>>() ?? new ContainerInquiryService();

        /// <summary>
        /// Rows of label and value pairs, matched below by ColumnValue. Every search replaces the
        /// whole collection.
        /// </summary>
        public ObservableCollection<ContainerRecord> containerRecords { get => _containerRecords; set => SetProperty(ref _containerRecords, value); }

        private ObservableCollection<ContainerRecord> _containerRecords = new ObservableCollection<ContainerRecord>();

        public Command SearchItemsCommand { get; set; }
        public Command NextItemsCommand { get; set; }
        public Command PreviousItemsCommand { get; set; }

        private string _containerNumber;

        private bool _withNext = false;
        /// <summary>
        /// withNext and withPrev show the navigation buttons. Search changes them only when the
        /// IsPRIRETIA setting is present and not "0", apart from the reset on a new number.
        /// </summary>
        public bool withNext
        {
            get { return _withNext; }
            set { SetProperty(ref _withNext, value); }
        }

        private bool _withPrev = false;
        public bool withPrev
        {
            get { return _withPrev; }
            set { SetProperty(ref _withPrev, value); }
        }

        private bool _isShown = true;
        public bool isShown
        {
            get { return _isShown; }
            set { SetProperty(ref _isShown, value); }
        }

        public string containerNumber
        {
            get { return _containerNumber; }
            set { SetProperty(ref _containerNumber, value); }
        }

        /// <summary>
        /// History index kept as a string; "0" is the oldest entry and larger numbers are later
        /// ones, as Next adds 1 and Previous subtracts 1.
        /// </summary>
        private string _containerHis = "0";
        public string containerHis
        {
            get { return _containerHis; }
            set { SetProperty(ref _containerHis, value); }
        }

        /// <summary>
        /// Index returned by the first search of a number; Next never goes past it. Empty until
        /// that search sets it.
        /// </summary>
        private string _lastContainerHis = "";
        public string lastContainerHis
        {
            get { return _lastContainerHis; }
            set { SetProperty(ref _lastContainerHis, value); }
        }

        /// <summary>
        /// Number exactly as typed when its first search ran. A later search with different text,
        /// even differing only in letter case, resets all navigation state.
        /// </summary>
        private string _lastContainerNumber = "";
        public string lastContainerNumber
        {
            get { return _lastContainerNumber; }
            set { SetProperty(ref _lastContainerNumber, value); }
        }

        /// <summary>
        /// Set to L for a new number, N by Next and P by Previous. A plain search of the same
        /// number sends whichever letter was set last.
        /// </summary>
        private string _containerPointer = "L";
        public string containerPointer
        {
            get { return _containerPointer; }
            set { SetProperty(ref _containerPointer, value); }
        }

        public ContainerInquiryView()
        {
            containerRecords = new ObservableCollection<ContainerRecord>();

            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());

            NextItemsCommand = new Command(async () => await ExecuteNextItemsCommand());
            PreviousItemsCommand = new Command(async () => await ExecutePreviousItemsCommand());
        }

        async Task ExecuteNextItemsCommand()
        {
            try
            {
                // At the first result's index, Next stays put and the search repeats that entry.
                // Otherwise the index moves up by one, e.g. 1 becomes 2.
                if (containerHis == lastContainerHis)
                {
                    containerHis = lastContainerHis;
                }
                else
                {
                    containerHis = (Convert.ToInt32(containerHis) + 1).ToString();
                }

                containerPointer = "N";
                // Search handles its own errors. This catch only logs failures raised before the
                // call, such as a non-numeric index in Convert.ToInt32.
                await ExecuteSearchItemsCommand();

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {

            }
        }

        async Task ExecutePreviousItemsCommand()
        {
            try
            {
                // At 0 the index stays; otherwise it drops by one, e.g. 2 becomes 1.
                if (containerHis == "0")
                {
                    containerHis = "0";
                }
                else
                {
                    containerHis = (Convert.ToInt32(containerHis) - 1).ToString();
                }

                containerPointer = "P";
                await ExecuteSearchItemsCommand();

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {

            }
        }

        async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Applies only after a first search has recorded a number. A different number
                // starts over with pointer L, index 0 and both buttons hidden.
                if (lastContainerNumber.Trim() != "")
                {
                    if (lastContainerNumber != containerNumber)
                    {
                        containerPointer = "L";
                        containerHis = "0";
                        lastContainerHis = "";
                        lastContainerNumber = "";
                        withNext = false;
                        withPrev = false;
                        isShown = true;
                    }
                }

                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                containerRecordParams.CN = containerNumber.ToUpper();
                containerRecordParams.HIS = containerHis;
                containerRecordParams.POINTER = containerPointer;
                // A missing Location key gives 0 through Convert.ToInt32. A non-numeric one throws
                // into the alert.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                containerRecords = new ObservableCollection<ContainerRecord>();

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Searching for Container Number {containerNumber} ..", MaskType.Black));

                // The continuation hides the loading dialog on any outcome and rethrows a service
                // fault, so the catch below shows the alert.
                await Task.Run(async () =>
                {
                    var items = await containerInquiry.GetSearchItemsAsync(containerRecordParams);
                    containerRecords = new ObservableCollection<ContainerRecord>(items);
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });

                if (containerRecords.FirstOrDefault(x => x.ColumnValue == "Container Number") != null)
                {
                    ContainerRecord containerRecord = containerRecords.FirstOrDefault(x => x.ColumnValue == "Container Number");
                    // The value arrives as number, dash, index: "ABC123 - 3" leaves "ABC123" on
                    // screen and sets the index to "3". A value without a dash throws at values[1]
                    // and ends in the alert.
                    string[] values = containerRecord.DataValue.Split('-');
                    containerHis = values[1].Trim();
                    containerRecord.DataValue = values[0].Trim();

                    // With this setting absent or "0", Next and Previous stay hidden.
                    var isPRIRETIA = await SecureStorage.GetAsync("IsPRIRETIA");
                    if (isPRIRETIA != null && isPRIRETIA != "0")
                    {
                        // Button rules, traced for a first result of 2. At index 2 only Previous
                        // shows; after Previous to 1 both show; at 0 only Next shows. Next shows
                        // when a first result is recorded and differs from the current index, and
                        // Previous whenever the index is not 0.
                        if (containerHis == "0")
                        {
                            if (lastContainerHis.Trim() != "")
                            {
                                if (lastContainerHis.Trim() != "0")
                                {
                                    withNext = true;
                                }
                                else
                                {
                                    withNext = false;
                                }
                            }
                            else
                            {
                                withNext = false;
                            }
                            withPrev = false;
                        }
                        else
                        {
                            if (lastContainerHis.Trim() != "")
                            {
                                if (lastContainerHis.Trim() == containerHis)
                                {
                                    withNext = false;
                                }
                                else
                                {
                                    withNext = true;
                                }
                            }
                            else
                            {
                                withNext = false;
                            }
                            withPrev = true;
                        }
                        // The first result of a number is recorded once and kept until the number
                        // changes.
                        if (lastContainerHis.Trim() == "")
                            lastContainerHis = containerHis;
                    }
                }

                // Recorded even when no Container Number row came back, so a later search with
                // different text still triggers the reset above.
                if (lastContainerNumber.Trim() == "")
                    lastContainerNumber = containerNumber;

                if (containerRecords.FirstOrDefault(x => x.ColumnValue == "Transport Remarks") != null)
                {
                    ContainerRecord containerRecord = containerRecords.FirstOrDefault(x => x.ColumnValue == "Transport Remarks");

                    // Remarks can run to several lines, so this row is set to wrap by word.
                    containerRecord.lineBreakMode = LineBreakMode.WordWrap;

                    // Percent signs separate remarks: "Hold%Inspect%" becomes "1. Hold" and "2.
                    // Inspect" on separate lines. Empty pieces are skipped and do not use up a
                    // number, and pieces keep their own surrounding spaces.
                    if (containerRecord.DataValue.Contains('%'))
                    {
                        var arr = containerRecord.DataValue.Split('%');
                        containerRecord.DataValue = "";
                        int ctr = 1;

                        foreach (string s in arr)
                        {
                            if (s.Trim() == "")
                            {
                                continue;
                            }

                            if (containerRecord.DataValue.Trim() == "")
                            {
                                containerRecord.DataValue = ctr.ToString() + ". " + s;
                            }
                            else
                            {
                                containerRecord.DataValue = containerRecord.DataValue + "\r\n" + ctr.ToString() + ". " + s;
                            }

                            ctr++;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Container Inquiry");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
