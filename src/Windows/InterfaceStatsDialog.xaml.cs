/*
 * Shows the communication diagnostics of an interface request list as live counters and lets the
 * user reset them. ShowDialog stores the list, subscribes to its Diagnostics change notifications
 * while the window is open, and blocks until the window closes. Each diagnostics change is
 * forwarded under this window's own property name, and the getters read the current count as text.
 */
using RalsaRo;
using System;
using System.ComponentModel;
using System.Windows;

namespace Lormemex.Windows
{
    public partial class InterfaceStatsDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until ShowDialog; every counter getter returns "0" in that case, so bindings
        /// evaluated before a list is set show zeros.
        /// </summary>
        InterfaceRequestList _request_list;

        public InterfaceStatsDialog()
        {
            // The window is its own binding source for the counter properties.
            DataContext = this;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

      
        public void RaisePropertyChanged(string propName)
        {          
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        public string SuccessCount
        {
            get {
                if (_request_list == null)
                    return "0";
                // The count is read fresh on each get, so raising the property name is enough to
                // refresh the display.
                return _request_list.Diagnostics.GoodCommCount.ToString();
                
            }
        }
        public string FailCount
        {
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.BadCommCount.ToString();
                
            }
        }
        public string FailInARowCount
        {
            
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.BadInARowCount.ToString();
                
            }
        }
        public string TimeoutCount
        {
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.TimeoutCount.ToString();
            }
        }
        public string CRCCount
        {
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.CRCMismatchCount.ToString();
            }
        }
        public string ReplyMismatchCount
        {
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.ReplyMismatchCount.ToString();
            }
        }
        public string ExceptionCount
        {
            get {
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.ExceptionCount.ToString();
            }
        }
        public string UnknownErrorCount
        {
            get { 
                if (_request_list == null)
                    return "0";
                return _request_list.Diagnostics.UnknownErrorCount.ToString();
            }
        }

        public bool? ShowDialog(InterfaceRequestList request_list)
        {
            _request_list = request_list;
            // Subscribes before showing, so the counters update while the dialog is open, and
            // unsubscribes once it has closed.
            _request_list.Diagnostics.PropertyChanged += Diagnostics_PropertyChanged;
            
            bool? result = base.ShowDialog();
            // Runs only after the window has closed, so the diagnostics object no longer holds a
            // handler pointing at the closed window.
            _request_list.Diagnostics.PropertyChanged -= Diagnostics_PropertyChanged;
            return result;
        }

        /// <summary>
        /// Translates diagnostics property names into this window's property names. Names not
        /// listed here are ignored.
        /// </summary>
        private void Diagnostics_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // string.Equals compares ordinally and case-sensitively; for example
            // "CRCMismatchCount" is forwarded as "CRCCount" and "GoodCommCount" as "SuccessCount".
            if (string.Equals(e.PropertyName, "GoodCommCount"))
                RaisePropertyChanged("SuccessCount");

            if (string.Equals(e.PropertyName, "BadCommCount"))
                RaisePropertyChanged("FailCount");

            if (string.Equals(e.PropertyName, "BadInARowCount"))
                RaisePropertyChanged("FailInARowCount");

            if (string.Equals(e.PropertyName, "TimeoutCount"))
                RaisePropertyChanged("TimeoutCount");

            if (string.Equals(e.PropertyName, "ExceptionCount"))
                RaisePropertyChanged("ExceptionCount");

            if (string.Equals(e.PropertyName, "CRCMismatchCount"))
                RaisePropertyChanged("CRCCount");

            if (string.Equals(e.PropertyName, "ReplyMismatchCount"))
                RaisePropertyChanged("ReplyMismatchCount");

            if (string.Equals(e.PropertyName, "UnknownErrorCount"))
                RaisePropertyChanged("UnknownErrorCount");
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open after a reset; the displayed counters change only through
            // change notifications that Diagnostics raises.
            _request_list.Diagnostics.Reset();
        }
    }
}
