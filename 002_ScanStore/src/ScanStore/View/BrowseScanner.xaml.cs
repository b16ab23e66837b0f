/*
 * Dialog for picking a device found by UDP discovery. The constructor runs discovery once and
 * preselects the first device it found. Choosing a SystemInfo looks up its endpoint, stores the
 * address text in Address, and enables OK only when that lookup succeeds. OK and Cancel set
 * DialogResult before closing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alrinor.Scanning.Control;
using Alrinor.Scanning.Remote;

namespace ScanStore.View
{
    /// <summary>
    /// Interaction logic for BrowseScanner.xaml
    /// </summary>
    public partial class BrowseScanner : Window
    {
        private Dictionary<SystemInfo, System.Net.IPEndPoint> _devices;

        public BrowseScanner()
        {
            // Must come before SystemInfo is assigned, because the setter uses buttonOk.
            InitializeComponent();
            _devices = UDPDiscovery.GetDevices();
            // With no devices, FirstOrDefault yields null. The dictionary lookup in the setter
            // then throws and is caught, so OK starts disabled.
            this.SystemInfo = _devices.Keys.FirstOrDefault();
            this.DataContext = this;
        }

        public string Address { get; private set; }

        public IEnumerable<SystemInfo> Devices
        {
            get { return _devices.Keys; }
        }

        private SystemInfo _systemInfo;

        public SystemInfo SystemInfo
        {
            get
            {
                return _systemInfo;
            }
            set
            {
                _systemInfo = value;
                try
                {
                    Address = _devices[value].Address.ToString();
                    buttonOk.IsEnabled = true;
                }
                catch
                {
                    buttonOk.IsEnabled = false;
                }
            }
        }

        private void buttonOk_Click(object e, RoutedEventArgs a) 
        {
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object e, RoutedEventArgs a)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
