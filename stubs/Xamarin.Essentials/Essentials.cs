// Stand-in for Xamarin.Essentials (the served package throws for these members off a device):
// SecureStorage keeps its values for the life of the process, and Connectivity reads this
// machine's network interfaces.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        /// <summary>
        /// Values live only in this dictionary and are gone when the process ends, whereas on a
        /// device SecureStorage keeps them, encrypted, across launches.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            values.TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            values[key] = value;
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return values.TryRemove(key, out _);
        }

        public static void RemoveAll()
        {
            values.Clear();
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        static event EventHandler<ConnectivityChangedEventArgs> changed;

        static Connectivity()
        {
            NetworkChange.NetworkAddressChanged += (sender, e) =>
                changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }

        static IEnumerable<NetworkInterface> Up()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up);
        }

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = Up().ToList();
                // Any up interface other than loopback counts as Internet, with no check that the
                // internet is reachable, and ConstrainedInternet is never reported.
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Any() ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                // Only WiFi, Ethernet or Unknown come out here, never Cellular or Bluetooth.
                return Up().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi
                        : n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? ConnectionProfile.Ethernet
                        : ConnectionProfile.Unknown)
                    .Distinct().ToList();
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add { changed += value; }
            remove { changed -= value; }
        }
    }
}
