namespace Ui.SDK
{
    #region Using Directive

    using DataLayer.Entities;

    #endregion

    /// <summary>
    /// One footage source the player opens: a recorder on the network (Dvr), a recorder's hard
    /// drive (Hdd), a saved file (LocalFile) or a vehicle's set of saved files (MultiFile). Exactly
    /// one of the four entities is set, and Type tells which.
    /// </summary>
    public class Device
    {
        #region Constructors

        public Device(Dvr dvr)
        {
            _Type = DeviceType.DEVICE_DVR;
            _Dvr = dvr;
        }

        public Device(Hdd hdd)
        {
            _Type = DeviceType.DEVICE_HDD;
            _Hdd = hdd;
        }

        public Device(LocalFile localFile)
        {
            _Type = DeviceType.DEVICE_FILE;
            _LocalFile = localFile;
        }

        public Device(MultiFile multiFile)
        {
            _Type = DeviceType.DEVICE_MULTI_FILE;
            _MultiFile = multiFile;
        }

        #endregion Constructors

        #region Properties

        public DeviceType Type
        {
            get { return _Type; }
        }

        public Dvr Dvr
        {
            get { return _Dvr; }
        }

        public Hdd Hdd
        {
            get { return _Hdd; }
        }

        public LocalFile LocalFile
        {
            get { return _LocalFile; }
        }

        public MultiFile MultiFile
        {
            get { return _MultiFile; }
        }

        /// <summary>
        /// Identifies the source in the SDK handle tables and the source lists: the recorder's IP,
        /// the disk number, the file path or the vehicle's name.
        /// </summary>
        public string Key
        {
            get
            {
                switch (_Type)
                {
                    case DeviceType.DEVICE_DVR:
                        return _Dvr == null ? null : _Dvr.IP;
                    case DeviceType.DEVICE_HDD:
                        return _Hdd == null ? null : _Hdd.DiskID.ToString();
                    case DeviceType.DEVICE_FILE:
                        return _LocalFile == null ? null : _LocalFile.Path;
                    case DeviceType.DEVICE_MULTI_FILE:
                        return _MultiFile == null ? null : _MultiFile.Name;
                }

                return null;
            }
        }

        public string CompanyName
        {
            get
            {
                switch (_Type)
                {
                    case DeviceType.DEVICE_DVR:
                        return _Dvr == null ? null : _Dvr.CompanyName;
                    case DeviceType.DEVICE_HDD:
                        return _Hdd == null ? null : _Hdd.CompanyName;
                    case DeviceType.DEVICE_FILE:
                        return _LocalFile == null ? null : _LocalFile.CompanyName;
                    case DeviceType.DEVICE_MULTI_FILE:
                        return _MultiFile == null ? null : _MultiFile.CompanyName;
                }

                return null;
            }
        }

        public string VehicleID
        {
            get
            {
                switch (_Type)
                {
                    case DeviceType.DEVICE_DVR:
                        return _Dvr == null ? null : _Dvr.VehicleID;
                    case DeviceType.DEVICE_HDD:
                        return _Hdd == null ? null : _Hdd.VehicleID;
                    case DeviceType.DEVICE_FILE:
                        return _LocalFile == null ? null : _LocalFile.VehicleID;
                    case DeviceType.DEVICE_MULTI_FILE:
                        return _MultiFile == null ? null : _MultiFile.VehicleID;
                }

                return null;
            }
        }

        /// <summary>
        /// The text shown in the source lists. A recorder or disk shows its company and vehicle,
        /// e.g. "ACME_BUS12", or its key while the recorder has reported neither; a file shows its
        /// file name and a vehicle set its name.
        /// </summary>
        public string Name
        {
            get
            {
                if (_Type == DeviceType.DEVICE_FILE)
                {
                    return _LocalFile == null ? null : _LocalFile.FileName;
                }

                if (_Type == DeviceType.DEVICE_MULTI_FILE)
                {
                    return Key;
                }

                if (string.IsNullOrEmpty(CompanyName) && string.IsNullOrEmpty(VehicleID))
                {
                    return Key;
                }

                return string.Format("{0}_{1}", CompanyName, VehicleID);
            }
        }

        /// <summary>
        /// Number of video channels the source reported (SDKShell.GetDeviceInfo).
        /// </summary>
        public ushort ChannelNum
        {
            get { return _ChannelNum; }
            set { _ChannelNum = value; }
        }

        public int AudioNum
        {
            get { return _AudioNum; }
            set { _AudioNum = value; }
        }

        /// <summary>
        /// The 0-based channel a player window of this source shows.
        /// </summary>
        public byte CurrentChannel
        {
            get { return _CurrentChannel; }
            set { _CurrentChannel = value; }
        }

        /// <summary>
        /// Where playback starts, in seconds since 1970 (Share.ConvertToTimeStamp).
        /// </summary>
        public int PlayBackTime
        {
            get { return _PlayBackTime; }
            set { _PlayBackTime = value; }
        }

        /// <summary>
        /// Set on the first window opened for a source, so its audio/video mask is sent anew.
        /// </summary>
        public bool ResetAVMask
        {
            get { return _ResetAVMask; }
            set { _ResetAVMask = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The copy gets its own Dvr, LocalFile and MultiFile copies (their Clone), so reading
        /// the device information into the copy leaves the original as it was; the Hdd is shared.
        /// </summary>
        public Device Clone()
        {
            Device device = (Device)MemberwiseClone();
            device._Dvr = _Dvr == null ? null : _Dvr.Clone();
            device._LocalFile = _LocalFile == null ? null : _LocalFile.Clone();
            device._MultiFile = _MultiFile == null ? null : _MultiFile.Clone();
            return device;
        }

        #endregion Methods

        #region Fields

        private DeviceType _Type;
        private Dvr _Dvr;
        private Hdd _Hdd;
        private LocalFile _LocalFile;
        private MultiFile _MultiFile;
        private ushort _ChannelNum;
        private int _AudioNum;
        private byte _CurrentChannel;
        private int _PlayBackTime;
        private bool _ResetAVMask;

        #endregion Fields
    }
}
