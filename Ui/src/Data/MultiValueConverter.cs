/*
 * Two WPF converters work from bound data. The first builds a channel title line from a
 * per-channel byte array, a channel-name dictionary and the Device passed as the converter
 * parameter. The second discards its text result and instead writes the bound value into a
 * dependency property on an element named in its parameter array. Both return an empty string when
 * their inputs are missing or of the wrong type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Ui.SDK;

namespace Ui.Data
{
	#region ThirdTitleConverter

	[ValueConversion( typeof( object ), typeof( string ) )]
	public class ThirdTitleConverter : IMultiValueConverter
	{
		/// <summary>
		/// The channel number comes from the Device parameter, not from the bound values; values[0]
		/// is read as one byte per channel and values[1] as names keyed by channel.
		/// </summary>
		public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		{
			if( values == null || values.Length < 1 ) {
				return string.Empty;
			}

			var device = parameter as Device;
			if( device == null ) {
				return string.Empty;
			}

			var valueFps = string.Empty;
			var valueName = string.Empty;

			var bandwidth = values[0] as byte[];
			var channel = device.CurrentChannel;
			var dictionaryChannelName = values[1] as Dictionary<uint, string>;

			if( bandwidth != null && device.CurrentChannel < bandwidth.Length ) {
				// The byte stored for the channel is an index that SDKShell.GetFpsByIndex maps to
				// a frame rate; a channel past the array end leaves the rate blank.
				var fps = SDKShell.GetFpsByIndex( bandwidth[device.CurrentChannel] );
				valueFps = fps.ToString();
			}
			if( dictionaryChannelName != null && dictionaryChannelName.ContainsKey( channel ) ) {
				valueName = dictionaryChannelName[channel];
			}
			// The channel is shown one-based: channel 0 named "Front" at 25 gives "CHANNEL 1 -
			// Front - 25 FPS", and missing parts leave empty gaps.
			return string.Format( "{0} {1} - {2} - {3} FPS", "CHANNEL", channel + 1, valueName, valueFps );
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}

	#endregion

	#region DictionaryUpdateConverter

	[ValueConversion( typeof( object ), typeof( string ) )]
	public class DictionaryUpdateConverter : IValueConverter 
	{
		/// <summary>
		/// Works by side effect: the parameter holds the target element and property, the bound
		/// value is written there, and the returned text is always empty.
		/// </summary>
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			var parameter2 = parameter as object[];

			if( parameter2 == null || parameter2.Length < 1 ) {
				return string.Empty;
			}

			var frameworkElement = parameter2[0] as System.Windows.FrameworkElement;
			var dependencyProperty = parameter2[1] as System.Windows.DependencyProperty;
			if( frameworkElement == null || dependencyProperty == null ) {
				return string.Empty;
			}

			// A null value clears the target property rather than leaving it as it was.
			if( value == null ) {
				frameworkElement.SetValue( dependencyProperty, null );
				return string.Empty;
			}

			var sourceType = value.GetType();
			var targetType2 = dependencyProperty.PropertyType;

			// Types are matched by full name, so a value of any other type leaves the property
			// unchanged.
			if( sourceType.FullName != targetType2.FullName ) {
				return string.Empty;
			}

			var newValue = System.Convert.ChangeType( value, targetType2 );
			frameworkElement.SetValue( dependencyProperty, newValue );

			return string.Empty;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// Do nothing
			return null;
		}
	}

	#endregion
}
