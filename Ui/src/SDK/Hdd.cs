namespace Ui.SDK
{
    /// <summary>
    /// A recorder's hard drive found by SDKShell.ScanHddDevice: one per HDD_DEVICE report the
    /// scan collects.
    /// </summary>
    public class Hdd
    {
        #region Properties

        /// <summary>
        /// The drive number the SDK opens the disk by (OPEN_DEVICE_PARAM_T.dwDiskID).
        /// </summary>
        public byte DiskID { get; set; }

        public string VehicleID { get; set; }

        public string CompanyName { get; set; }

        public uint Size_GB { get; set; }

        public uint Type { get; set; }

        public byte AudioType { get; set; }

        #endregion Properties
    }
}
