/*
 * Edits how one device channel computes its differential value. The value is taken either against
 * another of six channels, or between successive samples of the channel itself with a sample
 * period. ShowDialog reads the display interval and the channel-maths source from the device
 * through Command, turns them into the tab, radio-button and enabled state the XAML binds to, and
 * blocks until the window closes. Apply validates the input and sends SetDisplayInterval
 * (between-samples mode only) and SetChannelMaths. It then polls WriteError and WritePending on a
 * 100 ms DispatcherTimer and closes with DialogResult true once the device reports a completed
 * write.
 */
using Microsoft.Win32;
using RalsaRo;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace Lormemex.Windows
{
    /// <summary>
    /// Interaction logic for DifferentialDialog.xaml
    /// </summary>
    public partial class DifferentialDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first valid Apply and reused afterwards; the Tick handler is attached
        /// only at creation, so repeated Apply clicks never stack handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Set by ShowDialog; every read and write goes through its string-keyed Command calls.
        /// </summary>
        protected GenericModbusDevice _device;
        /// <summary>
        /// Zero-based index of the channel being edited, set by ShowDialog; the labels and the
        /// default radio choice depend on it.
        /// </summary>
        private int _channel;

        public DifferentialDialog()
        {
            // The window is its own binding source; the labels that depend on _channel are raised
            // again at the end of ShowDialog.
            DataContext = this;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Holds the name of the tab to show, either "BetweenChannelsTab" or "BetweenSamplesTab".
        /// </summary>
        string tabValue;
        public string TabValue
        {
            get { return tabValue; }
            set { tabValue = value; RaisePropertyChanged("TabValue"); }
        }
        public string ChannelLabel
        {
            // Indexes the translated channel names by the zero-based _channel.
            get { return Lormemex.Models.Translation.Instance.L_Channels[_channel]; }
        }
        public string L_Differential
        {
            get { return Lormemex.Models.Translation.Instance.L_Differential; }
        }
        public string L_BetweenChannels
        {
            get { return Lormemex.Models.Translation.Instance.L_BetweenChannels; }
        }
        public string L_BetweenSamples
        {
            get { return Lormemex.Models.Translation.Instance.L_BetweenSamples; }
        }
        public string L_SamplePeriod
        {
            get { return Lormemex.Models.Translation.Instance.L_SamplePeriod; }
        }
        public string CH_CH1Label
        {
            // _channel + 1 gives the one-based channel name, so for _channel 2 this yields
            // "CH3-CH1"; each of the six labels names one pair the channel can be differenced
            // against.
            get { return String.Format("CH{0:D}-CH1", _channel + 1); }
        }
        public string CH_CH2Label
        {
            get { return String.Format("CH{0:D}-CH2", _channel + 1); }
        }
        public string CH_CH3Label
        {
            get { return String.Format("CH{0:D}-CH3", _channel + 1); }
        }
        public string CH_CH4Label
        {
            get { return String.Format("CH{0:D}-CH4", _channel + 1); }
        }
        public string CH_CH5Label
        {
            get { return String.Format("CH{0:D}-CH5", _channel + 1); }
        }
        public string CH_CH6Label
        {
            get { return String.Format("CH{0:D}-CH6", _channel + 1); }
        }

        /// <summary>
        /// One field backs both radio buttons; BetweenSamplesChecked is its negation, so the two
        /// can never both be true.
        /// </summary>
        bool betweenChannelsChecked;
        public bool BetweenChannelsChecked
        {
            get { return betweenChannelsChecked; }
            set
            {
                betweenChannelsChecked = value;
                // The visible tab follows the radio choice because the setter also updates
                // TabValue.
                if (betweenChannelsChecked)
                    TabValue = "BetweenChannelsTab";
                else
                    TabValue = "BetweenSamplesTab";
                RaisePropertyChanged("BetweenChannelsChecked");
            }
        }
        public bool BetweenSamplesChecked
        {
            get { return !betweenChannelsChecked; }
            // Goes through the BetweenChannelsChecked setter so TabValue and its notification
            // update as well.
            set { BetweenChannelsChecked = !value; }
        }
        /// <summary>
        /// Kept as text for the text box; it is parsed and range-checked only in Apply.
        /// </summary>
        string samplePeriodValue;
        public string SamplePeriodValue
        {
            get { return samplePeriodValue; }
            set { samplePeriodValue = value; RaisePropertyChanged("SamplePeriodValue"); }
        }

        /// <summary>
        /// False while a write is being polled, so Apply cannot start a second write.
        /// </summary>
        bool applyEnabled;
        public bool ApplyEnabled
        {
            get { return applyEnabled; }
            set { applyEnabled = value; RaisePropertyChanged("ApplyEnabled"); }
        }
        /// <summary>
        /// Six flags mark which other channel is the differential source; for a maths value of 0 to
        /// 5 ShowDialog sets exactly one of them true, and Apply takes the first true one.
        /// </summary>
        bool cH_CH1Checked;
        public bool CH_CH1Checked
        {
            get { return cH_CH1Checked; }
            set { cH_CH1Checked = value; RaisePropertyChanged("CH_CH1Checked"); }
        }
        bool cH_CH2Checked;
        public bool CH_CH2Checked
        {
            get { return cH_CH2Checked; }
            set { cH_CH2Checked = value; RaisePropertyChanged("CH_CH2Checked"); }
        }
        bool cH_CH3Checked;
        public bool CH_CH3Checked
        {
            get { return cH_CH3Checked; }
            set { cH_CH3Checked = value; RaisePropertyChanged("CH_CH3Checked"); }
        }
        bool cH_CH4Checked;
        public bool CH_CH4Checked
        {
            get { return cH_CH4Checked; }
            set { cH_CH4Checked = value; RaisePropertyChanged("CH_CH4Checked"); }
        }
        bool cH_CH5Checked;
        public bool CH_CH5Checked
        {
            get { return cH_CH5Checked; }
            set { cH_CH5Checked = value; RaisePropertyChanged("CH_CH5Checked"); }
        }
        bool cH_CH6Checked;
        public bool CH_CH6Checked
        {
            get { return cH_CH6Checked; }
            set { cH_CH6Checked = value; RaisePropertyChanged("CH_CH6Checked"); }
        }

        /// <summary>
        /// Six flags enable the source radio buttons; ShowDialog disables only the one for the
        /// edited channel, so a channel cannot pick itself as source.
        /// </summary>
        bool cH_CH1Enabled;
        public bool CH_CH1Enabled
        {
            get { return cH_CH1Enabled; }
            set { cH_CH1Enabled = value; RaisePropertyChanged("CH_CH1Enabled"); }
        }
        bool cH_CH2Enabled;
        public bool CH_CH2Enabled
        {
            get { return cH_CH2Enabled; }
            set { cH_CH2Enabled = value; RaisePropertyChanged("CH_CH2Enabled"); }
        }
        bool cH_CH3Enabled;
        public bool CH_CH3Enabled
        {
            get { return cH_CH3Enabled; }
            set { cH_CH3Enabled = value; RaisePropertyChanged("CH_CH3Enabled"); }
        }
        bool cH_CH4Enabled;
        public bool CH_CH4Enabled
        {
            get { return cH_CH4Enabled; }
            set { cH_CH4Enabled = value; RaisePropertyChanged("CH_CH4Enabled"); }
        }
        bool cH_CH5Enabled;
        public bool CH_CH5Enabled
        {
            get { return cH_CH5Enabled; }
            set { cH_CH5Enabled= value; RaisePropertyChanged("CH_CH5Enabled"); }
        }
        bool cH_CH6Enabled;
        public bool CH_CH6Enabled
        {
            get { return cH_CH6Enabled; }
            set { cH_CH6Enabled = value; RaisePropertyChanged("CH_CH6Enabled"); }
        }

        public bool? ShowDialog(GenericModbusDevice device, int channel)
        {
            _device = device;
            _channel = channel;
            ApplyEnabled = true;
            // The interval is cast to ushort and shown as plain text, for example 5 becomes "5".
            SamplePeriodValue = ((ushort)device.Command("GetDisplayInterval", channel)).ToString();

            // Any value other than the channel's own index selects between-channels mode,
            // including values outside 0 to 5.
            ushort channelMaths = (ushort)device.Command("GetChannelMaths", channel);

            /* If source input for differential math is same channel, then only method of calculation is between samples */
            if (channelMaths == channel)
            {
                TabValue = "BetweenSamplesTab";
                BetweenSamplesChecked = true;
            }
            else
            {
                TabValue = "BetweenChannelsTab";
                BetweenChannelsChecked = true;
            }
            /* Enable/disable radio buttons from header fields, channelN => N */
            if (channel == 0)
            {
                CH_CH1Enabled = false;
                CH_CH2Enabled = true;
                CH_CH3Enabled = true;
                CH_CH4Enabled = true;
                CH_CH5Enabled = true;
                CH_CH6Enabled = true;
            }
            else if (channel == 1)
            {
                CH_CH1Enabled = true;
                CH_CH2Enabled = false;
                CH_CH3Enabled = true;
                CH_CH4Enabled = true;
                CH_CH5Enabled = true;
                CH_CH6Enabled = true;
            }
            else if (channel == 2)
            {
                CH_CH1Enabled = true;
                CH_CH2Enabled = true;
                CH_CH3Enabled = false;
                CH_CH4Enabled = true;
                CH_CH5Enabled = true;
                CH_CH6Enabled = true;
            }
            else if (channel == 3)
            {
                CH_CH1Enabled = true;
                CH_CH2Enabled = true;
                CH_CH3Enabled = true;
                CH_CH4Enabled = false;
                CH_CH5Enabled = true;
                CH_CH6Enabled = true;
            }
            else if (channel == 4)
            {
                CH_CH1Enabled = true;
                CH_CH2Enabled = true;
                CH_CH3Enabled = true;
                CH_CH4Enabled = true;
                CH_CH5Enabled = false;
                CH_CH6Enabled = true;
            }
            else if (channel == 5)
            {
                CH_CH1Enabled = true;
                CH_CH2Enabled = true;
                CH_CH3Enabled = true;
                CH_CH4Enabled = true;
                CH_CH5Enabled = true;
                CH_CH6Enabled = false;
            }

            // In between-samples mode the source equals the edited channel, whose radio is
            // disabled, so a default is checked instead: CH2 for channel 0, CH1 for any other
            // channel. For example, channel 3 with maths 3 checks CH1, while channel 3 with maths
            // 2 checks CH3. A maths value above 5 leaves all six flags unchanged.
            if (channelMaths == 0)
            {
                if (channel == 0)
                {
                    CH_CH1Checked = false;
                    CH_CH2Checked = true;
                }
                else
                {
                    CH_CH1Checked = true;
                    CH_CH2Checked = false;
                }
                CH_CH3Checked = false;
                CH_CH4Checked = false;
                CH_CH5Checked = false;
                CH_CH6Checked = false;
            }
            else if (channelMaths == 1)
            {
                if (channel == 1)
                {
                    CH_CH1Checked = true;
                    CH_CH2Checked = false;
                }
                else
                {
                    CH_CH1Checked = false;
                    CH_CH2Checked = true;
                }
                CH_CH3Checked = false;
                CH_CH4Checked = false;
                CH_CH5Checked = false;
                CH_CH6Checked = false;
            }
            else if (channelMaths == 2)
            {
                if (channel == 2)
                {
                    CH_CH1Checked = true;
                    CH_CH3Checked = false;
                }
                else
                {
                    CH_CH1Checked = false;
                    CH_CH3Checked = true;
                }
                CH_CH2Checked = false;
                CH_CH4Checked = false;
                CH_CH5Checked = false;
                CH_CH6Checked = false;
            }
            else if (channelMaths == 3)
            {
                if (channel == 3)
                {
                    CH_CH1Checked = true;
                    CH_CH4Checked = false;
                }
                else
                {
                    CH_CH1Checked = false;
                    CH_CH4Checked = true;
                }
                CH_CH2Checked = false;
                CH_CH3Checked = false;
                CH_CH5Checked = false;
                CH_CH6Checked = false;
            }
            else if (channelMaths == 4)
            {
                if (channel == 4)
                {
                    CH_CH1Checked = true;
                    CH_CH5Checked = false;
                }
                else
                {
                    CH_CH1Checked = false;
                    CH_CH5Checked = true;
                }
                CH_CH2Checked = false;
                CH_CH3Checked = false;
                CH_CH4Checked = false;
                CH_CH6Checked = false;
            }
            else if (channelMaths == 5)
            {
                if (channel == 5)
                {
                    CH_CH1Checked = true;
                    CH_CH6Checked = false;
                }
                else
                {
                    CH_CH1Checked = false;
                    CH_CH6Checked = true;
                }
                CH_CH2Checked = false;
                CH_CH3Checked = false;
                CH_CH4Checked = false;
                CH_CH5Checked = false;
            }

            // These getters derive from _channel, which raises no notification of its own, so
            // bindings refresh only through these explicit raises once _channel is set.
            RaisePropertyChanged("ChannelLabel");
            RaisePropertyChanged("CH_CH1Label");
            RaisePropertyChanged("CH_CH2Label");
            RaisePropertyChanged("CH_CH3Label");
            RaisePropertyChanged("CH_CH4Label");
            RaisePropertyChanged("CH_CH5Label");
            RaisePropertyChanged("CH_CH6Label");

            // Blocks until the window closes; the result is true only when the tick handler has
            // confirmed the write.
            return base.ShowDialog();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // channelMaths starting at _channel encodes between-samples mode; samplePeriod is sent
            // only in that mode.
            bool betweenSamples = false;
            int channelMaths = _channel;
            int samplePeriod = 1;
            if (BetweenSamplesChecked)
            {
                try
                {
                    // Convert.ToUInt16 throws FormatException for "abc" and OverflowException for
                    // "-1" or "70000"; null yields 0, which the range check then rejects. Each
                    // error path shows the 1 to 60 message and leaves the dialog open.
                    samplePeriod = Convert.ToUInt16(SamplePeriodValue);
                }
                catch (FormatException)
                {
                    MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(1, 60, "{0:F0}"), L_SamplePeriod, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (OverflowException)
                {
                    MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(1, 60, "{0:F0}"), L_SamplePeriod, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Accepts 1 through 60, so 0 and 61 are both rejected.
                if (samplePeriod < 1 || samplePeriod > 60)
                {
                    MessageBox.Show(Lormemex.Models.Translation.Instance.L_EnterRange(1, 60, "{0:F0}"), L_SamplePeriod, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                betweenSamples = true;
            }
            else if (CH_CH1Checked)
                channelMaths = 0;
            else if (CH_CH2Checked)
                channelMaths = 1;
            else if (CH_CH3Checked)
                channelMaths = 2;
            else if (CH_CH4Checked)
                channelMaths = 3;
            else if (CH_CH5Checked)
                channelMaths = 4;
            else if (CH_CH6Checked)
                channelMaths = 5;

            // In between-channels mode the first checked radio from CH1 to CH6 gives the
            // zero-based source index, for example CH4 gives 3; if none is checked, channelMaths
            // stays _channel. The interval is written only in between-samples mode.
            if (betweenSamples)
                _device.Command("SetDisplayInterval", _channel, samplePeriod);

            // The source is written in both modes; in between-samples mode it is the channel's own
            // index.
            _device.Command("SetChannelMaths", _channel, channelMaths);

            // Apply stays disabled until the tick handler either reports an error or closes the
            // window.
            ApplyEnabled = false;

            /* Wait until settings are written before closing dialog */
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
        /// The error check comes first, so a failed write stops polling and reports the error while
        /// the dialog stays open, with OK enabled again for a retry. While a write is still pending,
        /// the timer keeps running. Only a completed write with no error sets DialogResult and
        /// closes.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if ((bool)_device.Command("WriteError"))
            {
                dispatcherTimer.Stop();
                ApplyEnabled = true;
                MessageBox.Show(Lormemex.Models.Translation.Instance.L_SaveError, L_Differential, MessageBoxButton.OK, MessageBoxImage.Error);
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
