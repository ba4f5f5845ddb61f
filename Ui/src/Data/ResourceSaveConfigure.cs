namespace Ui.Data
{
    /// <summary>
    /// Resource-save settings, kept in ResourceSaveConfig.Xml by XmlOperator. Property names are
    /// the XML element names. The defaults are MainWindow's own starting values.
    /// </summary>
    public class ResourceSaveConfigure
    {
        private static ResourceSaveConfigure _AllResourceSaveConfigure;

        /// <summary>
        /// The instance is created on first read; assigning null makes the next read build a fresh
        /// one with the defaults.
        /// </summary>
        public static ResourceSaveConfigure AllResourceSaveConfigure
        {
            get
            {
                if (_AllResourceSaveConfigure == null)
                {
                    _AllResourceSaveConfigure = new ResourceSaveConfigure();
                }

                return _AllResourceSaveConfigure;
            }
            set { _AllResourceSaveConfigure = value; }
        }

        /// <summary>
        /// RESOURCE_SAVE_T.save_mode_on sent while saving: 1 decodes I-frames only.
        /// </summary>
        private int _IFrameOnly = 1;
        public int IFrameOnly
        {
            get { return _IFrameOnly; }
            set { _IFrameOnly = value; }
        }

        /// <summary>
        /// RESOURCE_SAVE_T.audio_play sent while saving.
        /// </summary>
        private int _AudioPlayMode = 1;
        public int AudioPlayMode
        {
            get { return _AudioPlayMode; }
            set { _AudioPlayMode = value; }
        }

        /// <summary>
        /// 0 switches the slow-play speed keys off.
        /// </summary>
        private int _SlowPlayMode = 1;
        public int SlowPlayMode
        {
            get { return _SlowPlayMode; }
            set { _SlowPlayMode = value; }
        }

        /// <summary>
        /// How many hours before the play time an event search starts.
        /// </summary>
        private int _DefaultSearchHours = 24;
        public int DefaultSearchHours
        {
            get { return _DefaultSearchHours; }
            set { _DefaultSearchHours = value; }
        }

        /// <summary>
        /// 1 loads only the current day of a hard drive while saving.
        /// </summary>
        private int _HddLoadCurrentDay = 1;
        public int HddLoadCurrentDay
        {
            get { return _HddLoadCurrentDay; }
            set { _HddLoadCurrentDay = value; }
        }

        /// <summary>
        /// CPU usage in percent from which auto-detect starts saving.
        /// </summary>
        private int _CpuOverloadValue = 90;
        public int CpuOverloadValue
        {
            get { return _CpuOverloadValue; }
            set { _CpuOverloadValue = value; }
        }

        /// <summary>
        /// RESOURCE_SAVE_T.check_time, in milliseconds.
        /// </summary>
        private ushort _DetectTimeMS = 5000;
        public ushort DetectTimeMS
        {
            get { return _DetectTimeMS; }
            set { _DetectTimeMS = value; }
        }

        /// <summary>
        /// RESOURCE_SAVE_T.check_count.
        /// </summary>
        private ushort _DetectCount = 3;
        public ushort DetectCount
        {
            get { return _DetectCount; }
            set { _DetectCount = value; }
        }

        /// <summary>
        /// ResourceSaveControl.UI_SAVE_ON turns the UI-lag detection on.
        /// </summary>
        private int _UIResourceSaveMode;
        public int UIResourceSaveMode
        {
            get { return _UIResourceSaveMode; }
            set { _UIResourceSaveMode = value; }
        }

        /// <summary>
        /// Interval of the UI-lag detection timer, in milliseconds.
        /// </summary>
        private int _UIDetectTimeMS = 5000;
        public int UIDetectTimeMS
        {
            get { return _UIDetectTimeMS; }
            set { _UIDetectTimeMS = value; }
        }

        /// <summary>
        /// Late ticks counted before the UI-lag detection acts.
        /// </summary>
        private int _UIDetectCount = 3;
        public int UIDetectCount
        {
            get { return _UIDetectCount; }
            set { _UIDetectCount = value; }
        }

        /// <summary>
        /// Delay a timer tick may have before it counts as late, in milliseconds.
        /// </summary>
        private int _UIDelayTime = 3000;
        public int UIDelayTime
        {
            get { return _UIDelayTime; }
            set { _UIDelayTime = value; }
        }
    }
}
