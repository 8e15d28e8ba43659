/*
 * Exercises InterfaceRequestList on its own: a request that the logger answers with an exception,
 * failure counters built up against slave 2, which the logger never answers, removal of a slave's
 * queued requests before anything is sent, and Open's search among the attached devices. The first
 * two tests use the link LoggerTest opened, and the other two build their own lists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FTD2XX_NET;
using RalsaRo;
using Xunit;

namespace Lormemex.Tests
{
    public class TransportTests : LoggerTest
    {
        [Fact]
        public void AnExceptionReplyIsCountedAndPassedToOnfinish()
        {
            UInt32 failCount = 0;
            InterfaceRequest r = new InterfaceRequest();
            r.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
            r.slave = 1;
            // 0x1200 is one past the logger's last register, so address plus quantity is 0x1201
            // and the logger answers function 3 with exception code 2.
            r.address1 = 0x1200;
            r.data1 = new byte[2];
            r.quantity1 = 1;
            // onfinish copies FailCount at the moment the request completes, so the wait below
            // ends only after it has run.
            r.onfinish = arg => { failCount = list.FailCount(); return 1; };
            list.InsertAtEnd(r);

            WaitUntil(() => failCount != 0);
            Assert.Equal(1u, failCount);
            // The test expects one attempt: an exception reply is counted as an exception and a
            // bad exchange, never as a timeout, and is not retried.
            Assert.Equal(1u, r.attempt);
            Assert.Equal(1u, list.Diagnostics.ExceptionCount);
            Assert.Equal(1u, list.Diagnostics.BadCommCount);
            Assert.Equal(0u, list.Diagnostics.TimeoutCount);
        }

        [Fact]
        public void DiagnosticsCountFailuresAndResetRaisesEachName()
        {
            new PrinorixTalrebex6(2, list);
            WaitUntil(() => list.Diagnostics.BadInARowCount >= 10);
            // Closing stops the polling, so the counters no longer move while they are compared.
            list.Close();
            Assert.Equal(0u, list.Diagnostics.GoodCommCount);
            // With no reply ever, every failure is a timeout and all of them came in a row.
            Assert.Equal(list.Diagnostics.BadInARowCount, list.Diagnostics.TimeoutCount);
            Assert.Equal(list.Diagnostics.BadCommCount, list.Diagnostics.TimeoutCount);

            List<string> raised = new List<string>();
            list.Diagnostics.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // Reset is expected to raise PropertyChanged once per counter, in this order.
            list.Diagnostics.Reset();

            Assert.Equal(new[] { "GoodCommCount", "BadCommCount", "BadInARowCount", "TimeoutCount", "CRCMismatchCount",
                "ReplyMismatchCount", "ExceptionCount", "UnknownErrorCount" }, raised);
            Assert.Equal(0u, list.Diagnostics.BadCommCount);
            Assert.Equal(0u, list.Diagnostics.BadInARowCount);
            Assert.Equal(0u, list.Diagnostics.TimeoutCount);
        }

        [Fact]
        public void RemoveSlaveDropsItsRequests()
        {
            InterfaceRequestList idle = new InterfaceRequestList();
            PrinorixTalrebex6 device = new PrinorixTalrebex6(1, idle);
            // Removing slave 1 before the list is opened drops the device's requests, so 100 ms of
            // running exchanges nothing and data_valid stays false.
            idle.RemoveSlave(1);
            Assert.True(idle.Open());
            Thread.Sleep(100);
            idle.Close();

            Assert.Equal(0u, idle.Diagnostics.GoodCommCount);
            Assert.False(device.data_valid);
        }

        [Fact]
        public void OpenFindsNoLoggerWhenNoneIsAttached()
        {
            // FTDI.Devices is static and LoggerTest takes its first entry, so the list is restored
            // even if an assert fails.
            List<Talrebex6Logger> attached = FTDI.Devices;
            try
            {
                FTDI.Devices = new List<Talrebex6Logger>();
                Assert.False(new InterfaceRequestList().Open());
                // A device with another description and serial number is expected not to be opened
                // either.
                FTDI.Devices = new List<Talrebex6Logger> { new Talrebex6Logger("Other", "X1") };
                Assert.False(new InterfaceRequestList().Open());
            }
            finally
            {
                FTDI.Devices = attached;
            }
        }
    }
}
