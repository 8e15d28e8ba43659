/*
 * Counts the outcome of every Modbus transaction so a view can bind to the counts.
 * InterfaceRequestList's worker changes them through the internal setters, so PropertyChanged
 * fires on that worker thread, not on the UI thread. Every setter raises on every write except
 * BadInARowCount's, which raises only when the value changes. Reset zeroes all eight counts and
 * raises each name once.
 */
using System;
using System.ComponentModel;

namespace RalsaRo
{
    /// <summary>
    /// Counters of the Modbus link, each raising PropertyChanged under its own name when it
    /// changes. BadInARowCount counts the failures since the last success.
    /// </summary>
    public class Diagnostics : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private UInt32 goodCommCount;
        private UInt32 badCommCount;
        private UInt32 badInARowCount;
        private UInt32 timeoutCount;
        private UInt32 crcMismatchCount;
        private UInt32 replyMismatchCount;
        private UInt32 exceptionCount;
        private UInt32 unknownErrorCount;

        public UInt32 GoodCommCount
        {
            get { return goodCommCount; }
            // The setters are internal, so only code in this assembly, such as
            // InterfaceRequestList.Count, moves the counters. A ++ reads and then writes, raising
            // once per increment; past UInt32.MaxValue it wraps to 0 in the default unchecked
            // context.
            internal set { goodCommCount = value; RaisePropertyChanged("GoodCommCount"); }
        }
        public UInt32 BadCommCount
        {
            get { return badCommCount; }
            internal set { badCommCount = value; RaisePropertyChanged("BadCommCount"); }
        }
        public UInt32 BadInARowCount
        {
            get { return badInARowCount; }
            internal set
            {
                // Skipping equal values keeps a run of successes, each of which sets 0, from
                // raising an event per transaction.
                if (badInARowCount != value)
                {
                    badInARowCount = value;
                    RaisePropertyChanged("BadInARowCount");
                }
            }
        }
        public UInt32 TimeoutCount
        {
            get { return timeoutCount; }
            internal set { timeoutCount = value; RaisePropertyChanged("TimeoutCount"); }
        }
        public UInt32 CRCMismatchCount
        {
            get { return crcMismatchCount; }
            internal set { crcMismatchCount = value; RaisePropertyChanged("CRCMismatchCount"); }
        }
        public UInt32 ReplyMismatchCount
        {
            get { return replyMismatchCount; }
            internal set { replyMismatchCount = value; RaisePropertyChanged("ReplyMismatchCount"); }
        }
        public UInt32 ExceptionCount
        {
            get { return exceptionCount; }
            internal set { exceptionCount = value; RaisePropertyChanged("ExceptionCount"); }
        }
        public UInt32 UnknownErrorCount
        {
            get { return unknownErrorCount; }
            internal set { unknownErrorCount = value; RaisePropertyChanged("UnknownErrorCount"); }
        }

        public void Reset()
        {
            GoodCommCount = 0;
            BadCommCount = 0;
            // Written to the field and raised by hand because the setter stays silent when the
            // count is already 0, and Reset must notify every name.
            badInARowCount = 0;
            RaisePropertyChanged("BadInARowCount");
            TimeoutCount = 0;
            CRCMismatchCount = 0;
            ReplyMismatchCount = 0;
            ExceptionCount = 0;
            UnknownErrorCount = 0;
        }

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
