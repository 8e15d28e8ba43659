// Stand-in for a Talrebex 6 data logger (a device, not rebuilt): a Modbus RTU slave at address 1
// over a bank of holding registers, answering functions 3, 6 and 16. Tests give it its readings
// and see what was written through Registers.
using System;

namespace FTD2XX_NET
{
    public class Talrebex6Logger
    {
        public const byte SlaveAddress = 1;
        public const int RegisterCount = 0x1200;
        public const int ClockAddress = 0x1100;

        public string Description;
        public string SerialNumber;
        public UInt16[] Registers = new UInt16[RegisterCount];

        public Talrebex6Logger(string description, string serialnumber)
        {
            Description = description;
            SerialNumber = serialnumber;
            // The clock is six 32-bit fields, low word first: seconds, minutes, hours, day, month
            // from 0 and years since 1900.
            DateTime now = DateTime.Now;
            int[] clock = { now.Second, now.Minute, now.Hour, now.Day, now.Month - 1, now.Year - 1900 };
            for (int i = 0; i < clock.Length; i++)
            {
                Registers[ClockAddress + i * 2] = (UInt16)clock[i];
            }
        }

        /// <summary>
        /// The reply frame to one request frame, or none for a bad CRC or another slave.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            if (request.Length < 4 || request[0] != SlaveAddress || Crc(request, request.Length - 2) != Word(request, request.Length - 2, false))
            {
                return new byte[0];
            }
            byte function = request[1];
            int address = Word(request, 2, true);
            byte[] reply;
            lock (Registers)
            {
                if (function == 3 && request.Length == 8)
                {
                    int quantity = Word(request, 4, true);
                    if (address + quantity > RegisterCount)
                    {
                        return Exception(function, 2);
                    }
                    reply = new byte[3 + quantity * 2 + 2];
                    reply[2] = (byte)(quantity * 2);
                    for (int k = 0; k < quantity; k++)
                    {
                        reply[3 + k * 2] = (byte)(Registers[address + k] >> 8);
                        reply[4 + k * 2] = (byte)Registers[address + k];
                    }
                }
                else if (function == 6 && request.Length == 8)
                {
                    if (address >= RegisterCount)
                    {
                        return Exception(function, 2);
                    }
                    Registers[address] = (UInt16)Word(request, 4, true);
                    reply = new byte[8];
                    Array.Copy(request, reply, 6);
                }
                else if (function == 16 && request.Length >= 9 && request.Length == 9 + request[6])
                {
                    int quantity = Word(request, 4, true);
                    if (address + quantity > RegisterCount)
                    {
                        return Exception(function, 2);
                    }
                    for (int k = 0; k < quantity; k++)
                    {
                        Registers[address + k] = (UInt16)Word(request, 7 + k * 2, true);
                    }
                    reply = new byte[8];
                    Array.Copy(request, reply, 6);
                }
                else
                {
                    return Exception(function, 1);
                }
            }
            reply[0] = SlaveAddress;
            reply[1] = function;
            return WithCrc(reply);
        }

        private byte[] Exception(byte function, byte code)
        {
            return WithCrc(new byte[] { SlaveAddress, (byte)(function | 0x80), code, 0, 0 });
        }

        private static byte[] WithCrc(byte[] frame)
        {
            UInt16 crc = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }

        private static int Word(byte[] frame, int index, bool highFirst)
        {
            if (highFirst)
            {
                return (frame[index] << 8) | frame[index + 1];
            }
            return frame[index] | (frame[index + 1] << 8);
        }

        /// <summary>
        /// Modbus CRC-16: polynomial 0xA001 (reflected 0x8005), starting from 0xFFFF.
        /// </summary>
        private static UInt16 Crc(byte[] frame, int length)
        {
            UInt16 crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (UInt16)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (UInt16)(crc >> 1);
                    }
                }
            }
            return crc;
        }
    }
}
