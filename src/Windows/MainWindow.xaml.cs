/*
 * Drives the UI. On load it opens the link and, if a logger is found, builds the device object and
 * starts a one-second timer. Each tick pulls the clock, per-channel strings, readings and statuses
 * from the device, appends a GraphPoint to the list the graph shares, and raises the bound
 * properties by name. _device stays null when no logger opens, and the timer runs only once
 * _device is set, so Tick and StatusText depend on that order. Language and channel menu items are
 * built in code and carry their index in Tag.
 */
using Lormemex.Models;
using RalsaRo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Lormemex.Windows
{
    /// <summary>
    /// Opens the link to the logger, shows its clock and readings once a second, feeds the graph
    /// and opens the dialogs from the settings menu.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The UI culture of each Translation.LanguageName, in its order.
        /// </summary>
        private static readonly string[] LanguageCultures = { "en-GB", "fr-FR", "es-ES", "it-IT", "de-DE", "ja-JP", "zh-CN" };

        private System.Windows.Threading.DispatcherTimer dispatcherTimer;
        private InterfaceRequestList _request_list;
        /// <summary>
        /// Null while no logger is open.
        /// </summary>
        private PrinorixTalrebex6 _device;
        private List<GraphPoint> _graph_points = new List<GraphPoint>();

        public MainWindow()
        {
            // CurrentLanguage's number indexes LanguageCultures, so the array must list the
            // cultures in LanguageName order.
            LanguageSetter.SetLanguage(LanguageCultures[(int)Translation.Instance.CurrentLanguage]);
            // Bindings in the XAML resolve against this window's own properties, such as
            // L_Settings and StatusText.
            DataContext = this;
            InitializeComponent();

            // The graph holds the same list object, so points that Tick adds reach it without
            // copying. Readings stay in °C, and the graph converts them through UnitsFormat.
            Graph.GraphPoints = _graph_points;
            Graph.GetUnitString = () => Units.Instance.UnitString;
            Graph.UnitsFormat = Units.Instance.Format;

            for (int ch = 0; ch < Translation.Instance.L_Channels.Length; ch++)
            {
                MenuItem item = new MenuItem();
                // Tag carries the channel index that DifferentialItem_Click reads back; the
                // headers are set later by UpdateTexts.
                item.Tag = ch;
                item.Click += DifferentialItem_Click;
                DifferentialMenu.Items.Add(item);
            }
            for (int language = 0; language <= (int)Translation.LanguageName.LastLanguageIndex; language++)
            {
                MenuItem item = new MenuItem();
                // The header is the enum name, left untranslated. Tag is the language's number,
                // used both as the LanguageCultures index and as the value written to the logger.
                item.Header = ((Translation.LanguageName)language).ToString();
                item.Tag = language;
                item.Click += LanguageItem_Click;
                LanguageMenu.Items.Add(item);
            }
            UpdateTexts();

            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Created stopped; Window_Loaded starts it only after a device exists.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public string L_Settings
        {
            get { return Translation.Instance.L_Settings; }
        }
        public string L_Differential
        {
            get { return Translation.Instance.L_Differential; }
        }
        public string L_SerialNo
        {
            get { return Translation.Instance.L_SerialNo; }
        }
        public string L_DateAndTime
        {
            get { return Translation.Instance.L_DateAndTime; }
        }
        public string L_Language
        {
            get { return Translation.Instance.L_Language; }
        }
        public string L_ResetGraph
        {
            get { return Translation.Instance.L_ResetGraph; }
        }

        public bool LoggerOpen
        {
            get { return _device != null; }
        }

        public string StatusText
        {
            get
            {
                if (_device == null)
                    return Translation.Instance.L_NoDataLoggerFound;
                else if (_device.data_valid == false)
                    return Translation.Instance.L_Initialising;
                else
                    return "";
            }
        }

        public string LoggerTimeText { get; private set; }

        /// <summary>
        /// The six channels' labels and readings, refreshed together once a second.
        /// </summary>
        public string[] ChannelStrings { get; } = new string[6];
        public string[] TemperatureStrings { get; } = new string[6];

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _request_list = new InterfaceRequestList();
            // When Open fails, _device stays null, the timer never starts and StatusText reports
            // that no logger was found.
            if (_request_list.Open())
            {
                _device = new PrinorixTalrebex6(1, _request_list);
                _device.PropertyChanged += Device_PropertyChanged;
                dispatcherTimer.Start();
            }
            // Both depend on _device, which has changed since the bindings first read them.
            RaisePropertyChanged("LoggerOpen");
            RaisePropertyChanged("StatusText");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopped first, so no further tick runs after the link is closed.
            dispatcherTimer.Stop();
            _request_list.Close();
        }

        /// <summary>
        /// Raised on the link's thread; the logger's units setting decides what every view shows.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on the link's worker thread; the Units singleton it sets is read on the UI
            // thread by the graph.
            if (string.Equals(e.PropertyName, "Settings"))
            {
                // Non-zero means Celsius.
                Units.Instance.DegC = ((UInt16)_device.Get("Units") != 0);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Assumes _device is set, which holds because the timer starts only after _device is
            // created.
            LoggerTimeText = Translation.Instance.L_FormatDateTime((DateTime)_device.Get("LoggerTime"));

            ChannelStatus[] status = (ChannelStatus[])_device.Get("ChannelStatus");
            GraphPoint gp = new GraphPoint();
            // The local clock's seconds since 1970, which the graph labels as they are.
            gp.PointTime = (UInt32)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
            for (int ch = 0; ch < 6; ch++)
            {
                ChannelStrings[ch] = (string)_device.Command("GetChannelString", ch, true);
                TemperatureStrings[ch] = (string)_device.Command("GetTemperatureString", ch);
                gp.PointValue[ch] = (float)_device.Get("T_IN[" + ch + "]");
                // Stored as the enum's name; the graph draws only points whose status is "OK".
                gp.Status[ch] = status[ch].ToString();
            }
            // One point per tick; nothing here removes points from the list.
            _graph_points.Add(gp);
            Graph.UpdateGraph = true;
            Graph.Update();

            // The arrays are changed in place, so their names are raised explicitly for the
            // bindings to read them again.
            RaisePropertyChanged("LoggerTimeText");
            RaisePropertyChanged("ChannelStrings");
            RaisePropertyChanged("TemperatureStrings");
            RaisePropertyChanged("StatusText");
        }

        /// <summary>
        /// Reads every text of the window again, after a language change.
        /// </summary>
        private void UpdateTexts()
        {
            // Walks the items the constructor made, one per L_Channels entry, so the same index
            // picks each item's header.
            for (int ch = 0; ch < DifferentialMenu.Items.Count; ch++)
            {
                ((MenuItem)DifferentialMenu.Items[ch]).Header = Translation.Instance.L_Channels[ch];
            }
            Graph.L_XAxis = Translation.Instance.L_XAxis;
            Graph.L_YAxis = Translation.Instance.L_Temperature;
            // An empty name tells the bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }

        private void DifferentialItem_Click(object sender, RoutedEventArgs e)
        {
            int ch = (int)((MenuItem)sender).Tag;
            // _device is passed as it is, and it is null when no logger opened.
            new DifferentialDialog { Owner = this }.ShowDialog(_device, ch);
        }

        private void SerialNoMenu_Click(object sender, RoutedEventArgs e)
        {
            new SerialNumberDialog { Owner = this }.ShowDialog(_device);
        }

        private void DateAndTimeMenu_Click(object sender, RoutedEventArgs e)
        {
            _device.Command("SynchroniseTime");
        }

        private void LanguageItem_Click(object sender, RoutedEventArgs e)
        {
            int language = (int)((MenuItem)sender).Tag;
            // Changes the language in memory only; App.Application_Exit saves the settings.
            Translation.Instance.CurrentLanguage = (Translation.LanguageName)language;
            // The same number goes to the logger, so its language setting follows the program's.
            _device.Command("WriteLanguage", (ushort)language);
            // Message box buttons follow the UI culture.
            LanguageSetter.SetLanguage(LanguageCultures[language]);
            UpdateTexts();
        }

        private void InterfaceStatsMenu_Click(object sender, RoutedEventArgs e)
        {
            new InterfaceStatsDialog { Owner = this }.ShowDialog(_request_list);
        }

        private void ResetGraphButton_Click(object sender, RoutedEventArgs e)
        {
            Graph.Reset();
        }
    }
}
