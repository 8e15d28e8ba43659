using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using FTD2XX_NET;
using RalsaRo;
using Xunit;

namespace Lormemex.Tests
{
    /// <summary>
    /// Opens the transport on the stand-in logger as the program does; each test gets its own.
    /// </summary>
    public abstract class LoggerTest : IDisposable
    {
        protected readonly Talrebex6Logger logger = FTDI.Devices[0];
        protected readonly InterfaceRequestList list = new InterfaceRequestList();

        protected LoggerTest()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Array.Clear(logger.Registers, 0, 0x1100);
            Assert.True(list.Open());
        }

        public void Dispose()
        {
            list.Close();
        }

        protected static void WaitUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// A float as the logger holds it: two registers, low word first.
        /// </summary>
        protected void SetFloat(int address, float value)
        {
            byte[] b = BitConverter.GetBytes(value);
            logger.Registers[address] = (UInt16)(b[0] | (b[1] << 8));
            logger.Registers[address + 1] = (UInt16)(b[2] | (b[3] << 8));
        }

        protected float GetFloat(int address)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(logger.Registers[address] | (logger.Registers[address + 1] << 16)), 0);
        }
    }
}
