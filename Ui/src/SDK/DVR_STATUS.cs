/*
 * Status snapshot of a DVR held as ints and strings; unlike DVR_INFO and HDD_INFO, its strings
 * carry no fixed-size marshaling attribute.
 */
namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the DVR status.
    /// </summary>
    public struct DVR_STATUS
    {
        #region Fields

        public int Vloss;
        public int Alarm;
        public int Fan;
        public int HddFail;
        public int HddTemp;
        public int HddTemp2;
        public int HddUsage;
        public int AudioOn;
        /// <summary>
        /// String fields default to null in a new instance, so readers must check them before use.
        /// </summary>
        public string ModelName;
        public int CpuUsage;
        public int ChCount;
        public string MacAddress;
        public string SerialNum;
        public string FwVersion;
        public int CurDt;
        public int Record;
        public int HddSize1;
        public int HddSize2;
        public int HddCnt;
        public int HddTimeLeft;
        public int HddStored;
        public string VehicleId;
        public int PowerOn;
        public int DeviceType;
        public int Memused;

        #endregion Fields
    }
}
