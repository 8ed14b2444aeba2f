/*
 * Turns charge lists left in Application.Current.Properties into one list of ServiceDetails rows
 * for a details screen. ExecuteLoadItemsCommand checks the keys "Arrastre", "Storage" and "Reefer"
 * in that order. For each key found it copies every charge's fields into a row and removes the
 * key. It also sets flags and a header that tell the bound view which columns to show. Because the
 * blocks run in sequence, a later block's flag values replace an earlier one's.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelriVan.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using VelriVan.Models;
using VelriVan.Models.Proforma;

namespace VelriVan.ViewModels
{
    public class DetailsView : BaseView
    {
        public ObservableCollection<ServiceDetails> serviceDetails
        {
            get => _serviceDetails;
            set => SetProperty(ref _serviceDetails, value);
        }


        /// <summary>
        /// Caption for the shared Total column. Storage and Reefer each set their own caption,
        /// while Arrastre leaves whatever it held, which starts as an empty string.
        /// </summary>
        public string header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public bool isContainer
        {
            get => _isContainer;
            set => SetProperty(ref _isContainer, value);
        }

        public bool isContainerSize
        {
            get => _isContainerSize;
            set => SetProperty(ref _isContainerSize, value);
        }

        public bool isReefer
        {
            get => _isReefer;
            set => SetProperty(ref _isReefer, value);
        }

        /// <summary>
        /// Set to true by the Storage and Reefer blocks. Arrastre never touches it, so a load with
        /// only arrastre data leaves it at its current value.
        /// </summary>
        public bool isNotArrastre
        {
            get => _isNotArrastre;
            set => SetProperty(ref _isNotArrastre, value);
        }

        private ObservableCollection<ServiceDetails> _serviceDetails = new ObservableCollection<ServiceDetails>();

        private string _header = "";
        private bool _isContainer = false;
        private bool _isContainerSize = false;
        private bool _isReefer = false;
        private bool _isNotArrastre = false;

        public DetailsView()
        {
        }

        /// <summary>
        /// Runs synchronously and is not wrapped in a Command, so the page calls it directly. Rows
        /// are appended to the existing bound collection; no new collection is assigned.
        /// </summary>
        public void ExecuteLoadItemsCommand()
        {
            try
            {
                // Clearing first keeps a second call from doubling rows. Each consumed key is
                // removed, so a second call with no new Properties entries leaves the list empty.
                serviceDetails.Clear(); 

                if (Application.Current.Properties.ContainsKey("Arrastre") == true)
                {
                    // The as cast yields null when the stored value is some other type. The loop
                    // then throws NullReferenceException and the catch only logs it. The key is
                    // not removed, and the Storage and Reefer blocks are skipped.
                    var items = Application.Current.Properties["Arrastre"] as Arrastre;
                    
                    foreach (ArrastreCharge arrastreCharge in items.arrastreCharges)
                    {
                        var serviceDetail = new ServiceDetails();
                        // Fields the arrastre row does not fill from the charge are set to empty
                        // strings, not left null.
                        serviceDetail.containerNumber = "";
                        serviceDetail.quantityVol = arrastreCharge.quantityVol;
                        serviceDetail.reeferPlugIn = "";
                        serviceDetail.reeferPlugOut = "";
                        serviceDetail.serviceDescription = arrastreCharge.serviceDescription;
                        serviceDetail.tariffRate = arrastreCharge.tariffRate;
                        serviceDetail.Total = "";
                        serviceDetail.totAmount = arrastreCharge.totAmount;
                        serviceDetail.unitCode = arrastreCharge.unitCode;
                        serviceDetails.Add(serviceDetail);
                    }
                    // Removing the key after copying makes each stored entry load once. Without
                    // this, the same rows would be added again on the next call.
                    Application.Current.Properties.Remove("Arrastre");
                    isContainerSize = true;
                }

                if (Application.Current.Properties.ContainsKey("Storage") == true)
                {
                    var items = Application.Current.Properties["Storage"] as Storage;

                    foreach (StorageCharges storageCharge in items.storageCharges)
                    {
                        var serviceDetail = new ServiceDetails();
                        serviceDetail.containerNumber = storageCharge.containerNumber;
                        serviceDetail.quantityVol = storageCharge.quantityVol;
                        serviceDetail.reeferPlugIn = "";
                        serviceDetail.reeferPlugOut = "";
                        serviceDetail.serviceDescription = storageCharge.serviceDescription;
                        serviceDetail.tariffRate = storageCharge.tariffRate;
                        // Total holds the storage day count here and the reefer hour count in the
                        // Reefer block, which is why header is changed to match the block that ran
                        // last.
                        serviceDetail.Total = storageCharge.numberOfDays;
                        serviceDetail.totAmount = storageCharge.totAmount;
                        serviceDetail.unitCode = "";
                        serviceDetails.Add(serviceDetail);
                    }
                    Application.Current.Properties.Remove("Storage");
                    isContainer = true;
                    // Storage turns the size column off even if Arrastre turned it on, and Reefer,
                    // running after, turns it back on. Example: with Arrastre and Storage present
                    // it ends false; with all three present it ends true.
                    isContainerSize = false;
                    isNotArrastre = true;
                    header = "No. of Days";
                }

                if (Application.Current.Properties.ContainsKey("Reefer") == true)
                {
                    var items = Application.Current.Properties["Reefer"] as Reefer;

                    foreach (ReeferCharges reeferCharge in items.reeferCharges)
                    {
                        var serviceDetail = new ServiceDetails();
                        serviceDetail.containerNumber = reeferCharge.containerNumber;
                        serviceDetail.quantityVol = reeferCharge.quantityVol;
                        serviceDetail.reeferPlugIn = reeferCharge.reeferPlugIn;
                        serviceDetail.reeferPlugOut = reeferCharge.reeferPlugOut;
                        serviceDetail.serviceDescription = reeferCharge.serviceDescription;
                        serviceDetail.tariffRate = reeferCharge.tariffRate;
                        serviceDetail.Total = reeferCharge.totalHours;
                        serviceDetail.totAmount = reeferCharge.totAmount;
                        serviceDetail.unitCode = reeferCharge.unitCode;
                        serviceDetails.Add(serviceDetail);
                    }
                    Application.Current.Properties.Remove("Reefer");
                    isReefer = true;
                    isContainer = true;
                    isContainerSize = true;
                    isNotArrastre = true;
                    header = "Total Hours";
                }
            }
            catch (Exception ex)
            {
                // Errors only go to debug output. No alert is shown, and rows added before the
                // failure stay in the list.
                Debug.WriteLine(ex);
            }
            finally
            {
            }
        }
    }
}
