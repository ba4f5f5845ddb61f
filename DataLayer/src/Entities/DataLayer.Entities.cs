/*
 * Serializable data holders for time-keyed multi-file listings, single local files, DVR connection
 * settings, groups and GPS rectangles. Each property stores into its private backing field with no
 * validation, conversion or side effect. Each class exposes a PropertyChanged event, raised only
 * through its protected OnPropertyChanged helper. MultiFile nests MultiFileChild objects inside a
 * date-sorted dictionary. MultiFile, LocalFile and Dvr offer Clone methods that copy every backing
 * field into a new instance; Group and GpsRect have none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataLayer.Entities {
	#region MulitiFileChild

	/// <summary>
	/// A start and end moment, with nothing here forcing EndTime to be at or after StartTime.
	/// </summary>
	[System.Serializable]
	public class MultiFileChild : INotifyPropertyChanged {
		
		#region - Constructor -

		/// <summary>
		/// Sets nothing, so both times stay at default(DateTime), which is DateTime.MinValue, until
		/// assigned.
		/// </summary>
		public MultiFileChild() {
		}

		#endregion - Constructor -



		#region - Properties -

		#region StartTime \ DateTime \ default

		private System.DateTime m_StartTime;
		/// <summary>
		/// Stored as given, including its DateTimeKind; no conversion to local or UTC time happens
		/// here.
		/// </summary>
		public System.DateTime StartTime {
			get {
				return m_StartTime;
			}
			set {
				m_StartTime = value;
			}
		}
		#endregion StartTime \ DateTime \ default

		#region EndTime \ DateTime \ default

		private System.DateTime m_EndTime;
		public System.DateTime EndTime {
			get {
				return m_EndTime;
			}
			set {
				m_EndTime = value;
			}
		}
		#endregion EndTime \ DateTime \ default

		#endregion - Properties -



		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The handler is copied into a local before the null test, so an unsubscribe on another
		/// thread between the test and the call cannot leave a null delegate to invoke.
		/// </summary>
		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion - INPC -
	}
	#endregion MulitiFileChild

	#region MultiFile

	/// <summary>
	/// Pairs identifying strings with a two-level index of MultiFileChild entries: the outer key is
	/// a DateTime, the inner key a string.
	/// </summary>
	[System.Serializable]
	public class MultiFile : INotifyPropertyChanged {
		
		#region - Public Methods - 

		/// <summary>
		/// The three strings are immutable, so sharing them is harmless, but DicMultiFileChildList
		/// is assigned by reference, not copied. The clone and the original therefore point at the
		/// same SortedDictionary. Adding a date or changing an inner Dictionary through either
		/// object shows in both. A null dictionary stays null in the clone.
		/// </summary>
		public MultiFile Clone() {
			MultiFile MF = new MultiFile();
			MF.Name = this.m_Name;
			MF.CompanyName = this.m_CompanyName;
			MF.VehicleID = this.m_VehicleID;
			MF.DicMultiFileChildList = this.m_DicMultiFileChildList;
			return MF;
		}
		#endregion



		#region - Properties -

		#region Name \ string \ default

		private string m_Name;
		public string Name {
			get {
				return m_Name;
			}
			set {
				m_Name = value;
			}
		}
		#endregion Name \ string \ default

		#region CompanyName \ string \ default

		private string m_CompanyName;
		public string CompanyName {
			get {
				return m_CompanyName;
			}
			set {
				m_CompanyName = value;
			}
		}
		#endregion CompanyName \ string \ default

		#region VehicleID \ string \ default

		private string m_VehicleID;
		public string VehicleID {
			get {
				return m_VehicleID;
			}
			set {
				m_VehicleID = value;
			}
		}
		#endregion VehicleID \ string \ default

		#region DicMultiFileChildList \ SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> \ default

		/// <summary>
		/// Null until a caller assigns it, since no constructor creates it, so callers must set it
		/// before indexing or enumerating. SortedDictionary enumerates its DateTime keys in
		/// ascending order, so the earliest date comes first. Each inner Dictionary uses the
		/// default string comparer: keys are case-sensitive, and adding a duplicate key with Add
		/// throws.
		/// </summary>
		private SortedDictionary<System.DateTime, System.Collections.Generic.Dictionary<string, MultiFileChild>> m_DicMultiFileChildList;
		public SortedDictionary<System.DateTime, System.Collections.Generic.Dictionary<string, MultiFileChild>> DicMultiFileChildList {
			get {
				return m_DicMultiFileChildList;
			}
			set {
				m_DicMultiFileChildList = value;
			}
		}
		#endregion DicMultiFileChildList \ SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> \ default
		#endregion - Properties -
		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion - INPC -
	}
	#endregion MultiFile

	#region LocalFile

	/// <summary>
	/// Holds the name, owner strings and location string of one file.
	/// </summary>
	[System.Serializable]
	public class LocalFile : INotifyPropertyChanged {
		
		#region - Public Methods - 

		/// <summary>
		/// All four fields are strings, so the copy behaves independently of the original.
		/// Reassigning a property on one does not affect the other.
		/// </summary>
		public LocalFile Clone() {
			LocalFile LF = new LocalFile();
			LF.FileName = this.m_FileName;
			LF.CompanyName = this.m_CompanyName;
			LF.VehicleID = this.m_VehicleID;
			LF.Path = this.m_Path;
			return LF;
		}
		#endregion



		#region - Properties -

		#region FileName \ string \ default

		private string m_FileName;
		public string FileName {
			get {
				return m_FileName;
			}
			set {
				m_FileName = value;
			}
		}
		#endregion FileName \ string \ default

		#region CompanyName \ string \ default

		private string m_CompanyName;
		public string CompanyName {
			get {
				return m_CompanyName;
			}
			set {
				m_CompanyName = value;
			}
		}
		#endregion CompanyName \ string \ default

		#region VehicleID \ string \ default

		private string m_VehicleID;
		public string VehicleID {
			get {
				return m_VehicleID;
			}
			set {
				m_VehicleID = value;
			}
		}
		#endregion VehicleID \ string \ default

		#region Path \ string \ default

		private string m_Path;
		public string Path {
			get {
				return m_Path;
			}
			set {
				m_Path = value;
			}
		}
		#endregion Path \ string \ default
		#endregion - Properties -
		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion - INPC -
	}
	#endregion LocalFile

	#region Dvr

	/// <summary>
	/// Connection and display settings for one device: address, port, credentials, group
	/// membership, template, colour index and channel bandwidth.
	/// </summary>
	[System.Serializable]
	public class Dvr : INotifyPropertyChanged {
		
		#region - Public Methods - 

		/// <summary>
		/// Copies all twelve backing fields. Template is written straight to the clone's field
		/// rather than through its property; the setter only stores the value, so the result is the
		/// same. Every field is a string or int, so the clone shares no mutable state with the
		/// original.
		/// </summary>
		public Dvr Clone() {
			Dvr newDvr = new Dvr();
			newDvr.UniqueID = this.m_UniqueID;
			newDvr.CompanyName = this.m_CompanyName;
			newDvr.VehicleID = this.m_VehicleID;
			newDvr.IP = this.m_IP;
			newDvr.Port = this.m_Port;
			newDvr.Username = this.m_Username;
			newDvr.Password = this.m_Password;
			newDvr.GroupID = this.m_GroupID;
			newDvr.GroupName = this.m_GroupName;
			newDvr.m_Template = this.m_Template;
			newDvr.ColorIndex = this.m_ColorIndex;
			newDvr.ChannelBandwidth = this.m_ChannelBandwidth;
			return newDvr;
		}
		#endregion



		#region - Properties -

		#region UniqueID \ string \ default

		private string m_UniqueID;
		public string UniqueID {
			get {
				return m_UniqueID;
			}
			set {
				m_UniqueID = value;
			}
		}
		#endregion UniqueID \ string \ default

		#region CompanyName \ string \ default

		private string m_CompanyName;
		public string CompanyName {
			get {
				return m_CompanyName;
			}
			set {
				m_CompanyName = value;
			}
		}
		#endregion CompanyName \ string \ default

		#region VehicleID \ string \ default

		private string m_VehicleID;
		public string VehicleID {
			get {
				return m_VehicleID;
			}
			set {
				m_VehicleID = value;
			}
		}
		#endregion VehicleID \ string \ default

		#region IP \ string \ default

		private string m_IP;
		public string IP {
			get {
				return m_IP;
			}
			set {
				m_IP = value;
			}
		}
		#endregion IP \ string \ default

		#region Port \ int \ default

		/// <summary>
		/// Any int is accepted, including zero or negative values; no range check happens here.
		/// </summary>
		private int m_Port;
		public int Port {
			get {
				return m_Port;
			}
			set {
				m_Port = value;
			}
		}
		#endregion Port \ int \ default

		#region Username \ string \ default

		private string m_Username;
		public string Username {
			get {
				return m_Username;
			}
			set {
				m_Username = value;
			}
		}
		#endregion Username \ string \ default

		#region Password \ string \ default

		private string m_Password;
		public string Password {
			get {
				return m_Password;
			}
			set {
				m_Password = value;
			}
		}
		#endregion Password \ string \ default

		#region ColorIndex \ int \ default

		/// <summary>
		/// A plain int, stored with no bounds check against any palette size.
		/// </summary>
		private int m_ColorIndex;
		public int ColorIndex {
			get {
				return m_ColorIndex;
			}
			set {
				m_ColorIndex = value;
			}
		}
		#endregion ColorIndex \ int \ default

		#region GroupID \ int \ default

		/// <summary>
		/// Kept alongside GroupName with nothing here tying the two to each other or to a Group
		/// object. Updating one leaves the other unchanged.
		/// </summary>
		private int m_GroupID;
		public int GroupID {
			get {
				return m_GroupID;
			}
			set {
				m_GroupID = value;
			}
		}
		#endregion GroupID \ int \ default

		#region GroupName \ string \ default

		private string m_GroupName;
		public string GroupName {
			get {
				return m_GroupName;
			}
			set {
				m_GroupName = value;
			}
		}
		#endregion GroupName \ string \ default


		#region Template \ int \ default

		/// <summary>
		/// Read and written by Clone through the field directly; any logic later added to this
		/// setter would be bypassed there.
		/// </summary>
		private int m_Template;
		public int Template {
			get {
				return m_Template;
			}
			set {
				m_Template = value;
			}
		}
		#endregion Template \ int \ default

		#region ChannelBandwidth \ int \ default

		/// <summary>
		/// An int stored as given, with no unit conversion or limit applied here.
		/// </summary>
		private int m_ChannelBandwidth;
		public int ChannelBandwidth {
			get {
				return m_ChannelBandwidth;
			}
			set {
				m_ChannelBandwidth = value;
			}
		}
		#endregion ChannelBandwidth \ int \ default
		#endregion - Properties -
		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion - INPC -
	}
	#endregion Dvr

	#region Group

	/// <summary>
	/// Identifier, name and description of a group; GroupID here is independent of Dvr.GroupID
	/// unless callers keep them matched.
	/// </summary>
	[System.Serializable]
	public class Group : INotifyPropertyChanged {
		#region - Properties -

		#region GroupID \ int \ default

		private int m_GroupID;
		public int GroupID {
			get {
				return m_GroupID;
			}
			set {
				m_GroupID = value;
			}
		}
		#endregion GroupID \ int \ default

		#region Name \ string \ default

		private string m_Name;
		public string Name {
			get {
				return m_Name;
			}
			set {
				m_Name = value;
			}
		}
		#endregion Name \ string \ default

		#region Description \ string \ default

		private string m_Description;
		public string Description {
			get {
				return m_Description;
			}
			set {
				m_Description = value;
			}
		}
		#endregion Description \ string \ default
		#endregion - Properties -
		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion - INPC -
	}
	#endregion Group

	#region GpsRect

	/// <summary>
	/// Two corners, each given as a latitude and a longitude double plus an int stored beside each
	/// coordinate. Nothing here checks coordinate ranges or the relative order of the corners.
	/// </summary>
	[System.Serializable]
	public class GpsRect : INotifyPropertyChanged {
		#region - Properties -

		#region RectID \ int \ default

		private int m_RectID;
		public int RectID {
			get {
				return m_RectID;
			}
			set {
				m_RectID = value;
			}
		}
		#endregion RectID \ int \ default

		#region LT_Lat \ double \ default

		/// <summary>
		/// Stored unchanged; any meaning given to sign or to the paired int is left to the code
		/// that reads it.
		/// </summary>
		private double m_LT_Lat;
		public double LT_Lat {
			get {
				return m_LT_Lat;
			}
			set {
				m_LT_Lat = value;
			}
		}
		#endregion LT_Lat \ double \ default

		#region LT_Lat_SN \ int \ default

		/// <summary>
		/// An int kept next to LT_Lat and accepted without restriction.
		/// </summary>
		private int m_LT_Lat_SN;
		public int LT_Lat_SN {
			get {
				return m_LT_Lat_SN;
			}
			set {
				m_LT_Lat_SN = value;
			}
		}
		#endregion LT_Lat_SN \ int \ default

		#region LT_Lon \ double \ default

		private double m_LT_Lon;
		public double LT_Lon {
			get {
				return m_LT_Lon;
			}
			set {
				m_LT_Lon = value;
			}
		}
		#endregion LT_Lon \ double \ default

		#region LT_Lon_EW \ int \ default

		private int m_LT_Lon_EW;
		public int LT_Lon_EW {
			get {
				return m_LT_Lon_EW;
			}
			set {
				m_LT_Lon_EW = value;
			}
		}
		#endregion LT_Lon_EW \ int \ default

		#region RB_Lat \ double \ default

		private double m_RB_Lat;
		public double RB_Lat {
			get {
				return m_RB_Lat;
			}
			set {
				m_RB_Lat = value;
			}
		}
		#endregion RB_Lat \ double \ default

		#region RB_Lat_SN \ int \ default

		private int m_RB_Lat_SN;
		public int RB_Lat_SN {
			get {
				return m_RB_Lat_SN;
			}
			set {
				m_RB_Lat_SN = value;
			}
		}
		#endregion RB_Lat_SN \ int \ default

		#region RB_Lon \ double \ default

		private double m_RB_Lon;
		public double RB_Lon {
			get {
				return m_RB_Lon;
			}
			set {
				m_RB_Lon = value;
			}
		}
		#endregion RB_Lon \ double \ default

		#region RB_Lon_EW \ int \ default

		private int m_RB_Lon_EW;
		public int RB_Lon_EW {
			get {
				return m_RB_Lon_EW;
			}
			set {
				m_RB_Lon_EW = value;
			}
		}
		#endregion RB_Lon_EW \ int \ default

		#region RectDescription \ string \ default

		/// <summary>
		/// Free text with no length limit; null is allowed.
		/// </summary>
		private string m_RectDescription;
		public string RectDescription {
			get {
				return m_RectDescription;
			}
			set {
				m_RectDescription = value;
			}
		}
		#endregion RectDescription \ string \ default
		#endregion - Properties -
		#region - INPC -

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Same pattern as in the other classes: the local copy keeps the null check and the
		/// invocation consistent if the last subscriber detaches concurrently.
		/// </summary>
		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion - INPC -
	}
	#endregion GpsRect
}
