// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: the board behind one route,
// with its config space, its mailbox firmware, its I2C devices and its flash.

using System;
using System.Collections.Generic;
using System.Linq;

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// Keeps 32-bit config-space registers, zero at first. Its firmware runs the I2C mailbox
    /// commands and power-cycles the board, so that the flash image becomes the running image.
    /// </summary>
    public class SimulatedBoard
    {
        const ushort SW_FW_MAILBOX = 0x7C0;
        const ushort SW_FW_MAILBOX_IN = 0x139;
        const ushort SW_FW_MAILBOX_DATA_IN0 = 0x197;
        const ushort MSG_OUT_RDATA = 0x187;

        const uint SW_FORCE_POWER_OFF = 0x80;
        const uint MAILBOX_BUSY = 0x80000000;

        readonly string route;

        readonly Dictionary<ushort, uint> registers = new Dictionary<ushort, uint>();

        public Dictionary<byte, SimulatedEeprom> I2CDevices { get; } = new Dictionary<byte, SimulatedEeprom>
        {
            { 0x50, new SimulatedEeprom() }
        };

        public byte[] FlashImage { get; private set; } = new byte[0];

        public byte[] RunningImage { get; private set; } = new byte[0];

        public SimulatedBoard(string route)
        {
            this.route = route;
        }

        public uint Read(ushort register)
        {
            registers.TryGetValue(register, out uint value);
            return value;
        }

        /// <summary>
        /// Changes only the bits of the mask, then lets the firmware react.
        /// </summary>
        public void Write(ushort register, uint value, uint mask)
        {
            registers[register] = (Read(register) & ~mask) | (value & mask);
            if (register == SW_FW_MAILBOX_IN && (registers[register] & MAILBOX_BUSY) != 0)
            {
                RunMailboxCommand();
            }
            else if (register == SW_FW_MAILBOX && (value & mask & SW_FORCE_POWER_OFF) != 0)
            {
                RunningImage = FlashImage;
                registers[register] &= ~SW_FORCE_POWER_OFF;
                Console.Error.WriteLine("ten_lira_sdk_cs stand-in: route {0}: power cycle, running {1} bytes", route, RunningImage.Length);
            }
        }

        public void ImportFlash(byte[] data, bool append)
        {
            FlashImage = append ? FlashImage.Concat(data).ToArray() : data;
            Console.Error.WriteLine("ten_lira_sdk_cs stand-in: route {0}: imported {1} bytes into flash", route, data.Length);
        }

        /// <summary>
        /// The command's four characters stand in SW_FW_MAILBOX_DATA_IN0, first in the lowest byte;
        /// the address and length in the register after it. Data moves through MSG_OUT_RDATA onward,
        /// four bytes a register, lowest byte first. The busy bit stays set when no device answers
        /// or the command is unknown.
        /// </summary>
        void RunMailboxCommand()
        {
            uint commandCode = Read(SW_FW_MAILBOX_DATA_IN0);
            char[] command = new char[4];
            for (int i = 0; i < 4; i++)
            {
                command[i] = (char)((commandCode >> (8 * i)) & 0xFF);
            }
            uint addressAndLength = Read(SW_FW_MAILBOX_DATA_IN0 + 1);
            int length = (int)((addressAndLength >> 8) & 0xFF);
            if (!I2CDevices.TryGetValue((byte)addressAndLength, out SimulatedEeprom device))
            {
                return;
            }

            switch (new string(command))
            {
                case "I2CW":
                    byte[] sent = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        sent[i] = (byte)(Read((ushort)(MSG_OUT_RDATA + i / 4)) >> (8 * (i % 4)));
                    }
                    device.Write(sent);
                    break;
                case "I2CR":
                    byte[] received = device.Read(length);
                    for (int i = 0; i < length; i++)
                    {
                        ushort dataRegister = (ushort)(MSG_OUT_RDATA + i / 4);
                        uint kept = i % 4 == 0 ? 0 : Read(dataRegister);
                        registers[dataRegister] = kept | ((uint)received[i] << (8 * (i % 4)));
                    }
                    break;
                default:
                    return;
            }
            registers[SW_FW_MAILBOX_IN] &= ~MAILBOX_BUSY;
        }
    }
}
