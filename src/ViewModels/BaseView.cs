/*
 * Base view model that raises PropertyChanged for its bindable state and keeps a text label of the
 * device's network status. Setters route through SetProperty, which stores the value and raises
 * the change event only when the value differs. The constructor classifies the connection as it
 * stands and subscribes to Connectivity changes, and the handler repeats the same classification
 * into connState. Dialog helpers wrap Acr.UserDialogs, and currentDate fills the date, time and
 * weekday strings.
 */
using VelriVan.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
namespace VelriVan.ViewModels
{ 
    public class BaseView : INotifyPropertyChanged
    {
        public BaseView()
        {

            // Subscribing here means every later network change rewrites connState; the lines
            // below only set the starting value.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Save the initial NetworkAccess
            current = Connectivity.NetworkAccess;

            
            // Only full Internet access counts as connected, so any other NetworkAccess value,
            // such as ConstrainedInternet or Local, shows "Disconnected"; WiFi wins over other
            // profiles, so profiles {WiFi, Cellular} give "Wifi".
            if (current == NetworkAccess.Internet)
            {
                connectionProfiles = Connectivity.ConnectionProfiles;
                if (connectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    connState = "Wifi";
                }
                else
                {
                    connState = "Cellular";
                }
            }
            else
            {
                connState = "Disconnected";
            }

        }

        #region Connectivity Variables

        NetworkAccess current;
        IEnumerable<ConnectionProfile> connectionProfiles;
        #endregion
        #region Connectivity Events

        /// <summary>
        /// Reads the access level and profiles from the event arguments instead of querying
        /// Connectivity again, then applies the same three-way mapping as the constructor.
        /// </summary>
        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Get the current NetworkAccess
            current = e.NetworkAccess;

            // Get the current ConnectionProfiles
            if (current == NetworkAccess.Internet)
            {

                connectionProfiles = e.ConnectionProfiles;
                if (connectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    connState = "Wifi";
                }
                else
                {
                    connState = "Cellular";
                }
            }
            else
            {
                connState = "Disconnected";
            }

        }
        #endregion

        private bool isBusy = false;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        private bool _isEnabled = true;
        public bool isEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        Xamarin.Forms.INavigation _Navigation;

        public Xamarin.Forms.INavigation Navigation
        {
            get { return _Navigation; }
            set { SetProperty(ref _Navigation, value); }
        }

        string _FullName;

        public string FullName
        {
            get { return _FullName; }
            set { SetProperty(ref _FullName, value); }
        }


        public void Toast( string message)
        {
            // Shows a toast with a fixed 3000 ms duration, a dark background and white text; the
            // caller supplies only the message.
            UserDialogs.Instance.Toast(new ToastConfig(message)
            {
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = Color.FromHex("#263238"),
                MessageTextColor = Color.White,
            });
        }

        public void ShowAlert(string message, string title)
        {
            // The alert has a single "OK" button, and the method returns without waiting for it to
            // be dismissed.
            UserDialogs.Instance.Alert(new AlertConfig()
            {
                Title = title,
                OkText = "OK",
                Message = message
            });
        }

        /// <summary>
        /// Completes with true when the user taps "Confirm" and false when they tap "Cancel".
        /// </summary>
        public async Task<bool> ConfirmMessage(string message, string title)
        {
            var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig {
                Message = message,
                Title = title,
                OkText = "Confirm",
                CancelText = "Cancel"
            });

            return result;
        }


        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers there is nothing to raise.
            if (PropertyChanged == null)
                return;

            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// propertyName is filled by the compiler with the calling property's name; for example,
        /// the connState setter raises PropertyChanged("connState").
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // Equal values, judged by the default comparer, skip the store, the callback and the
            // notification, so setting connState to "Wifi" twice raises the event only once.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // The optional callback runs after the new value is stored and before listeners are
            // told.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion


        private string _textDate = string.Empty;
        public string textDate
        {
            get { return _textDate; }
            set { SetProperty(ref _textDate, value); }
        }
        private string _textTime = string.Empty;
        public string textTime
        {
            get { return _textTime; }
            set { SetProperty(ref _textTime, value); }
        }


        private string _dayOfWeek = string.Empty;
        public string dayOfWeek
        {
            get { return _dayOfWeek; }
            set { SetProperty(ref _dayOfWeek, value); }
        }

        private string _connState = string.Empty;
        public string connState
        {
            get { return _connState; }
            set { SetProperty(ref _connState, value); }
        }


        public async Task<bool> currentDate()
        {
            // The property setters inside run on a thread-pool thread, so PropertyChanged fires
            // there.
            return await Task.Run(() => {

                 // "MMMM dd, yyyy" gives the full month name, a two-digit day and a four-digit
                 // year, using the current culture.
                 textDate = DateTime.Now.ToString("MMMM dd, yyyy");
                 // "hh" is the 12-hour clock, and "tt" adds the AM/PM designator.
                 textTime = DateTime.Now.ToString("hh:mm:ss tt");
                 dayOfWeek = DateTime.Now.DayOfWeek.ToString();
                  return true;
             });
        }

        public delegate void AddItemDelegate(string item);

        
    }
}
