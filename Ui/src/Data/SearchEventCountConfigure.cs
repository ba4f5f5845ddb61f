namespace Ui.Data
{
    /// <summary>
    /// How many events a search keeps, with resource saving off and on; kept in
    /// SearchEventCountConfigure.Xml by XmlOperator.
    /// </summary>
    public class SearchEventCountConfigure
    {
        private static SearchEventCountConfigure _ShowSearchEventCountConfigure;

        /// <summary>
        /// The instance is created on first read; assigning null makes the next read build a fresh
        /// one with the defaults.
        /// </summary>
        public static SearchEventCountConfigure ShowSearchEventCountConfigure
        {
            get
            {
                if (_ShowSearchEventCountConfigure == null)
                {
                    _ShowSearchEventCountConfigure = new SearchEventCountConfigure();
                }

                return _ShowSearchEventCountConfigure;
            }
            set { _ShowSearchEventCountConfigure = value; }
        }

        private int _SaveModeOffSearchEventCount = 3000;
        public int SaveModeOffSearchEventCount
        {
            get { return _SaveModeOffSearchEventCount; }
            set { _SaveModeOffSearchEventCount = value; }
        }

        private int _SaveModeOnSearchEventCount = 500;
        public int SaveModeOnSearchEventCount
        {
            get { return _SaveModeOnSearchEventCount; }
            set { _SaveModeOnSearchEventCount = value; }
        }
    }
}
