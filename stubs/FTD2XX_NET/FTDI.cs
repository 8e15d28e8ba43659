// Stand-in for FTDI's D2XX .NET wrapper (FTD2XX_NET.dll), which no package registry serves. It
// keeps the wrapper's signatures for the members this program calls, so the real DLL drops in,
// and talks to the Talrebex6Logger stand-ins in Devices in place of USB devices.
using System;
using System.Collections.Generic;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber;
            public string Description;
        }

        public class FT_XSERIES_EEPROM_STRUCTURE
        {
        }

        /// <summary>
        /// The loggers attached to this machine, one Talrebex 6 by default. Tests add, remove and
        /// reach them here.
        /// </summary>
        public static List<Talrebex6Logger> Devices = new List<Talrebex6Logger> { new Talrebex6Logger("Talrebex 6", "TX000001") };

        private Talrebex6Logger _Device;
        private byte[] _Reply = new byte[0];

        public FT_STATUS GetNumberOfDevices(ref UInt32 devcount)
        {
            devcount = (UInt32)Devices.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            for (int i = 0; i < devicelist.Length && i < Devices.Count; i++)
            {
                devicelist[i] = new FT_DEVICE_INFO_NODE();
                devicelist[i].Description = Devices[i].Description;
                devicelist[i].SerialNumber = Devices[i].SerialNumber;
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            _Device = Devices.Find(d => d.SerialNumber == serialnumber);
            if (_Device == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(UInt32 BaudRate)
        {
            return Opened();
        }

        public FT_STATUS SetTimeouts(UInt32 ReadTimeout, UInt32 WriteTimeout)
        {
            return Opened();
        }

        /// <summary>
        /// Hands the bytes to the logger as one request frame; its answer, if any, waits for Read.
        /// </summary>
        public FT_STATUS Write(byte[] dataBuffer, Int32 numBytesToWrite, ref UInt32 numBytesWritten)
        {
            if (_Device == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            byte[] frame = new byte[numBytesToWrite];
            Array.Copy(dataBuffer, frame, numBytesToWrite);
            _Reply = _Device.Answer(frame);
            numBytesWritten = (UInt32)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Returns at once with what the logger has answered, up to numBytesToRead bytes.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead)
        {
            if (_Device == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            int count = Math.Min(_Reply.Length, (int)numBytesToRead);
            Array.Copy(_Reply, dataBuffer, count);
            numBytesRead = (UInt32)count;
            _Reply = new byte[0];
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            FT_STATUS status = Opened();
            _Device = null;
            return status;
        }

        private FT_STATUS Opened()
        {
            if (_Device == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            return FT_STATUS.FT_OK;
        }
    }
}
