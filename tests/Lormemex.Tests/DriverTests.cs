/*
 * Drives a PrinorixTalrebex6 against the Talrebex6Logger over the link that LoggerTest opens: each
 * test seeds logger registers, starts the device and then waits, at most five seconds per wait,
 * until the device or the registers show the expected values. Slave 1 is the logger's own address,
 * so it answers; slave 2 gets no reply at all, which the last test uses to reach the error state.
 * Writes go through a helper that stops the link, queues the command, checks it is pending,
 * reopens the link and waits for it to clear; each write is then read back through Command or Get.
 */
using System;
using Lormemex.Models;
using RalsaRo;
using Xunit;

namespace Lormemex.Tests
{
    public class DriverTests : LoggerTest
    {
        /// <summary>
        /// Starts of six-channel float blocks at two registers per channel; T_MAX, T_MIN and T_AVG
        /// sit 12 registers apart, which is exactly six floats each.
        /// </summary>
        private const int T_IN = 0x0200;
        private const int T_MAX = 0x0200 + 84;
        private const int T_MIN = 0x0200 + 96;
        private const int T_AVG = 0x0200 + 108;
        private const int T_DISP = 0x0200 + 144;
        /// <summary>
        /// Starts of settings that take one register per channel, indexed from channel 0, so
        /// ChannelType + 4 is the fifth channel.
        /// </summary>
        private const int DisplayTemp = 12;
        private const int ChannelType = 42;
        private const int ChannelMaths = 48;

        /// <summary>
        /// Only slave 1 is waited on, because the logger answers no other address and data_valid
        /// would stay false until WaitUntil fails; a slave 2 device is returned at once for the
        /// no-answer tests.
        /// </summary>
        private PrinorixTalrebex6 Start(byte slave)
        {
            PrinorixTalrebex6 device = new PrinorixTalrebex6(slave, list);
            if (slave == 1)
            {
                WaitUntil(() => device.data_valid);
            }
            return device;
        }

        [Fact]
        public void LiveReadingsGiveValuesStatusesAndStrings()
        {
            // Channels 2 and 3 get 1500 and -250, which the asserts below expect to read over and
            // under range; the MAX, MIN and AVG blocks get 30, 10 and 20 plus the channel index,
            // so each block reads back distinctly.
            float[] readings = { 21.5f, 1500f, -250f, 10f, 100f, 20f };
            for (int ch = 0; ch < 6; ch++)
            {
                SetFloat(T_IN + ch * 2, readings[ch]);
                SetFloat(T_DISP + ch * 2, readings[ch]);
                SetFloat(T_MAX + ch * 2, 30f + ch);
                SetFloat(T_MIN + ch * 2, 10f + ch);
                SetFloat(T_AVG + ch * 2, 20f + ch);
            }
            // Type 7 on channels 5 and 6 is expected to name them PT-100 2-wire, while channel 1
            // keeps type 0 and is named Type-K.
            logger.Registers[ChannelType + 4] = 7;
            logger.Registers[ChannelType + 5] = 7;
            // Display modes 2, 1 and 2 on channels 4 to 6 are expected to give the difference name
            // CH4-CH1, the Avg name and, together with maths 5 on channel 6, the ΔT/t name.
            logger.Registers[DisplayTemp + 3] = 2;
            logger.Registers[DisplayTemp + 4] = 1;
            logger.Registers[DisplayTemp + 5] = 2;
            logger.Registers[ChannelMaths + 5] = 5;
            // Register 34 is set so that the device's Units reads back as 1.
            logger.Registers[34] = 1;

            PrinorixTalrebex6 device = Start(1);

            Assert.Equal(21.5f, (float)device.Get("T_IN[0]"));
            Assert.Equal(new[] { 30f, 31f, 32f, 33f, 34f, 35f }, device.wr.T_MAX);
            Assert.Equal(new[] { 10f, 11f, 12f, 13f, 14f, 15f }, device.wr.T_MIN);
            Assert.Equal(new[] { 20f, 21f, 22f, 23f, 24f, 25f }, device.wr.T_AVG);
            Assert.Equal(new[] { ChannelStatus.OK, ChannelStatus.OverRange, ChannelStatus.UnderRange, ChannelStatus.OK, ChannelStatus.OK, ChannelStatus.OK },
                (ChannelStatus[])device.Get("ChannelStatus"));
            Assert.Equal("21.5", device.Command("GetTemperatureString", 0));
            Assert.Equal("˄˄˄˄˄", device.Command("GetTemperatureString", 1));
            Assert.Equal("˅˅˅˅˅", device.Command("GetTemperatureString", 2));
            Assert.Equal("CH1 (Type-K)", device.Command("GetChannelString", 0, true));
            Assert.Equal("CH1", device.Command("GetChannelString", 0, false));
            Assert.Equal("CH5 Avg (PT-100 2-wire)", device.Command("GetChannelString", 4, true));
            Assert.Equal("CH4-CH1", device.Command("GetChannelString", 3, true));
            Assert.Equal("CH6 ΔT/t (PT-100 2-wire)", device.Command("GetChannelString", 5, true));
            Assert.Equal((UInt16)1, device.Get("Units"));
            // The unlock write sends 1234 from {0xD2, 0x04}: low byte first, both ways.
            Assert.Equal(1234, logger.Registers[0x8A]);
            // No exchange failed while the device started up.
            Assert.Equal(0u, list.Diagnostics.BadCommCount);

            // In °F a reading is converted and a difference (display mode 2) only scaled.
            Units.Instance.DegC = false;
            try
            {
                // 21.5 °C becomes 21.5 × 1.8 + 32 = 70.7, while channel 4's reading of 10 in
                // difference mode becomes 10 × 1.8 = 18.0, with no 32 added.
                Assert.Equal("70.7", device.Command("GetTemperatureString", 0));
                Assert.Equal("18.0", device.Command("GetTemperatureString", 3));
            }
            finally
            {
                // Units.Instance is shared by every test, so °C is put back even when an assert
                // fails.
                Units.Instance.DegC = true;
            }
        }

        [Fact]
        public void EachWriteReachesTheLoggerAndReadsBack()
        {
            PrinorixTalrebex6 device = Start(1);

            // Each write is checked twice: in the logger's register, which shows where it went,
            // and by polling the device's own getter until it reports the value.
            Write(device, "SetInputType", 1, 7);
            Assert.Equal(7, logger.Registers[ChannelType + 1]);
            ReadsBack((UInt16)7, () => device.Command("GetInputType", 1));

            Write(device, "SetDisplayTemp", 1, 1);
            Assert.Equal(1, logger.Registers[DisplayTemp + 1]);
            ReadsBack((UInt16)1, () => device.Command("GetDisplayTemp", 1));

            Write(device, "SetColdJunction", 1, 1);
            Assert.Equal(1, logger.Registers[24 + 1]);
            ReadsBack((UInt16)1, () => device.Command("GetColdJunction", 1));

            Write(device, "SetDisplayInterval", 1, 30);
            Assert.Equal(30, logger.Registers[18 + 1]);
            ReadsBack((UInt16)30, () => device.Command("GetDisplayInterval", 1));

            Write(device, "SetChannelMaths", 1, 3);
            Assert.Equal(3, logger.Registers[ChannelMaths + 1]);
            ReadsBack((UInt16)3, () => device.Command("GetChannelMaths", 1));

            Write(device, "SetUserGain", 1, 1.5f);
            // Gain and offset are floats, so channel 1's value sits two registers past each block
            // start, at 116 and 128.
            Assert.Equal(1.5f, GetFloat(114 + 2));
            ReadsBack(1.5f, () => device.Command("GetUserGain", 1));

            Write(device, "SetUserOffset", 1, -2.5f);
            Assert.Equal(-2.5f, GetFloat(126 + 2));
            ReadsBack(-2.5f, () => device.Command("GetUserOffset", 1));

            Write(device, "WritePowerOptions", (UInt16)15, true);
            Assert.Equal(1, logger.Registers[32]);
            Assert.Equal(15, logger.Registers[33]);
            ReadsBack((UInt16)1, () => device.Get("PowerSavingEnable"));
            ReadsBack((UInt16)15, () => device.Get("IdleTime"));

            Write(device, "WriteSerialNo", 12345u);
            // Only the first of the serial number's registers is checked, and the test expects all
            // of 12345 there.
            Assert.Equal(12345, logger.Registers[0x90 + 56]);
            ReadsBack(12345u, () => device.Get("SerialNo"));

            Write(device, "WriteLanguage", (UInt16)2);
            Assert.Equal(2, logger.Registers[35]);
            ReadsBack((UInt16)2, () => device.s.LanguageSetting);

            // A clock that was never set holds day 0: the time reads unknown and the link goes on.
            Assert.NotEqual(new DateTime(), device.Get("LoggerTime"));
            // Clock fields sit two registers apart, so 0x1100 + 6 is the day and 0x1100 + 10 the
            // years since 1900.
            logger.Registers[0x1100 + 6] = 0;
            ReadsBack(new DateTime(), () => device.Get("LoggerTime"));
            // Year 80 is set first so that the synchronise write shows up as a change to the
            // current year minus 1900.
            logger.Registers[0x1100 + 10] = 80;
            Write(device, "SynchroniseTime");
            Assert.Equal(DateTime.Now.Year - 1900, logger.Registers[0x1100 + 10]);
            Assert.InRange((DateTime)device.Get("LoggerTime"), DateTime.Now.AddSeconds(-5), DateTime.Now);
            // No write in this test ended in failure.
            Assert.False((bool)device.Command("WriteError"));
        }

        /// <summary>
        /// Queues the write while the link is stopped, so WritePending is seen true before anything
        /// is sent; once the link runs again it stays true until the written area is read again.
        /// </summary>
        private void Write(PrinorixTalrebex6 device, string command, params object[] args)
        {
            list.Close();
            // Write commands are expected to return null; the command then waits while the link is
            // closed.
            Assert.Null(device.Command(command, args));
            Assert.True((bool)device.Command("WritePending"));
            Assert.True(list.Open());
            WaitUntil(() => !(bool)device.Command("WritePending"));
        }

        /// <summary>
        /// The comparison uses Equals on boxed values, so the expected value must have the getter's
        /// exact type: (UInt16)7 does not equal an int 7, which is why callers cast or use the u
        /// suffix.
        /// </summary>
        private static void ReadsBack(object expected, Func<object> read)
        {
            WaitUntil(() => expected.Equals(read()));
        }

        [Fact]
        public void BadChannelsValuesAndNamesThrow()
        {
            // This list is never opened, so nothing is sent and only the argument checks run, each
            // on a value just past an accepted one.
            PrinorixTalrebex6 device = new PrinorixTalrebex6(1, new InterfaceRequestList());

            Assert.Throws<ArgumentException>(() => device.Command("SetInputType", 6, 0));
            Assert.Throws<ArgumentException>(() => device.Command("SetInputType", 0, 15));
            Assert.Throws<ArgumentException>(() => device.Command("SetDisplayTemp", 0, 3));
            Assert.Throws<ArgumentException>(() => device.Command("SetColdJunction", 0, 2));
            // Only channels 1-4 have a cold junction; register 28 beyond them is GraphData1.
            Assert.Throws<ArgumentException>(() => device.Command("SetColdJunction", 4, 0));
            Assert.Throws<ArgumentException>(() => device.Command("SetDisplayInterval", 0, 61));
            Assert.Throws<ArgumentException>(() => device.Command("SetChannelMaths", 0, 6));
            Assert.Throws<ArgumentException>(() => device.Command("SetUserGain", 0, 2.5f));
            Assert.Throws<ArgumentException>(() => device.Command("SetUserOffset", 0, -10.5f));
            Assert.Throws<ArgumentException>(() => device.Command("GetChannelString", -1, true));
            Assert.Throws<ArgumentException>(() => device.Command("NoSuchCommand"));
            Assert.Throws<ArgumentException>(() => device.Get("T_IN[6]"));
        }

        [Fact]
        public void AlarmTriggersReadOnlyTheFlagsSet()
        {
            // Alarm flags take one register per channel, with alarm 1 from 0x105C and alarm 2 six
            // registers later; only alarm 1 on channel 3 and alarm 2 on channel 5 are set, and the
            // asserts check that each flag reaches neither the other alarm nor the other channel.
            logger.Registers[0x105C + 2] = 1;
            logger.Registers[0x105C + 6 + 4] = 1;

            PrinorixTalrebex6 device = Start(1);

            Assert.True((bool)device.Command("GetAlarm1Triggered", 2));
            Assert.False((bool)device.Command("GetAlarm1Triggered", 4));
            Assert.True((bool)device.Command("GetAlarm2Triggered", 4));
            Assert.False((bool)device.Command("GetAlarm2Triggered", 2));
        }

        [Fact]
        public void WithNoAnswerReadingsTurnToErrorsAndAWriteFailsOnce()
        {
            // Slave 2 never gets a reply, so Start does not wait and the queued write can only
            // fail.
            PrinorixTalrebex6 device = Start(2);
            device.Command("SetInputType", 0, 1);
            WaitUntil(() => (bool)device.Command("WriteError"));
            // A second read of WriteError is expected to be false, because the error is reported
            // once.
            Assert.False((bool)device.Command("WriteError"));
            // Six polls on the queue, so each has failed ten times after sixty timeouts.
            WaitUntil(() => list.Diagnostics.BadInARowCount >= 70);

            // After the failures, the temperature string, every channel's status and the logger
            // time are all expected to show the error or unknown state.
            Assert.Equal("-----", device.Command("GetTemperatureString", 0));
            Assert.All((ChannelStatus[])device.Get("ChannelStatus"), s => Assert.Equal(ChannelStatus.Error, s));
            Assert.Equal(new DateTime(), device.Get("LoggerTime"));
        }
    }
}
