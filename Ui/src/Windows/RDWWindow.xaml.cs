/*
 * Lets the user pick a video source from a removable drive. On load, and then on every timer tick,
 * the drives are rescanned so that the drive combo box matches the ready removable drives other
 * than A:. Choosing a drive scans its BUS-WATCH VIDEO folder for vehicle folders that hold dated
 * subfolders of .bwv files, and lists one Device per vehicle folder. If nothing is found, a file
 * dialog offers a single file instead. Either choice is recorded in RemovableDeviceList when its
 * drive is a detected one and is announced through the SelectedRemovableDeviceFileSource routed
 * event. The window then closes unless a handler marks the event handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DataLayer.Entities;
using Ui.SDK;

namespace Ui.Windows
{
    public partial class RdwWindow : UiToolkit.Windows.ChildWindow
    {
        /// <summary>
        /// Interval between drive rescans, in seconds.
        /// </summary>
        private const int DETECT_REMOVABLE_SECS = 3;

        public RdwWindow()
        {
            InitializeComponent();
        }

        #region Private Field
        /// <summary>
        /// Checked by each timer tick before it rescans; GetRemovableDevice sets it back to true
        /// when it finishes.
        /// </summary>
        private bool _IsReadyToGet = true;
        private DispatcherTimer _DetectRemovableTimer;

        /// <summary>
        /// Maps a root path such as "E:\" to its volume label for every drive listed in the combo
        /// box. The combo shows the same root without its trailing backslash.
        /// </summary>
        private Dictionary<string, string> _RemovableDeviceList = new Dictionary<string, string>();
        /// <summary>
        /// Holds at most one entry: the drive root and the Device last chosen from it. It is
        /// cleared before each new choice is stored.
        /// </summary>
        private Dictionary<string, Device> _DicRemovableDeviceList = new Dictionary<string, Device>();
        #endregion

        #region Public Event
        /// <summary>
        /// Direct routing means only handlers attached to this window receive the event; it is not
        /// routed on to other elements.
        /// </summary>
        public static readonly RoutedEvent SelectedRemovableDeviceFileSourceEvent = EventManager.RegisterRoutedEvent("SelectedRemovableDeviceFileSource",
                                                                                                                     RoutingStrategy.Direct,
                                                                                                                     typeof(RelatedDeviceEventHandler),
                                                                                                                     typeof(RdwWindow));

        public event RelatedDeviceEventHandler SelectedRemovableDeviceFileSource
        {
            add { base.AddHandler(RdwWindow.SelectedRemovableDeviceFileSourceEvent, value); }
            remove { base.RemoveHandler(RdwWindow.SelectedRemovableDeviceFileSourceEvent, value); }

        }
        #endregion

        #region Public Attribute
        /// <summary>
        /// Read after a choice to learn which detected drive the chosen Device came from. It stays
        /// empty when the chosen file is on a drive that is not in the detected list.
        /// </summary>
        public Dictionary<string, Device> RemovableDeviceList
        {
            get { return this._DicRemovableDeviceList; }
        }
        #endregion

        #region UI Event
        /// <summary>
        /// The first scan runs before the SelectionChanged handler is attached, so items it adds do
        /// not trigger a folder parse through that handler. Open stays disabled until a drive's
        /// folders have been listed.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            GetRemovableDevice();
            this.cmbRemovable.SelectionChanged += new SelectionChangedEventHandler(cmbRemovable_SelectionChanged);

            _DetectRemovableTimer = new DispatcherTimer();
            _DetectRemovableTimer.Tick += new EventHandler(DetectRemovable_Tick);
            _DetectRemovableTimer.Interval = new TimeSpan(0, 0, DETECT_REMOVABLE_SECS);
            _DetectRemovableTimer.Start();

            btnOpen.IsEnabled = false;
        }

        private void DetectRemovable_Tick(object sender, EventArgs e)
        {
            if (_IsReadyToGet)
            {
                GetRemovableDevice();
            }
        }

        /// <summary>
        /// Builds a snapshot of the drives present now and adds any new root to both the stored
        /// list and the combo. Vanished drives are found by count: when more roots are stored than
        /// present, the present roots are removed from the stored list, leaving only the vanished
        /// ones, whose combo entries are then removed before the snapshot replaces the stored list.
        /// Example: stored E: and F:, present E: and G:. G: is added (3 stored &gt; 2 present), E:
        /// and G: are removed, leaving F:, so "F:" leaves the combo and the stored list becomes E:
        /// and G:.
        /// </summary>
        private void GetRemovableDevice()
        {
            Dictionary<string, string> _CurrentRemovableDevice = new Dictionary<string, string>();
            DriveInfo[] systemDrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in systemDrives)
            {
                if (drive.DriveType == DriveType.Removable)
                {
                    // Drive A: is skipped even when it reports as removable, and so is a drive
                    // that is not ready, such as an empty card reader slot.
                    if (drive.RootDirectory.Name != "A:\\" && drive.IsReady)
                    {
                        _CurrentRemovableDevice.Add(drive.RootDirectory.Name, drive.VolumeLabel);

                        if (!_RemovableDeviceList.ContainsKey(drive.RootDirectory.Name))
                        {
                            _RemovableDeviceList.Add(drive.RootDirectory.Name, drive.VolumeLabel);
                            // Root "E:\" shows as "E:", the same trimmed form the removal loop
                            // below uses to find the entry.
                            cmbRemovable.Items.Add(drive.RootDirectory.Name.TrimEnd(new char[] { '\\' }));
                        }
                    }
                }
            }

            if (_RemovableDeviceList.Count > _CurrentRemovableDevice.Count)
            {
                foreach (string pth in _CurrentRemovableDevice.Keys)
                {
                    _RemovableDeviceList.Remove(pth);
                }

                foreach (string pth in _RemovableDeviceList.Keys)
                {
                    cmbRemovable.Items.Remove(pth.TrimEnd(new char[] { '\\' }));
                }

                _RemovableDeviceList = _CurrentRemovableDevice;
            }
            _IsReadyToGet = true;
        }

        /// <summary>
        /// SelectedValue is the trimmed root, such as "E:". The vehicle list is cleared first,
        /// including when the selection becomes empty, for example after the selected drive leaves
        /// the combo.
        /// </summary>
        private void cmbRemovable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LbList.Items.Clear();
            if (cmbRemovable.SelectedIndex >= 0)
            {
                ParseFolderTreeStructure(cmbRemovable.SelectedValue.ToString());
            }
            else
            {
                btnOpen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Scans "&lt;drive&gt;\BUS-WATCH VIDEO\" two levels deep: first-level folders whose names
        /// contain an underscore, second-level folders named MM-dd-yyyy, and the .bwv files in
        /// each. The result maps each vehicle folder name to a date-sorted dictionary of file path
        /// to a MultiFileChild, which is left null here.
        /// </summary>
        private void ParseFolderTreeStructure(string driveName)
        {
            string[] subDirectories = null;
            // For "E:" this gives "E:\BUS-WATCH VIDEO\".
            string bwvRootFolder = string.Format(@"{0}\BUS-WATCH VIDEO\", driveName);

            if (!String.IsNullOrEmpty(bwvRootFolder))
            {
                // A missing or unreadable root leaves subDirectories null, which leads to the file
                // dialog below.
                try
                {
                    subDirectories = Directory.GetDirectories(bwvRootFolder);
                }
                catch
                {
                    subDirectories = null;
                }
            }

            Dictionary<string, SortedDictionary<DateTime, Dictionary<string, MultiFileChild>>> dicMultiFileDetail = new Dictionary<string, SortedDictionary<DateTime, Dictionary<string, MultiFileChild>>>();

            #region Read Disk Folder Star
            if (subDirectories != null && subDirectories.Length > 0)
            {
                foreach (string companyFolder in subDirectories)
                {
                    string currentFolderName = GetFolderNameFromDirectory(companyFolder);
                    // Only names with an underscore can later be split into a company and a
                    // vehicle id.
                    if (!(currentFolderName.Contains("_")))
                    {
                        continue;
                    }

                    string[] levelTwoSubFolders;
                    try
                    {
                        levelTwoSubFolders = Directory.GetDirectories(companyFolder);
                        if (levelTwoSubFolders.Length == 0)
                        {
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    foreach (string levelTwoFolder in levelTwoSubFolders)
                    {
                        string currentSubFolderName = GetFolderNameFromDirectory(levelTwoFolder);
                        DateTime currentFolderDateTime;
                        // The name must match the month-day-year pattern exactly, with surrounding
                        // white space allowed; any other subfolder is skipped.
                        bool parseFolderResult = DateTime.TryParseExact(currentSubFolderName, "MM-dd-yyyy", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out currentFolderDateTime);

                        if (!parseFolderResult)
                        {
                            continue;
                        }

                        // Any exception while reading or storing one dated folder skips only that
                        // folder.
                        try
                        {
                            string[] allBwvFiles = Directory.GetFiles(levelTwoFolder, "*.bwv");

                            // A dated folder with no .bwv files adds nothing, so a vehicle folder
                            // with no such files at all never appears in the list.
                            if (allBwvFiles.Length == 0)
                            {
                                continue;
                            }

                            Dictionary<string, MultiFileChild> dicBwvFiles = new Dictionary<string, MultiFileChild>();
                            foreach (string bwvFile in allBwvFiles)
                            {
                                dicBwvFiles.Add(bwvFile, null);
                            }

                            if(dicMultiFileDetail.ContainsKey(currentFolderName))
                            {
                                dicMultiFileDetail[currentFolderName].Add(currentFolderDateTime, dicBwvFiles);
                            }
                            else
                            {
                                SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicMultiFile = new SortedDictionary<DateTime, Dictionary<string, MultiFileChild>>();
                                dicMultiFile.Add(currentFolderDateTime, dicBwvFiles);
                                dicMultiFileDetail.Add(currentFolderName, dicMultiFile);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            #endregion

            int mfCount = dicMultiFileDetail.Count;
            if (mfCount > 0)
            {
                LbList.Items.Clear();
                foreach (string mfFolderName in dicMultiFileDetail.Keys)
                {
                    // Company is the text before the first underscore and the vehicle id is
                    // everything after it. "ACME_12" gives "ACME" and "12"; "ACME_12_B" splits
                    // into three parts, so Substring takes the vehicle id as "12_B".
                    string[] folderName = mfFolderName.Split(new char[] { '_' });
                    if (folderName.Length > 0)
                    {
                        MultiFile currentMultiFile = new MultiFile();
                        currentMultiFile.Name = mfFolderName;
                        currentMultiFile.CompanyName = folderName[0];
                        currentMultiFile.DicMultiFileChildList = dicMultiFileDetail[mfFolderName];
                        if (folderName.Length == 2)
                        {
                            currentMultiFile.VehicleID = folderName[1];
                        }
                        else
                        {
                            int companyNameLength = currentMultiFile.CompanyName.Length;
                            currentMultiFile.VehicleID = mfFolderName.Substring(companyNameLength + 1);
                        }
                        
                        ListBoxItem item = new ListBoxItem();
                        item.HorizontalContentAlignment = HorizontalAlignment.Center;
                        item.Content = mfFolderName;
                        // The Device in Tag is what Open passes to the event and stores in
                        // RemovableDeviceList.
                        item.Tag = new Device(currentMultiFile);
                        LbList.Items.Add(item);
                        item.MouseDoubleClick += new MouseButtonEventHandler(ChildItem_MouseDoubleClick);
                    }
                }
                // Preselects the last vehicle folder listed, so Open can be pressed at once.
                LbList.SelectedIndex = mfCount - 1;
                btnOpen.IsEnabled = true;
            }
            else
            {
                // If there is no any folder found, then show open file dialog
                ShowOpenFileDialog();
                // Open stays disabled because the list is empty; a file picked in the dialog is
                // announced by ShowOpenFileDialog itself.
                btnOpen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the last backslash-separated segment: "E:\BUS-WATCH VIDEO\ACME_12" gives
        /// "ACME_12". A path ending in a backslash would give an empty name.
        /// </summary>
        private string GetFolderNameFromDirectory(string directory)
        {
            if (String.IsNullOrEmpty(directory))
            {
                return string.Empty;
            }

            string[] folderLevel = directory.Split(new char[] {'\\'});
            int level = folderLevel.Length;
            if (level > 0)
            {
                return folderLevel[level - 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Reuses Open, which acts on LbList's current selection.
        /// </summary>
        private void ChildItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnOpen_Click(sender, new RoutedEventArgs());
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = LbList.SelectedItem as ListBoxItem;
            // Ignores the click when nothing is selected or the item carries no Device.
            if (item == null || !(item.Tag is Device))
            {
                return;
            }

            // Appending a backslash to the combo text "E:" rebuilds the root key used by the
            // stored drive list.
            string drive = this.cmbRemovable.Text + "\\";

            if (_RemovableDeviceList.ContainsKey(drive))
            {
                this._DicRemovableDeviceList.Clear();
                this._DicRemovableDeviceList.Add(drive, item.Tag as Device);
            }

            // The window closes only if no handler sets Handled, so a handler can keep it open.
            RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(SelectedRemovableDeviceFileSourceEvent, item.Tag as Device, true);
            base.RaiseEvent(args);

            if (args.Handled)
            {
                return;
            }

            base.Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            ShowOpenFileDialog();
        }

        /// <summary>
        /// Shows a single-file picker for .bwv or any file. A chosen file is wrapped as a Device
        /// built from a LocalFile and announced the same way as a listed vehicle.
        /// </summary>
        private void ShowOpenFileDialog()
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Multiselect = false;
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.RestoreDirectory = true;
            openFile.Filter = "VALRADOR WATCH BUS VIDEO (*.bwv)|*.bwv|All Files (*.*)|*.*";
            
            // With no drive selected, the dialog opens in its own start folder.
            string bwvRootFolder = cmbRemovable.SelectedValue == null ? null : string.Format(@"{0}\BUS-WATCH VIDEO\", cmbRemovable.SelectedValue.ToString());
            if (!String.IsNullOrEmpty(bwvRootFolder))
            {
                openFile.InitialDirectory = bwvRootFolder;
            }

            bool? result = openFile.ShowDialog(this);
            string filePath = openFile.FileName;
            // A cancelled dialog or an empty file name returns without raising anything.
            if (result == false || string.IsNullOrEmpty(filePath))
            {
                return;
            }

            string fileName;
            // Any exception while taking the file name ignores the choice.
            try
            { 
                fileName = Path.GetFileNameWithoutExtension(filePath);
            }
            catch
            {
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            LocalFile localFile = new LocalFile();
            localFile.FileName = fileName;
            localFile.Path = filePath;

            // The drive key is the first path segment plus a backslash: "E:\BUS-WATCH VIDEO\x.bwv"
            // gives "E:\". A file on an undetected drive is still announced but not recorded.
            string[] split = filePath.Split(new char[] { '\\' });
            string drive = split[0] + "\\";
            if (_RemovableDeviceList.ContainsKey(drive))
            {
                _DicRemovableDeviceList.Clear();
                _DicRemovableDeviceList.Add(drive, new Device(localFile));
            }

            RelatedDeviceEventArgs args = new RelatedDeviceEventArgs(SelectedRemovableDeviceFileSourceEvent, new Device(localFile), true);
            base.RaiseEvent(args);

            if (args.Handled)
            {
                return;
            }

            base.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Stops the rescans so the timer no longer calls into the closed window.
            _DetectRemovableTimer.Stop();
            _DetectRemovableTimer = null;
        }
        #endregion
    }
}
