/*
 * Holds a single shared settings object with an int smoothing flag, a default folder and a
 * resource save index, reached through a lazily created static instance. Each string constant
 * spells the name of a matching property.
 */
namespace Ui.Data
{
    public class SetupConfigure
    {
        public const string IsVideoSmoothName = "IsVideoSmooth";
        public const string DefaultFolderName = "DefaultFolder";
        public const string ResourceSaveName = "ResourceSaveIndex";        
        private static SetupConfigure _AllSetupConfigure;

        /// <summary>
        /// The first read creates an instance if none exists, and assigning null makes the next
        /// read build a fresh one with every field at its default.
        /// </summary>
        public static SetupConfigure AllSetupConfigure
        {
            get
            {
                if (_AllSetupConfigure == null)
                {
                    _AllSetupConfigure = new SetupConfigure();
                }

                return _AllSetupConfigure;
            }
            set { _AllSetupConfigure = value; }
        }

        /// <summary>
        /// 開啟刷球模式
        /// </summary>
        private int _IsVideoSmooth;
        /// <summary>
        /// Plain int with no range check, so any value is stored exactly as given.
        /// </summary>
        public int IsVideoSmooth
        {
            get { return _IsVideoSmooth; }
            set { _IsVideoSmooth = value; }
        }

        /// <summary>
        /// 預設檔案儲存位置
        /// </summary>
        private string _DefaultFolder;
        public string DefaultFolder
        {
            get { return _DefaultFolder; }
            set { _DefaultFolder = value; }
        }

        /// <summary>
        /// 資源重新整理模式
        /// </summary>
        private int _ResourceSaveIndex;
        public int ResourceSaveIndex
        {
            get { return _ResourceSaveIndex; }
            set { _ResourceSaveIndex = value; }
        }
    }
}
