/*
 * Connects one MetadataParse source object to WPF targets with data bindings, and removes those
 * bindings again. The targets are text blocks, MDI child window titles, an info panel, a chart and
 * a GPS control. Each Create method builds new Binding or MultiBinding objects whose Path is a
 * name constant from MetadataParse, then attaches them with SetBinding. The matching Clear method
 * detaches the same target properties through BindingOperations.ClearBinding. The class keeps no
 * state, so callers must pair each Create with its Clear; for the chart, the control's GraphType
 * must not change between the two calls, because both branch on it.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Ui.SDK;
using Ui.Data;
using Ui.Systems;
using Ui.Controls;

namespace Ui.Data
{
    /// <summary>
    /// Stateless holder of static helpers. Every binding it creates lives on the target control,
    /// not here, so the target's own binding state is the only record of what was attached.
    /// </summary>
    public class MetadataBinding
    {
        //===== Company Name =====//
        public static void CreateCompanyBinding(System.Windows.Controls.TextBlock textBlock, MetadataParse parse)
        {
            // Only the target is checked; parse is handed to the binding as given, and a null
            // target makes the call do nothing.
            if (textBlock == null) return;

            Binding binding = new Binding();

            // OneWay: changes raised by parse flow into Text, and edits to Text never reach parse.
            binding.Mode = BindingMode.OneWay;
            binding.Source = parse;
            // The path is resolved by name at runtime, so if the constant does not name a property
            // on parse, WPF reports a binding error instead of throwing, and the text stays empty.
            binding.Path = new PropertyPath(MetadataParse.CompanyName);

            // SetBinding replaces any binding already on TextProperty, so calling this twice
            // leaves only the latest binding.
            textBlock.SetBinding(System.Windows.Controls.TextBlock.TextProperty, binding);
        }

        public static void ClearCompanyBinding(System.Windows.Controls.TextBlock textBlock)
        {
            if (textBlock == null) return;

            // Clears whatever binding is on TextProperty, not only the company one, so it does the
            // same as ClearVehicleIDBinding; Text then falls back to its default value.
            BindingOperations.ClearBinding(textBlock, System.Windows.Controls.TextBlock.TextProperty);
        }

        //===== Vehicle ID =====//
        public static void CreateVehicleIDBinding(System.Windows.Controls.TextBlock textBlock, MetadataParse parse)
        {
            if (textBlock == null) return;

            Binding binding = new Binding();

            binding.Mode = BindingMode.OneWay;
            binding.Source = parse;
            binding.Path = new PropertyPath(MetadataParse.VehicleIDName);

            // Attaches to the same TextProperty as the company binding, so one text block can show
            // company or vehicle ID, not both.
            textBlock.SetBinding(System.Windows.Controls.TextBlock.TextProperty, binding);
        }

        public static void ClearVehicleIDBinding(System.Windows.Controls.TextBlock textBlock)
        {
            if (textBlock == null) return;

            // Same effect as ClearCompanyBinding: any binding on Text is removed.
            BindingOperations.ClearBinding(textBlock, System.Windows.Controls.TextBlock.TextProperty);
        }

        //===== MainTitle =====//
        public static void CreateMainTitleBinding(MdiChild mdiChild, MetadataParse parse, string preText)
        {
            // The window's Tag must hold a Device, because it becomes the converter parameter;
            // otherwise nothing is bound and any existing title binding is left in place.
            if ((mdiChild == null) || (mdiChild.Tag is Device == false)) return;

            MultiBinding multiBinding = new MultiBinding();

            multiBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            multiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // A new converter per call keeps PrefixText per window, so two windows can carry
            // different prefixes.
            MainTitleConverter converter = new MainTitleConverter();
            converter.PrefixText = preText;
            multiBinding.Converter = converter;
            // The converter receives the Device through the parameter and the two source values
            // through its values array.
            multiBinding.ConverterParameter = mdiChild.Tag as Device;

            // Order of Bindings.Add sets the order of the converter's values array: index 0 is the
            // company name and index 1 is the vehicle ID. Swapping these two blocks would swap
            // what the converter reads.
            Binding binding1 = new Binding();

            // No Mode is set on the child binding, so it takes the MultiBinding's OneWay mode.
            binding1.Source = parse;
            binding1.Path = new PropertyPath(MetadataParse.CompanyName);
            multiBinding.Bindings.Add(binding1);

            Binding binding2 = new Binding();

            binding2.Source = parse;
            binding2.Path = new PropertyPath(MetadataParse.VehicleIDName);
            multiBinding.Bindings.Add(binding2);

            // Any change on parse to either property re-runs the converter and refreshes
            // MainTitle.
            mdiChild.SetBinding(MdiChild.MainTitleProperty, multiBinding);
        }

        public static void ClearMainTitleBinding(MdiChild mdiChild)
        {
            if (mdiChild == null) return;

            // Only MainTitleProperty is cleared; second and third title bindings stay until their
            // own Clear methods are called.
            BindingOperations.ClearBinding(mdiChild, MdiChild.MainTitleProperty);
        }

        //===== SecondTitle =====//
        public static void CreateSecondTitleBinding(MdiChild mdiChild, MetadataParse parse)
        {
            // Same Device precondition as the main title: without it nothing is attached.
            if ((mdiChild == null) || (mdiChild.Tag is Device == false)) return;

            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Mode = BindingMode.OneWay;
            multiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Fed the same two inputs as the main title, company name then vehicle ID, but with no
            // prefix text.
            multiBinding.Converter = new SecondTitleConverter();
            multiBinding.ConverterParameter = mdiChild.Tag as Device;

            Binding binding1 = new Binding();
            binding1.Source = parse;
            binding1.Path = new PropertyPath(MetadataParse.CompanyName);
            multiBinding.Bindings.Add(binding1);

            Binding binding2 = new Binding();
            binding2.Source = parse;
            binding2.Path = new PropertyPath(MetadataParse.VehicleIDName);
            multiBinding.Bindings.Add(binding2);

            // Replaces any earlier binding on SecondTitle for this window.
            mdiChild.SetBinding(MdiChild.SecondTitleProperty, multiBinding);
        }

        public static void ClearSecondTitleBinding(MdiChild mdiChild)
        {
            if (mdiChild == null) return;

            BindingOperations.ClearBinding(mdiChild, MdiChild.SecondTitleProperty);
        }

        //===== ThirdTitle =====//
        public static void CreateThirdTitleBinding(MdiChild mdiChild, MetadataParse parse)
        {
            if ((mdiChild == null) || (mdiChild.Tag is Device == false)) return;

            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Mode = BindingMode.OneWay;
            multiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Unlike the other titles, this converter is fed frame-rate and resolution data:
            // values[0] comes from FpsName and values[1] from DicResolutionName.
            multiBinding.Converter = new ThirdTitleConverter();
            multiBinding.ConverterParameter = mdiChild.Tag as Device;

            Binding binding1 = new Binding();
            binding1.Source = parse;
            binding1.Path = new PropertyPath(MetadataParse.FpsName);
            multiBinding.Bindings.Add(binding1);

            Binding binding2 = new Binding();
            binding2.Source = parse;
            binding2.Path = new PropertyPath(MetadataParse.DicResolutionName);
            multiBinding.Bindings.Add(binding2);

            // Refreshes ThirdTitle whenever either of those two source properties changes on
            // parse.
            mdiChild.SetBinding(MdiChild.ThirdTitleProperty, multiBinding);
        }

        public static void ClearThirdTitleBinding(MdiChild mdiChild)
        {
            if (mdiChild == null) return;

            BindingOperations.ClearBinding(mdiChild, MdiChild.ThirdTitleProperty);
        }
        
        //===== InfoControl =====//
        public static void CreateInfoControlBinding(InfoControl infoControl, MetadataParse parse)
        {
            // Binds fifteen InfoControl properties, one binding each, all OneWay from the same
            // parse object.
            if (infoControl == null) return;

            // One variable is reused, but each block assigns a fresh Binding, because WPF does not
            // allow a Binding to be changed once it is in use.
            Binding binding;

            //===== McuVersion =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_McuVersionName);
            // Each InfoControl property gets its own path constant, so a wrong constant affects
            // only that one field.
            infoControl.SetBinding(InfoControl.McuVersionProperty, binding);

            //===== FirmwareVersion =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_FirmwareVersionName);
            infoControl.SetBinding(InfoControl.FirmwareVersionProperty, binding);

            //===== ActiveCH =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_ActiveCHName);
            infoControl.SetBinding(InfoControl.ActiveCHProperty, binding);

            //===== Company =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(MetadataParse.CompanyName);
            // This is the only info binding that also sets UpdateSourceTrigger; with OneWay it has
            // no effect on what is shown.
            infoControl.SetBinding(InfoControl.CompanyProperty, binding);

            //===== VehicleID =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.VehicleIDName);
            infoControl.SetBinding(InfoControl.VehicleIDProperty, binding);

            //===== GSensor =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_GSensorName);
            infoControl.SetBinding(InfoControl.G_SensorProperty, binding);

            //===== Gps =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_GpsName);
            infoControl.SetBinding(InfoControl.GpsProperty, binding);

            //===== Speed =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_SpeedName);
            infoControl.SetBinding(InfoControl.SpeedProperty, binding);

            //===== Texts =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_InfoTextName);
            // Texts and the alarm input text below use different source paths, so they can hold
            // different data.
            infoControl.SetBinding(InfoControl.TextsProperty, binding);

            //===== SystemVoltage =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_SystemVoltName);
            infoControl.SetBinding(InfoControl.SystemVoltProperty, binding);

            //===== SystemTemp =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_SystemTempName);
            infoControl.SetBinding(InfoControl.SystemTempProperty, binding);

            //===== HDTemp =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_HDDTempName);
            infoControl.SetBinding(InfoControl.HDDTempProperty, binding);

            //===== Others =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_OthersName);
            infoControl.SetBinding(InfoControl.OthersProperty, binding);
   
            //===== AlarmInputValue =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_AlarmInputValueName);
            // The alarm input value and its text label are bound separately; the chart binds the
            // same text source for its Inputs graph.
            infoControl.SetBinding(InfoControl.AlarmInputValueProperty, binding);

            //===== AlarmInputText =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.Path = new PropertyPath(MetadataParse.FMT_AlarmInputTextName);
            infoControl.SetBinding(InfoControl.AlarmInputTextProperty, binding);
        }

        public static void ClearInfoControlBinding(InfoControl infoControl)
        {
            if (infoControl == null) return;

            // This list must name the same fifteen properties that CreateInfoControlBinding binds.
            // A property added there but not here keeps its binding, and parse stays referenced
            // after clearing.
            BindingOperations.ClearBinding(infoControl, InfoControl.CompanyProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.VehicleIDProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.G_SensorProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.GpsProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.SpeedProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.TextsProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.McuVersionProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.FirmwareVersionProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.ActiveCHProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.SystemVoltProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.SystemTempProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.HDDTempProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.OthersProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.AlarmInputValueProperty);
            BindingOperations.ClearBinding(infoControl, InfoControl.AlarmInputTextProperty);
        }

        //===== ChartControl =====//
        public static void CreateChartControlBinding(ChartControl chartControl, MetadataParse parse)
        {
            if (chartControl == null) return;

            // GraphType is read once and decides which data property receives the data-source
            // binding; only BaseTime is bound for every type.
            GraphType graphType = chartControl.GraphType;
            Binding binding;

            //===== BaseTime =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // BaseTime follows the scroll start time on parse in one direction only.
            binding.Path = new PropertyPath(MetadataParse.ScrollStartTimeName);
            chartControl.SetBinding(ChartControl.BaseTimeProperty, binding);

            //===== DataSource =====//
            binding = new Binding();
            binding.Source = parse;
            // TwoWay lets a change on the chart's data property be pushed back to parse through
            // the converter's back conversion.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            //===== key - datetime, value - data =====//
            DictionaryUpdateConverter converter = new DictionaryUpdateConverter();
            binding.Converter = converter;

            // If GraphType matches none of the five branches, the prepared data binding is never
            // attached and only BaseTime is bound.
            if (graphType == GraphType.Inputs)
            {
                binding.ConverterParameter = new object[] { chartControl, ChartControl.DateTimeAlarmInputDataProperty };
                binding.Path = new PropertyPath(MetadataParse.DicAlarmInputValueName);
                chartControl.SetBinding(ChartControl.DateTimeAlarmInputDataProperty, binding);

                //===== AlarmInput Map =====//
                binding = new Binding();
                binding.Source = parse;
                binding.Mode = BindingMode.OneWay;
                binding.Path = new PropertyPath(MetadataParse.FMT_AlarmInputTextName);
                // Only the Inputs graph also binds the alarm input text, which gives the chart the
                // labels for its channels.
                chartControl.SetBinding(ChartControl.AlarmInputTextProperty, binding);
            }
            else if (graphType == GraphType.Accel)
            {
                binding.ConverterParameter = new object[] { chartControl, ChartControl.DateTimeAccelDataProperty };
                binding.Path = new PropertyPath(MetadataParse.DicGSensorName);
                chartControl.SetBinding(ChartControl.DateTimeAccelDataProperty, binding);
            }
            else if (graphType == GraphType.Speed)
            {
                // Speed and SysVolt share DateTimeSingleMetadataProperty and differ only in source
                // path, which is why the clear method handles them in one branch.
                binding.ConverterParameter = new object[] { chartControl, ChartControl.DateTimeSingleMetadataProperty };
                binding.Path = new PropertyPath(MetadataParse.DicSpeedName);
                chartControl.SetBinding(ChartControl.DateTimeSingleMetadataProperty, binding);
            }
            else if (graphType == GraphType.SysVolt)
            {
                binding.ConverterParameter = new object[] { chartControl, ChartControl.DateTimeSingleMetadataProperty };
                binding.Path = new PropertyPath(MetadataParse.DicSystemVoltName);
                chartControl.SetBinding(ChartControl.DateTimeSingleMetadataProperty, binding);
            }
            else if (graphType == GraphType.Temperature)
            {
                // Temperature binds its own dictionary path to a separate data property.
                binding.ConverterParameter = new object[] { chartControl, ChartControl.DateTimeTemperatureDataProperty };
                binding.Path = new PropertyPath(MetadataParse.DicTemperatureName);
                chartControl.SetBinding(ChartControl.DateTimeTemperatureDataProperty, binding);
            }
        }

        public static void ClearChartControlBinding(ChartControl chartControl)
        {
            if (chartControl == null) return;

            GraphType graphType = chartControl.GraphType;
            // BaseTime is cleared for every graph type, matching the unconditional binding in the
            // create method.
            BindingOperations.ClearBinding(chartControl, ChartControl.BaseTimeProperty);

            //===== Binding =====//
            if (graphType == GraphType.Inputs)
            {
                BindingOperations.ClearBinding(chartControl, ChartControl.DateTimeAlarmInputDataProperty);
                BindingOperations.ClearBinding(chartControl, ChartControl.AlarmInputTextProperty);
            }
            else if (graphType == GraphType.Accel)
            {
                BindingOperations.ClearBinding(chartControl, ChartControl.DateTimeAccelDataProperty);
            }
            else if ((graphType == GraphType.Speed) || (graphType == GraphType.SysVolt))
            {
                // One clear covers both Speed and SysVolt, since both bound the same target
                // property.
                BindingOperations.ClearBinding(chartControl, ChartControl.DateTimeSingleMetadataProperty);
            }
            else if (graphType == GraphType.Temperature)
            {
                // With an unmatched GraphType, only BaseTime is cleared, matching what the create
                // method attached.
                BindingOperations.ClearBinding(chartControl, ChartControl.DateTimeTemperatureDataProperty);
            }
        }

        //===== Gps Control =====//
        public static void CreateGpsControlBinding(GpsControl gpsControl, MetadataParse parse)
        {
            if (gpsControl == null) return;

            Binding binding;

            //===== DataSource =====//
            binding = new Binding();
            binding.Source = parse;
            binding.Mode = BindingMode.OneWay;
            // The GPS control takes only the current GPS data from parse, in one direction.
            binding.Path = new PropertyPath(MetadataParse.DicCurrentGpsName);
            gpsControl.SetBinding(GpsControl.CurrentGpsProperty, binding);
        }

        public static void ClearGpsControlBinding(GpsControl gpsControl)
        {
            if (gpsControl == null) return;

            // Removes the single binding made by CreateGpsControlBinding; CurrentGps then returns
            // to its default value.
            BindingOperations.ClearBinding(gpsControl, GpsControl.CurrentGpsProperty);
        }
    }
}
