using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using Ui.Data;
using Ui.SDK;
using Ui.Systems;

namespace Ui.Windows
{
    /// <summary>
    /// Playback source window: the user picks the kind of source (recorder hard drive, remote DVR,
    /// saved vehicle folders on a removable disk, or one saved file) and the chosen devices are
    /// raised through SelectedDeviceSource. The windows it opens for a kind pass their events on
    /// through this one.
    /// </summary>
    public partial class SvsWindow : UiToolkit.Windows.ChildWindow
    {
        #region Public Event
        public static readonly RoutedEvent SelectedDeviceSourceEvent =
            EventManager.RegisterRoutedEvent("SelectedDeviceSource", RoutingStrategy.Direct, typeof(RelatedDeviceEventHandler), typeof(SvsWindow));
        public static readonly RoutedEvent DeleteDeviceSourceEvent =
            EventManager.RegisterRoutedEvent("DeleteDeviceSource", RoutingStrategy.Direct, typeof(RelatedDeviceEventHandler), typeof(SvsWindow));

        public event RelatedDeviceEventHandler SelectedDeviceSource
        {
            add { this.AddHandler(SelectedDeviceSourceEvent, value); }
            remove { this.RemoveHandler(SelectedDeviceSourceEvent, value); }
        }

        public event RelatedDeviceEventHandler DeleteDeviceSource
        {
            add { this.AddHandler(DeleteDeviceSourceEvent, value); }
            remove { this.RemoveHandler(DeleteDeviceSourceEvent, value); }
        }
        #endregion

        #region Private Field
        private AsyncDeviceHasCreatedWindow AsyncDeviceCreatedWindow;
        private AsyncDeviceHasCreatedListItem AsyncDeviceCreatedListItem;

        /// <summary>
        /// True from the start of a hard drive scan until its result is handled. It blocks a second
        /// scan and stops the window from closing mid-scan.
        /// </summary>
        private bool _IsScanHdd = false;

        /// <summary>
        /// Set once a selected source was taken by the owner (its event was not handled), so the
        /// window closes after the kind's own window closes.
        /// </summary>
        private bool _IsSourceSelected = false;

        /// <summary>
        /// Keys are drive roots such as "E:\"; values are the sources opened from that removable
        /// drive. Exposed through RemovableDeviceList.
        /// </summary>
        private Dictionary<string, Device> _DicRemovableDeviceList = new Dictionary<string, Device>();
        #endregion

        public SvsWindow(AsyncDeviceHasCreatedWindow asyncDeviceCreatedWindow,
           AsyncDeviceHasCreatedListItem asyncDeviceCreatedListItem)
        {
            this.AsyncDeviceCreatedWindow = asyncDeviceCreatedWindow;
            this.AsyncDeviceCreatedListItem = asyncDeviceCreatedListItem;
            InitializeComponent();
        }

        #region Public Attribute
        public Dictionary<string, Device> RemovableDeviceList
        {
            get { return this._DicRemovableDeviceList; }
        }
        #endregion

        #region UI Event
        private delegate void AsyncScanHdd();
        private void btnHdd_Click(object sender, RoutedEventArgs e)
        {
            if (this._IsScanHdd)
            {
                return;
            }

            ScanHddStarted();
            AsyncScanHdd method = new AsyncScanHdd(SDKShell.ScanHddDevice);
            // The scan runs on a thread-pool thread. Its result comes back through
            // ScanHddFinished.
            method.BeginInvoke(ScanHddDeviceCompleted, method);
        }

        private void ScanHddDeviceCompleted(IAsyncResult ir)
        {
            try
            {
                ((AsyncScanHdd)ir.AsyncState).EndInvoke(ir);
            }
            catch (Exception)
            {
                // A scan that could not start reports no drive, so the window is not left
                // waiting.
                ScanHddFinished(null);
            }
        }

        private void ScanHddStarted()
        {
            this._IsScanHdd = true;

            #region Binding
            // The callback is registered before the scan starts, so the result cannot arrive
            // before a handler is in place.
            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_SCANN_HDD, new SDKShell.AsyncCallback(ScanHddFinished));
            binding.Path = new PropertyPath(SDKShell.StatusTextName);
            #endregion

            this.lcScan.SetBinding(UiToolkit.Controls.LoadingControl.TextProperty, binding);
            this.lcScan.SetVisible(true);
            this.spSource.IsEnabled = false;
            this.btnCancel.IsEnabled = false;
        }

        private delegate void AsyncSelectHddDevices(List<Device> hddDeviceList);
        /// <summary>
        /// Runs on an SDK thread. The found drives are copied, because the SDK reuses its list on
        /// the next scan, and handed to the window's dispatcher.
        /// </summary>
        private void ScanHddFinished(Object obj)
        {
            List<Device> hddDeviceList = obj as List<Device>;
            hddDeviceList = hddDeviceList == null ? new List<Device>() : new List<Device>(hddDeviceList);

            AsyncSelectHddDevices async = new AsyncSelectHddDevices(SelectHddDevices);
            base.Dispatcher.BeginInvoke(async, hddDeviceList);
        }

        private void SelectHddDevices(List<Device> hddDeviceList)
        {
            this.lcScan.SetVisible(false);
            this.spSource.IsEnabled = true;
            this.btnCancel.IsEnabled = true;
            this._IsScanHdd = false;

            if (hddDeviceList.Count == 0)
            {
                MessageBoxEx.Show(this, "Device / Drive Not Found", "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Error);
                return;
            }

            // One event per drive. Only the first has its Tag set to true, so the owner plays the
            // first drive and lists the others.
            bool enableView = true;
            foreach (Device device in hddDeviceList)
            {
                RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(SelectedDeviceSourceEvent, device, enableView);
                base.RaiseEvent(args);
                enableView = false;
            }

            base.Close();
        }

        private void btnRemoteDvr_Click(object sender, RoutedEventArgs e)
        {
            RdWindow rdWindow = new RdWindow(ViewType.PLAY_VIEW, this.AsyncDeviceCreatedWindow, this.AsyncDeviceCreatedListItem);
            rdWindow.Owner = this;
            rdWindow.SelectedDvrSource += new RelatedDeviceEventHandler(this.Window_SelectedDeviceSource);
            rdWindow.DeleteDvrSource += new RelatedDeviceEventHandler(this.Window_DeleteDeviceSource);
            rdWindow.Left = this.Left;
            rdWindow.Top = this.Top;

            rdWindow.ShowDialog();

            if (this._IsSourceSelected)
            {
                base.Close();
            }
        }

        private void btnRemovable_Click(object sender, RoutedEventArgs e)
        {
            RdwWindow rdwWindow = new RdwWindow();
            rdwWindow.Owner = this;
            rdwWindow.SelectedRemovableDeviceFileSource += new RelatedDeviceEventHandler(this.Window_SelectedDeviceSource);
            rdwWindow.Left = this.Left;
            rdwWindow.Top = this.Top;

            rdwWindow.ShowDialog();

            if (this._IsSourceSelected)
            {
                // The removable window keeps the drive of its last opened selection only.
                foreach (string drive in rdwWindow.RemovableDeviceList.Keys)
                {
                    this._DicRemovableDeviceList[drive] = rdwWindow.RemovableDeviceList[drive];
                }
                base.Close();
            }
        }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Multiselect = false;
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.RestoreDirectory = true;
            openFile.Filter = "VALRADOR WATCH BUS VIDEO (*.bwv)|*.bwv|All Files (*.*)|*.*";

            // Saved videos are written under the default folder of the setup.
            if (!string.IsNullOrEmpty(SetupConfigure.AllSetupConfigure.DefaultFolder))
            {
                openFile.InitialDirectory = SetupConfigure.AllSetupConfigure.DefaultFolder;
            }

            bool? result = openFile.ShowDialog(this);
            string filePath = openFile.FileName;
            if (result != true || string.IsNullOrEmpty(filePath))
            {
                return;
            }

            Device device = Share.CreateLocalFileDevice(filePath);
            if (device == null || string.IsNullOrEmpty(device.LocalFile.FileName))
            {
                return;
            }

            RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(SelectedDeviceSourceEvent, device, true);
            base.RaiseEvent(args);

            // A handler that marks the event handled keeps the window open.
            if (args.Handled)
            {
                return;
            }

            // A file on a removable drive is recorded under its drive root, so the owner can
            // watch the drive.
            try
            {
                string drive = Path.GetPathRoot(filePath);
                if (new DriveInfo(drive).DriveType == DriveType.Removable)
                {
                    this._DicRemovableDeviceList[drive] = device;
                }
            }
            catch
            {
            }

            base.Close();
        }

        /// <summary>
        /// Passes a source chosen in a kind's window on to this window's owner, and the owner's
        /// answer (Handled) back to that window.
        /// </summary>
        private void Window_SelectedDeviceSource(object sender, RelatedDeviceEventArgs e)
        {
            RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(SelectedDeviceSourceEvent, e.Device, e.Tag is bool && (bool)e.Tag);
            base.RaiseEvent(args);
            e.Handled = args.Handled;

            if (!args.Handled)
            {
                this._IsSourceSelected = true;
            }
        }

        private void Window_DeleteDeviceSource(object sender, RelatedDeviceEventArgs e)
        {
            RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(DeleteDeviceSourceEvent, e.Device);
            base.RaiseEvent(args);
            e.Handled = args.Handled;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (this._IsScanHdd)
            {
                // Closing is refused while a scan is running.
                e.Cancel = true;
            }
        }
        #endregion
    }
}
