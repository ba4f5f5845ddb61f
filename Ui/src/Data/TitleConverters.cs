using System;
using System.Globalization;
using System.Windows.Data;
using Ui.SDK;

namespace Ui.Data
{
	#region SecondTitleConverter

	/// <summary>
	/// Company and vehicle of a window's source, as "ACME_BUS12". values are the metadata's
	/// company and vehicle ID; while the stream has sent neither, the device's own are used, and
	/// without those the device's name.
	/// </summary>
	[ValueConversion( typeof( object ), typeof( string ) )]
	public class SecondTitleConverter : IMultiValueConverter
	{
		public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		{
			return GetVehicleTitle( values, parameter as Device );
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}

		internal static string GetVehicleTitle( object[] values, Device device )
		{
			string company = values != null && values.Length > 0 ? values[0] as string : null;
			string vehicle = values != null && values.Length > 1 ? values[1] as string : null;

			if( string.IsNullOrEmpty( company ) && string.IsNullOrEmpty( vehicle ) && device != null ) {
				company = device.CompanyName;
				vehicle = device.VehicleID;
				if( string.IsNullOrEmpty( company ) && string.IsNullOrEmpty( vehicle ) ) {
					return device.Name ?? string.Empty;
				}
			}

			if( string.IsNullOrEmpty( company ) && string.IsNullOrEmpty( vehicle ) ) {
				return string.Empty;
			}

			return string.Format( "{0}_{1}", company, vehicle );
		}
	}

	#endregion

	#region MainTitleConverter

	/// <summary>
	/// A panel's title, e.g. "INFO - ACME_BUS12": PrefixText followed by the vehicle title of
	/// SecondTitleConverter, or PrefixText alone while there is none.
	/// </summary>
	[ValueConversion( typeof( object ), typeof( string ) )]
	public class MainTitleConverter : IMultiValueConverter
	{
		public string PrefixText { get; set; }

		public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		{
			string vehicleTitle = SecondTitleConverter.GetVehicleTitle( values, parameter as Device );
			if( string.IsNullOrEmpty( vehicleTitle ) ) {
				return PrefixText ?? string.Empty;
			}

			return string.Format( "{0} - {1}", PrefixText, vehicleTitle );
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}

	#endregion
}
