/*
 * Queues video exports from devices and runs them one at a time, with each shown as a row with
 * live progress. SaveVideoStarted adds a request to the static _ScheduleList and a row to
 * _ScheduleData. StartDeviceArchive then takes the queue head, runs SDKShell.OpenDeviceArchive on
 * a worker thread and binds the row's Progress to the SDK archive status text. When that text
 * reaches "100%" or "ERROR", OnProgressChanged closes the archive, clears _IsSaving and starts the
 * next entry. Cancel drops a waiting request or stops the running export and deletes its files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Ui.SDK;

using UiToolkit.Windows;

namespace Ui.Windows
{
    public partial class DmWindow : GlassWindow
    {
        internal MainWindow MainWindow { set { _MainWindow = value; } }
        /// <summary>
        /// True while an export runs or while any request still waits in the queue.
        /// </summary>
        internal bool IsArchiving { get { return _IsSaving || _ScheduleList.Count != 0; } }

        private delegate void AsyncStatusBinding(ScheduleData scheduleData);
        /// <summary>
        /// Signature of DeviceArchive, so that it can be started with BeginInvoke on a thread-pool
        /// thread.
        /// </summary>
        private delegate void AsyncDeviceArchive(Device device, DateTime startTime, DateTime endtime, string dvrFileName, Dictionary<byte, string> dicCHConvertFileName, string xmlFileName);
        private delegate void AsyncDeleteFiles(string fullFileName);

        private MainWindow _MainWindow;
        private readonly ObservableCollection<ScheduleData> _ScheduleData = new ObservableCollection<ScheduleData>();

        /// <summary>
        /// One row of the list; Progress is a dependency property so that it can be bound to the
        /// SDK status text and so that its changes reach OnProgressChanged.
        /// </summary>
        class ScheduleData : DependencyObject
        {
            public string DeviceType { get; set; }
            public string FileName { get; set; }
            public string FullFileName { get; set; }
            public Device Device { get; set; }
            /// <summary>
            /// Set from DateTime.Now when the row is queued; btnCancel_Click uses it to find the
            /// row's pending queue entry.
            /// </summary>
            public DateTime Timestamp { get; set; }

            public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(string), typeof(ScheduleData), new PropertyMetadata(null, OnProgressChanged));
            public string Progress { get { return (string)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, value); } }

            public ScheduleData() { }
        }

        /// <summary>
        /// A queued export request: the arguments for SDKShell.OpenDeviceArchive plus the row that
        /// displays it.
        /// </summary>
        class ScheduleList
        {
            public Device device;
            public DateTime startTime;
            public DateTime endTime;
            public string dvrFileName;
            public Dictionary<byte, string> dicCHConvertFileName;
            public string xmlFileName;
            public ScheduleData scheduleData;
        }

        /// <summary>
        /// Set by the constructor to the newest window; the static OnProgressChanged starts the
        /// next export through it.
        /// </summary>
        private static DmWindow _DmWindow = null;
        /// <summary>
        /// Pending requests in first-in, first-out order; the running request has already been
        /// removed from it, and _IsSaving records that one exists.
        /// </summary>
        private static readonly List<ScheduleList> _ScheduleList = new List<ScheduleList>();
        private static bool _IsSaving = false;

        public DmWindow()
        {
            InitializeComponent();

            _DmWindow = this;
        }

        private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string strValue = e.NewValue as string;
            // Reacts only to "100%", or to "ERROR" that replaces an earlier value. Example: "45%"
            // returns here, null to "ERROR" returns, and "45%" to "ERROR" finishes the export.
            if (strValue != "100%" && !(strValue == "ERROR" && e.OldValue != null)) return;

            ScheduleData scheduleData = d as ScheduleData;
            // The binding is cleared first so that the status text can no longer overwrite the
            // final COMPLETED or ERROR label set next.
            BindingOperations.ClearBinding(scheduleData, ScheduleData.ProgressProperty);

            scheduleData.Progress = strValue == "100%" ? "COMPLETED" : "ERROR";
            SaveVideoFinished(scheduleData.Device);

            // The single export slot is released before asking for the next entry; otherwise
            // StartDeviceArchive would see an export still running and return.
            _IsSaving = false;
            _DmWindow.StartDeviceArchive();
        }

        internal void SaveVideoStarted(Device device, DateTime startTime, DateTime endTime, string dvrFileName, Dictionary<byte, string> dicCHConvertFileName, string xmlFileName)
        {
            Visibility = System.Windows.Visibility.Visible;

            // The list is attached to the row collection only on first use.
            if (lvSave.ItemsSource == null)
                lvSave.ItemsSource = _ScheduleData;

            SetSaveScheduleInfo(device, startTime, endTime, dvrFileName, dicCHConvertFileName, xmlFileName);
            StartDeviceArchive();
        }

        private void SetSaveScheduleInfo(Device device, DateTime startTime, DateTime endTime, string dvrFileName, Dictionary<byte, string> dicCHConvertFileName, string xmlFileName)
        {
            ScheduleList scheduleList = new ScheduleList();
            scheduleList.device = device;
            scheduleList.startTime = startTime;
            scheduleList.endTime = endTime;
            scheduleList.dvrFileName = dvrFileName;
            scheduleList.dicCHConvertFileName = dicCHConvertFileName;
            scheduleList.xmlFileName = xmlFileName;
            
            string strFileName = Path.GetFileNameWithoutExtension(dvrFileName);

            ScheduleData scheduleData = new ScheduleData();
            scheduleData.Device = device;
            scheduleData.DeviceType = GetDeviceTypeName(device.Type);
            scheduleData.FileName = strFileName;
            scheduleData.FullFileName = dvrFileName;
            scheduleData.Progress = "WAITING";
            scheduleData.Timestamp = DateTime.Now;

            scheduleList.scheduleData = scheduleData;
            
            _ScheduleList.Add(scheduleList);
            _ScheduleData.Add(scheduleData);
        }

        private void StartDeviceArchive()
        {
            // An empty queue hides the main window's download-manager button; it is shown again
            // only when an entry is started below.
            if (_ScheduleList.Count == 0) _MainWindow.btnDownloadManager.Visibility = System.Windows.Visibility.Collapsed;
            if (_IsSaving || _ScheduleList.Count == 0) return;

            _MainWindow.btnDownloadManager.Visibility = System.Windows.Visibility.Visible;

            // The slot is claimed before the export starts, so any further call returns at the
            // check above until it is released.
            _IsSaving = true;
            ScheduleList scheduleList = _ScheduleList[0];
            ScheduleData scheduleData = scheduleList.scheduleData;

            // The request leaves the queue when it starts, so btnCancel_Click finds it in the
            // queue only while it is still waiting.
            _ScheduleList.RemoveAt(0);

            AsyncDeviceArchive asyncDeviceArchive = DeviceArchive;
            // Runs the SDK open on a thread-pool thread with no completion callback; the end of
            // the export is detected through the Progress binding instead.
            asyncDeviceArchive.BeginInvoke(scheduleList.device, scheduleList.startTime, scheduleList.endTime, scheduleList.dvrFileName, scheduleList.dicCHConvertFileName, scheduleList.xmlFileName, null, null);
            StatusBinding(scheduleData);
        }

        private void DeviceArchiveFinished(IAsyncResult ir)
        {
            ScheduleData scheduleData = ir.AsyncState as ScheduleData;
            AsyncStatusBinding asyncStatus = StatusBinding;

            if (scheduleData != null)
                scheduleData.Dispatcher.BeginInvoke(asyncStatus, scheduleData);
        }

        private void StatusBinding(ScheduleData scheduleData)
        {
            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            // Rows take their text from the STATUS_ARCHIVE callback, and OnProgressChanged watches
            // the values it delivers.
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_ARCHIVE);
            binding.Path = new PropertyPath(SDKShell.ArchiveStatusTextName);

            BindingOperations.SetBinding(scheduleData, ScheduleData.ProgressProperty, binding);
        }
        
        private static void SaveVideoFinished(Device device)
        {
            SDKShell.CloseDeviceArchive(device);            
        }

        private void DeviceArchive(Device device, DateTime startTime, DateTime endtime, string dvrFileName, Dictionary<byte, string> dicCHConvertFileName, string xmlFileName)
        {
            SDKShell.OpenDeviceArchive(device, startTime, endtime, dvrFileName, dicCHConvertFileName, xmlFileName);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (!(button.Tag is ScheduleData)) return;

            // bDequeue stays true only for the row whose export is running, because finished rows
            // and rows still found in the queue set it to false.
            bool bDequeue = true;
            ScheduleData scheduleData = button.Tag as ScheduleData;

            _ScheduleData.Remove(scheduleData);
            if (scheduleData.Progress == "COMPLETED" || scheduleData.Progress == "ERROR")
                bDequeue = false;

            for(int i=0; i<_ScheduleList.Count; i++)
            {
                ScheduleList scheduleList = _ScheduleList[i];
                // Pending entries are matched to the row by their queue timestamp, not by
                // reference.
                if (scheduleList.scheduleData.Timestamp.Equals(scheduleData.Timestamp))
                {
                    _ScheduleList.Remove(scheduleList);
                    bDequeue = false;
                    break;
                }
            }
            
            if (bDequeue)
            {
                BindingOperations.ClearBinding(scheduleData, ScheduleData.ProgressProperty);

                SDKShell.StopDeviceArchive(scheduleData.Device);
                // Partial output is deleted only when the SDK reports that the archive closed.
                bool bCloseResult = SDKShell.CloseDeviceArchive(scheduleData.Device);

                if (bCloseResult)
                {
                    DeleteCancelFiles(scheduleData.FullFileName);
                    DeleteXmlFile(scheduleData.FullFileName);
                }

                _IsSaving = false;                                
            }

            // Moves on to the next waiting request after the running one was stopped, or whenever
            // no export is running.
            if (!_IsSaving || bDequeue)
                StartDeviceArchive();
        }

        private void DeleteCancelFiles(string fullName)
        {
            string fileName = Path.GetFileNameWithoutExtension(fullName);
            string directoryName = Path.GetDirectoryName(fullName);
            if (directoryName == null) return;

            // The pattern "name*" also matches other names such as name2.dvr, so the loop keeps
            // only the export's exact base name or its "_CH" channel files. Example: base "clip"
            // keeps clip.dvr and clip_CH01.avi and skips clip2.dvr.
            string searchPath = String.Format("{0}{1}", fileName, "*");
            string[] files = Directory.GetFiles(directoryName, searchPath);

            foreach (string file in files)
            {
                // Directory.GetFiles returns full paths, and Path.Combine returns its second
                // argument when that argument is rooted, so this is the path as found.
                string fullFileName = Path.Combine(directoryName, file);
                // Only the export's own files: same base name, or its channel files "_CHnn".
                string name = Path.GetFileName(fullFileName);
                if (!Path.GetFileNameWithoutExtension(name).Equals(fileName, StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith(fileName + "_CH", StringComparison.OrdinalIgnoreCase)) continue;
                if (!File.Exists(fullFileName)) continue;

                try
                {
                    File.Delete(fullFileName);
                }
                catch
                {
                    // A file that cannot be deleted right away, for example one still held open,
                    // is retried by DeleteFiles on a thread-pool thread.
                    AsyncDeleteFiles asyncDeleteFiles = DeleteFiles;
                    asyncDeleteFiles.BeginInvoke(fullFileName, null, null);
                }
            }
        }

        private void DeleteFiles(string fullFileName)
        {
            int nTryCount = 0;
            bool bSuccess = false;
            while (!bSuccess)
            {
                try
                {
                    // Gives up after 101 attempts made about 100 ms apart, roughly ten seconds;
                    // only an IOException leads to another attempt.
                    if (nTryCount > 100) break;
                    nTryCount++;

                    File.Delete(fullFileName);
                    bSuccess = true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void DeleteXmlFile(string fullFileName)
        {
            // The export's XML file sits next to it with the same base name: clip.dvr becomes
            // clip.xml.
            string xmlFileName = Path.ChangeExtension(fullFileName, "xml");

            try
            {
                if (File.Exists(xmlFileName)) File.Delete(xmlFileName);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Without a Tag the close is turned into a hide, so the window and its rows remain for
            // later exports.
            if (Tag == null)
            {
                e.Cancel = true;
                Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            foreach (ScheduleData scheduleData in _ScheduleData)
            {
                // Rows with any status other than COMPLETED, WAITING or LOADING, such as a
                // percentage or ERROR, are stopped and closed and have their files deleted; every
                // row loses its binding.
                if(scheduleData.Progress != "COMPLETED" && scheduleData.Progress != "WAITING" && scheduleData.Progress != "LOADING")
                {
                    SDKShell.StopDeviceArchive(scheduleData.Device);
                    SDKShell.CloseDeviceArchive(scheduleData.Device);

                    DeleteCancelFiles(scheduleData.FullFileName);
                }
                BindingOperations.ClearBinding(scheduleData, ScheduleData.ProgressProperty);
            }
            // Pending requests are dropped so that none of them start later.
            _ScheduleList.Clear();
        }

        private string GetDeviceTypeName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.DEVICE_DVR: return "DVR";
                case DeviceType.DEVICE_FILE: return "FILE";
                case DeviceType.DEVICE_HDD: return "HDD";
                // Any device type not listed above is shown as VEHICLE.
                default: return "VEHICLE";
            }
        }
    }
}
