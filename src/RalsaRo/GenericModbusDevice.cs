using System;
using System.ComponentModel;

namespace RalsaRo
{
    /// <summary>
    /// A device on the Modbus link: it polls through _RequestList and answers Get and Command from
    /// its last readings.
    /// </summary>
    public abstract class GenericModbusDevice : INotifyPropertyChanged
    {
        public string id;
        public bool data_valid;

        protected byte _SlaveAddress;
        protected InterfaceRequestList _RequestList;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public abstract object Get(string Name);

        public abstract object Command(string command, params object[] args);

        protected abstract UInt32 Process(UInt32 arg);
    }
}
