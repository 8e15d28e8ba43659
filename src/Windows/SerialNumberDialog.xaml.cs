/*
 * Edits a device's serial number. ShowDialog reads SerialNo from the device and shows it
 * zero-padded. Apply parses and range-checks the text, sends WriteSerialNo, disables itself and
 * polls WriteError and WritePending every 100 ms, closing with DialogResult true once the write
 * completes.
 */
using RalsaRo;
using System;
using System.ComponentModel;
using System.Windows;

namespace Lormemex.Windows
{
    public partial class SerialNumberDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first valid Apply and reused afterwards; the Tick handler is attached
        /// only at creation.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        protected GenericModbusDevice _device;

        public SerialNumberDialog()
        {
            DataContext = this;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propName)
        {          
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        string serialNumberValue;
        public string SerialNumberValue
        {
            get { return serialNumberValue; }
            set { serialNumberValue = value; RaisePropertyChanged("SerialNumberValue"); }
        }

        public string L_SerialNo
        {
            get { return Lormemex.Models.Translation.Instance.L_SerialNo; }
        }

        bool applyEnabled;
        public bool ApplyEnabled
        {
            get { return applyEnabled; }
            set { applyEnabled = value; RaisePropertyChanged("ApplyEnabled"); }
        }
        public bool? ShowDialog(GenericModbusDevice device)
        {
            _device = device;
            ApplyEnabled = true;
            // "{0:D5}" pads to five digits, so 42 shows as "00042". The value must be a boxed
            // UInt32, because unboxing to another type throws InvalidCastException.
            SerialNumberValue = String.Format("{0:D5}", (UInt32)device.Get("SerialNo"));
            return base.ShowDialog();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            UInt32 serial_no;
           
            try
            {
                // "12a" throws FormatException, and "-5" or anything above 4294967295 throws
                // OverflowException; null yields 0, which is within range.
                serial_no = Convert.ToUInt32(SerialNumberValue);
            }
            catch (FormatException)
            {
                MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(0, 99999, "{0:F0}"), L_SerialNo, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            catch (OverflowException)
            {
                MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(0, 99999, "{0:F0}"), L_SerialNo, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The upper bound keeps the number to five digits, matching the D5 display: 99999 is
            // accepted and 100000 is rejected.
            if (serial_no < 0 || serial_no > 99999)
            {
                MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(0, 99999, "{0:F0}"), L_SerialNo, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The write is not confirmed here; the tick handler checks its outcome.
            _device.Command("WriteSerialNo", serial_no);
            // Disabled so a second write cannot start while the first is being polled.
            ApplyEnabled = false;

            /* Wait until serial no is written before closing dialog */
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            }
            // The 100 ms interval is set again before each Start.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// A write error stops polling and keeps the dialog open, with Apply enabled again for a
        /// retry. A pending write waits for the next 100 ms tick. Otherwise the write is confirmed
        /// and the dialog closes with DialogResult true.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if ((bool)_device.Command("WriteError"))
            {
                dispatcherTimer.Stop();
                ApplyEnabled = true;
                MessageBox.Show(Lormemex.Models.Translation.Instance.L_SaveError, L_SerialNo, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if ((bool)_device.Command("WritePending"))
                return;

            dispatcherTimer.Stop();
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// A dialog closed while the write is pending stops polling, so no tick reaches the closed
        /// window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }
            base.OnClosed(e);
        }
    }
}
