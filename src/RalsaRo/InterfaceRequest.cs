using System;

namespace RalsaRo
{
    /// <summary>
    /// The Modbus function codes the driver sends.
    /// </summary>
    public enum InterfaceRequestCommand
    {
        ReadMFHolding = 3,
        WriteSingleRegister = 6,
        WriteMultipleRegisters = 16
    }

    /// <summary>
    /// One queued Modbus request. The read side (address1 to quantity1) receives registers, the
    /// write side (address2 to quantity2) sends them; register k is data[index + 2k] low byte and
    /// data[index + 2k + 1] high byte. onfinish gets 0 on success, else the fail count.
    /// </summary>
    public class InterfaceRequest
    {
        public UInt16 command;
        public byte slave;

        public UInt16 address1;
        public byte[] data1;
        public UInt16 index1;
        public UInt16 quantity1;

        public UInt16 address2;
        public byte[] data2;
        public UInt16 index2;
        public UInt16 quantity2;

        public Func<UInt32, UInt32> onfinish;
        public bool repeat;
        public UInt32 attempt;
    }
}
