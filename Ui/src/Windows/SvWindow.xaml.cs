/*
 * Code-behind for a child dialog that chooses a time range, a file name and a folder for saving
 * video from a device, then hands the job to a download manager window. The owner sets Device and
 * the StartTime and EndTime properties before the window loads. OnLoaded refreshes the device
 * info, derives the channel mask from the channel count and proposes a default name and folder.
 * Changes to the time pickers regenerate the name until the user edits it by hand. On Save, the
 * times are rebuilt and checked, the user confirms any overwrites, the folder is created, and the
 * job goes to a reused or new DmWindow, which OnClosing passes back to the owning MainWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Ui.Data;
using Ui.Systems;
using UiToolkit.Controls;
using UiToolkit.Windows;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Ui.Windows
{
    /// <summary>
    /// Interaction logic for SaveVideoWindow.xaml
    /// </summary>
    public partial class SvWindow : ChildWindow
    {
        /// <summary>
        /// Upper bound of the channel loop in btnSave_Click, matching the 16 bits of the default
        /// _ChannelMask value 65535.
        /// </summary>
        private const byte MAX_CH = 16;

        /// <summary>
        /// Download manager that receives save jobs. The owner may supply it, or the first save
        /// creates it, and it is handed back to the owner when this dialog closes.
        /// </summary>
        private DmWindow _DmWindow;

        internal DmWindow DmWindow
        {
            get { return _DmWindow; }
            set { _DmWindow = value; }
        }

        private SDK.Device _Device;
        internal SDK.Device Device
        {
            set { _Device = value; }
        }
        private uint _FragID;
        internal uint FragID
        {
            set
            {
                _FragID = value;
            }
        }

        /// <summary>
        /// Last file name generated by the code. FileNameUpdate compares it with txtFile.Text to
        /// tell whether the user has typed over the proposed name.
        /// </summary>
        private string _TextFileEdit;
        internal string TextFileEdit
        {
            get
            {
                return _TextFileEdit;
            }
            set
            {
                _TextFileEdit = value;
            }
        }

        /// <summary>
        /// The default is DateTime.MinValue rather than null. OnLoaded and btnSave_Click read
        /// .Value, so assigning null would make those reads throw InvalidOperationException.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
          DependencyProperty.Register("StartTime", typeof(DateTime?), typeof(SvWindow), new PropertyMetadata(DateTime.MinValue));

        public DateTime? StartTime
        {
            get { return (DateTime?)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public static readonly DependencyProperty EndTimeProperty =
          DependencyProperty.Register("EndTime", typeof(DateTime?), typeof(SvWindow), new PropertyMetadata(DateTime.MinValue));

        public DateTime? EndTime
        {
            get { return (DateTime?)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// Holds one bit per channel, with bit 0 for channel 1. It starts with all 16 bits set, is
        /// narrowed in OnLoaded and can be changed through btnConfig_Click.
        /// </summary>
        private uint _ChannelMask = 65535;
        /// <summary>
        /// Becomes true only after a save job has been started, and is read through IsApply.
        /// </summary>
        private bool _IsApply;

        internal bool IsApply
        {
            get
            {
                return _IsApply;
            }
        }

        /// <summary>
        /// Selects the extension of the per-channel files through Share.GetConvertExtension.
        /// </summary>
        private SDK.ConvertType _ConvertType;

        internal SDK.ConvertType ConvertType
        {
            set
            {
                _ConvertType = value;
            }
        }

        public SvWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set before the device check, so the label shows even when no device was given.
            lblFileFormat.Content = ".bwv";
            if (_Device == null)
            {
                return;
            }

            // The handlers are attached only when a device exists, because FileNameUpdate reads
            // _Device.
            tpStart.SelectedTimeChanged += FileNameUpdate;
            tpEnd.SelectedTimeChanged += FileNameUpdate;

            // Passes the field by reference, so the call can fill or replace the device before its
            // channel count and names are read below.
            SDK.SDKShell.GetDeviceInfo(ref _Device);
            // 2^ChannelNum - 1 sets the low ChannelNum bits; 4 channels give 15 (binary 1111),
            // selecting channels 1 to 4.
            _ChannelMask = (uint)(Math.Pow(2, _Device.ChannelNum) - 1);
            dpStart.SelectedDate = StartTime.Value;
            dpEnd.SelectedDate = EndTime.Value;
            tpStart.SelectedTime = StartTime.Value.TimeOfDay;
            tpEnd.SelectedTime = EndTime.Value.TimeOfDay;

            TimeSpan duration = EndTime.Value.Subtract(StartTime.Value);
            // TimeSpan's default text is hh:mm:ss, so removing the colons turns 01:30:00 into
            // 013000. Spans of a day or more keep a day prefix such as "1.".
            string durationstr = duration.ToString().Replace(":", "");

            string folder1;
            string folder2;
            // folder1 takes the date as {0}; folder2 takes the company, the vehicle ID and the
            // date as {0}, {1} and {2}.
            if (string.IsNullOrEmpty(SetupConfigure.AllSetupConfigure.DefaultFolder))
            {
                folder1 = @"C:\BUS-WATCH VIDEO\VALRADOR_\{0}\";
                folder2 = @"C:\BUS-WATCH VIDEO\{0}_{1}\{2}\";
            }
            else
            {
                folder1 = SetupConfigure.AllSetupConfigure.DefaultFolder + @"\REI_\{0}\";
                folder2 = SetupConfigure.AllSetupConfigure.DefaultFolder + @"\{0}_{1}\{2}\";
            }

            // The generic name is used only when both the company and the vehicle ID are empty. If
            // just one is empty, the second form is used with that part left blank. A start at
            // 14:07:09 with a 1:30:00 span makes the name end in _140709_013000.
            if (string.IsNullOrEmpty(_Device.CompanyName) && string.IsNullOrEmpty(_Device.VehicleID))
            {
                txtFile.Text = string.Format("VALRADOR__{0}_{1}", StartTime.Value.ToString("MMddyyyy_HHmmss"), durationstr);
                txtFolder.Text = string.Format(folder1, StartTime.Value.ToString("MM-dd-yyyy"));
            }
            else
            {
                txtFile.Text = string.Format("{0}_{1}_{2}_{3}",_Device.CompanyName, _Device.VehicleID, StartTime.Value.ToString("MMddyyyy_HHmmss"), durationstr);
                txtFolder.Text = string.Format(folder2, _Device.CompanyName, _Device.VehicleID, 
                                                     StartTime.Value.ToString("MM-dd-yyyy"));
            }

            // Remembers the proposed name so later time changes can tell it apart from a
            // hand-typed one.
            TextFileEdit = txtFile.Text;
        }

        private void FileNameUpdate(object sender, RoutedEventArgs e)
        {
            // Stops when the text no longer equals the last generated name, which keeps the user's
            // own name, or when no start date is chosen.
            if (txtFile.Text != TextFileEdit || !dpStart.SelectedDate.HasValue) 
            {
                return;
            }

            string dateStart = dpStart.SelectedDate.Value.ToString("MMddyyy") + "_" + tpStart.SelectedTime.ToString().Replace(":", "");
            // Only the two times of day are used and the dates are ignored. An end at 01:00 after
            // a start at 23:00 gives a negative span, which the check below turns into 000000.
            TimeSpan duration = tpEnd.SelectedTime.Value.Subtract(tpStart.SelectedTime.Value);

            string durationstr = "000000";

            if (duration.TotalSeconds > 0)
            {
                durationstr = duration.ToString().Replace(":", "");
            }

            if (string.IsNullOrEmpty(_Device.CompanyName) && string.IsNullOrEmpty(_Device.VehicleID))
            {
                txtFile.Text = string.Format("VALRADOR__{0}_{1}", dateStart, durationstr);
            }
            else
            {
                txtFile.Text = string.Format("{0}_{1}_{2}_{3}", _Device.CompanyName, _Device.VehicleID, dateStart, durationstr);
            }

            TextFileEdit = txtFile.Text;
        }

        private void btnSaveFolderChange_Click(object sender, RoutedEventArgs e)
        {
            // The folder box is enabled whether or not a folder is then chosen. A cancelled dialog
            // or an empty path leaves the text unchanged.
            txtFolder.IsEnabled = true;
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            bool? result = folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            if (result == true)
            {
                string pathName = folderBrowserDialog.SelectedPath;
                if (!string.IsNullOrEmpty(pathName))
                {
                    txtFolder.Text = pathName;
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Both dates are required; without them the click does nothing and shows no message.
            if (!dpStart.SelectedDate.HasValue || !dpEnd.SelectedDate.HasValue)
            {
                return;
            }

            if (dpStart.SelectedDate.HasValue)
            {
                // The date's own time is dropped and replaced by the picker's hour, minute and
                // second. The results are written back to the dependency properties.
                StartTime = dpStart.SelectedDate.Value.Date.AddHours(tpStart.SelectedHour).AddMinutes(tpStart.SelectedMinute).AddSeconds(tpStart.SelectedSecond);
            }

            if (dpEnd.SelectedDate.HasValue)
            {
                EndTime = dpEnd.SelectedDate.Value.Date.AddHours(tpEnd.SelectedHour).AddMinutes(tpEnd.SelectedMinute).AddSeconds(tpEnd.SelectedSecond);
            }

            DateTime startTime = StartTime.Value;
            DateTime endTime = EndTime.Value;

            // Equal times are rejected too, so a save always covers a positive span.
            if (endTime <= startTime)
            {
                MessageBoxEx.Show(this, "File End time must be later than File Start time. Please try again."
                                            , "Information", MessageBoxButtonEx.OK, MessageBoxImage.Asterisk);
                return;
            }

            string fraglist = string.Empty;
            Dictionary<byte, string> filelist = null;
            string filename;

            // Any exception in this block, for example from an invalid path, is shown to the user
            // and stops the save before a job starts.
            try
            {
                #region Filename
                filename = Path.Combine(txtFolder.Text, txtFile.Text + ".bwv");
                if (File.Exists(filename))                   {
                    // Answering No to this prompt or any prompt below cancels the whole save, not
                    // just that file.
                    if (MessageBoxEx.Show(this, string.Format("{0} already exists. Overwrite file?", Path.GetFileName(filename))
                                            , "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.No)
                    {
                        return;
                    }
                }
                #endregion Filename

                #region Channels
                // Per-channel files are listed only when the option is checked and at least one
                // channel bit is set; otherwise filelist stays null.
                if (cbConfig.IsChecked == true && _ChannelMask > 0)
                {
                    string ext = Share.GetConvertExtension(_ConvertType);
                    filelist = new Dictionary<byte, string>();
                    for (byte i = 0; i < MAX_CH; i++)
                    {
                        // Keys are the zero-based bit index while the name uses the one-based
                        // channel, so bit 0 becomes "_CH01" plus the conversion extension.
                        if (((_ChannelMask >> i) & 0x01) != 0)
                        {
                            string filename_ch = Path.Combine(txtFolder.Text, txtFile.Text + string.Format("_CH{0:D2}{1}", i + 1, ext));
                            if (File.Exists(filename_ch))                            {
                                if (MessageBoxEx.Show(this, string.Format("{0} already exists. Overwrite file?", Path.GetFileName(filename_ch))
                                                    , "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.No)
                                {
                                    return;
                                }
                            }

                            filelist.Add(i, filename_ch);
                        }
                    }
                }
                #endregion Channels

                #region XmlFile
                // When this is unchecked, fraglist stays an empty string and is passed on that
                // way.
                if (cbXml.IsChecked == true)
                {
                    fraglist = Path.Combine(txtFolder.Text, txtFile.Text + ".xml");
                    if (File.Exists(fraglist))                    {
                        if (MessageBoxEx.Show(this, string.Format("{0} already exists. Overwrite file?", Path.GetFileName(fraglist))
                                            , "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.No)
                        {
                            return;
                        }
                    }
                }
                #endregion XmlFile

                // Only the directory of the .bwv file is created. Every target path is built from
                // the same folder text, so all files go there.
                string folder = Path.GetDirectoryName(filename);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, "Information", MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                return;
            }

            // The first save creates the download manager and gives it the MainWindow that owns
            // this dialog; later saves reuse it.
            if (_DmWindow == null)
            {
                DmWindow window = new DmWindow();
                window.MainWindow = base.Owner as MainWindow;
                window.SaveVideoStarted(_Device, startTime, endTime, filename, filelist, fraglist);
                window.Show();
                _DmWindow = window;
            }
            else                    
            {
                _DmWindow.SaveVideoStarted(_Device, startTime, endTime, filename, filelist, fraglist);
            }

            // Brings the download manager to the front before this dialog closes.
            PopupDownloadManagerWindow();

            // Marks the dialog as applied for IsApply; Close then runs OnClosing.
            _IsApply = true;
            this.Close();
        }

        private void PopupDownloadManagerWindow()
        {
            if (_DmWindow != null)
            {
                _DmWindow.Visibility = Visibility.Visible;
                // Becoming visible does not restore a minimized window, so it is restored here
                // before Activate.
                if (_DmWindow.WindowState == WindowState.Minimized)
                {
                    _DmWindow.WindowState = WindowState.Normal;
                }
                _DmWindow.Activate();
            }
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            if (_Device == null)
            {
                return;
            }

            // The dialog receives the current mask and channel count, and its ChannelMask is taken
            // back however the dialog was closed.
            FcWindow window = new FcWindow(_ChannelMask, _Device.ChannelNum);
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
            _ChannelMask = window.ChannelMask;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Runs on every close, whether after Save or Cancel, so the owner receives _DmWindow
            // even when it is still null.
            MainWindow mainWindow = base.Owner as MainWindow;
            mainWindow._DownloadManagerWindow = _DmWindow;
        }
    }
}
