using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Measures the processor usage of the whole machine once a second while it is loaded, shows
    /// it, and raises CpuOverloadEvent when the usage reaches OverloadValue.
    /// </summary>
    public class CpuUsageIndicator : Control
    {
        /// <summary>
        /// Raised once each time the usage climbs from below OverloadValue to OverloadValue or
        /// above; it is raised again only after the usage has fallen below it.
        /// </summary>
        public event EventHandler CpuOverloadEvent;

        #region Fields
        private const int _MeasureSecs = 1;
        private PerformanceCounter _Counter;
        private readonly DispatcherTimer _Timer;
        private bool _IsOverload;
        #endregion

        static CpuUsageIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CpuUsageIndicator), new FrameworkPropertyMetadata(typeof(CpuUsageIndicator)));
        }

        public CpuUsageIndicator()
        {
            _Timer = new DispatcherTimer();
            _Timer.Interval = TimeSpan.FromSeconds(_MeasureSecs);
            _Timer.Tick += Timer_Tick;
            Loaded += CpuUsageIndicator_Loaded;
            Unloaded += CpuUsageIndicator_Unloaded;
        }

        #region Dependency Properties
        /// <summary>
        /// Processor usage of the machine in percent (0-100), as last measured.
        /// </summary>
        public int CpuUsage
        {
            get { return (int)GetValue(CpuUsageProperty); }
            private set { SetValue(CpuUsagePropertyKey, value); }
        }
        private static readonly DependencyPropertyKey CpuUsagePropertyKey =
            DependencyProperty.RegisterReadOnly("CpuUsage", typeof(int), typeof(CpuUsageIndicator), new PropertyMetadata(0));
        public static readonly DependencyProperty CpuUsageProperty = CpuUsagePropertyKey.DependencyProperty;

        /// <summary>
        /// Usage in percent from which the processor counts as overloaded.
        /// </summary>
        public int OverloadValue
        {
            get { return (int)GetValue(OverloadValueProperty); }
            set { SetValue(OverloadValueProperty, value); }
        }
        public static readonly DependencyProperty OverloadValueProperty =
            DependencyProperty.Register("OverloadValue", typeof(int), typeof(CpuUsageIndicator), new PropertyMetadata(90));
        #endregion Dependency Properties

        #region Handlers
        private void CpuUsageIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            if (_Counter == null)
            {
                try
                {
                    _Counter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                    // The first reading of a rate counter is always 0; it starts the measurement.
                    _Counter.NextValue();
                }
                catch (Exception)
                {
                    // Without the performance counters (disabled or not readable) nothing is
                    // measured and the usage stays 0.
                    _Counter = null;
                    return;
                }
            }
            _Timer.Start();
        }

        private void CpuUsageIndicator_Unloaded(object sender, RoutedEventArgs e)
        {
            _Timer.Stop();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            CpuUsage = (int)Math.Round(_Counter.NextValue());

            bool isOverload = CpuUsage >= OverloadValue;
            if (isOverload && !_IsOverload)
            {
                _IsOverload = true;
                EventHandler handler = CpuOverloadEvent;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            else if (!isOverload)
            {
                _IsOverload = false;
            }
        }
        #endregion
    }
}
