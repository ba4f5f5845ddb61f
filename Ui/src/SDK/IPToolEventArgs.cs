/*
 * Passes the details of a device found by an IP tool to event handlers as read-only values fixed
 * at construction. Each constructor fills a different subset of fields, and any field it omits
 * keeps its default: null for strings, zero for numbers, and the zero value for each enum.
 */
using System;

namespace Ui.SDK
{
    public class IPToolEventArgs : EventArgs
    {
        public string FaceIP { get { return _FaceIP; } }
        public uint UId { get { return _UId; } }
        public DeviceMode DeviceMode { get { return _DeviceMode; } }
        public IPType IPType { get { return _IPType; } }
        public string IP { get { return _IP; } }
        public string Mac { get { return _Mac; } }
        public string DeviceName { get { return _DeviceName; } }
        public uint Port { get { return _Port; } }

        private string _FaceIP;
        private uint _UId;
        private DeviceMode _DeviceMode;
        private IPType _IPType;
        private string _IP;
        private string _Mac;
        private string _DeviceName;
        private uint _Port;

        public IPToolEventArgs() { }

        /// <summary>
        /// Only UId is set; FaceIP, IP, Mac and DeviceName read as null and Port as zero.
        /// </summary>
        public IPToolEventArgs(uint uId)
        {
            _UId = uId;
        }

        /// <summary>
        /// Sets only FaceIP and UId; the mode, IP type, address, Mac, name and port keep their
        /// defaults.
        /// </summary>
        public IPToolEventArgs(string faceIP, uint uId)
        {
            _FaceIP = faceIP;
            _UId = uId;
        }

        public IPToolEventArgs(string faceIP, uint uId, DeviceMode deviceMode, IPType ipType, string ip, string mac, string deviceName, uint port)
        {
            _FaceIP = faceIP;
            _UId = uId;
            _DeviceMode = deviceMode;
            _IPType = ipType;
            _IP = ip;
            _Mac = mac;
            _DeviceName = deviceName;
            _Port = port;
        }
    }    
}
