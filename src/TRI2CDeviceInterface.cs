/*
 * Performs I2C writes and reads through a firmware mailbox, reached by config-space dword accesses
 * on a route, using the SDK proxy obtained in Open. Each transfer writes the target address and
 * byte count into the dword after SW_FW_MAILBOX_DATA_IN0 and zeroes MSG_OUT_RDATA. It then places
 * a four-character command in SW_FW_MAILBOX_DATA_IN0, sets bit 31 of SW_FW_MAILBOX_IN to start it,
 * and polls until that bit clears. Data travels four bytes per dword, lowest byte first, in
 * consecutive dwords from MSG_OUT_RDATA. Open must run before any transfer, because the proxy
 * field stays unset until then.
 */
using System;
using Intel.GALDETRO.Services.I2C;
using ten_lira_sdk_cs;
using System.Threading;

namespace Intel.GALDETRO.Hardware.TR
{
    public class TRI2CDeviceInterface : I2CInterface
    {
        const ushort SW_FW_MAILBOX = 0x7C0;
        const ushort SW_FW_MAILBOX_IN = 0x139;
        const ushort SW_FW_MAILBOX_DATA_IN0 = 0x197;
        const ushort MSG_OUT_RDATA = 0x187;

        const uint SW_FORCE_POWER_OFF = 0x80;

        ITenLiraLibSDKProxy tlSDKInterface;

        /// <summary>
        /// Built from the route only by the route constructor; the parameterless constructor leaves
        /// it null, so Open and Close depend on the route constructor having been used.
        /// </summary>
        ITRDeviceInterface iTRDeviceInterface = null;

        /// <summary>
        /// Passed to every SDK config-space call together with node 0 and the "device" type.
        /// </summary>
        string route = null;

        public TRI2CDeviceInterface():base()
        {
        }

        public TRI2CDeviceInterface(string route) : base()
        {
            this.route = route;
            // Throws for unsupported routes, so this constructor never yields an instance without
            // a device object.
            iTRDeviceInterface = TRDeviceInterfaceControl.GetInterface(route);
        }

        public void SendStop(bool doStop)
        {
            throw new NotImplementedException();
        }

        public void _SetDelayAfterOffsetWrite(int timeInMilliSec)
        {
            throw new NotImplementedException();
        }

        public void Open()
        {
            // Opening the device also validates the route; on failure the device closes itself and
            // the exception passes through, so tlSDKInterface is not assigned.
            tlSDKInterface = iTRDeviceInterface.Open();
        }

        public void Close()
        {
            iTRDeviceInterface.Close();
        }

        public void SetClock(int inKhz)
        {
            throw new NotImplementedException();
        }

        public int GetClock()
        {
            throw new NotImplementedException();
        }

        public void Lock()
        {
            throw new NotImplementedException();
        }

        public void Unlock()
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte offset, byte[] data, int size)
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte offset, byte[] data)
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte offset, uint data)
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte offset, byte data)
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte offset)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends data_byte_list to deviceAddress in one mailbox transaction under the I2CW command,
        /// at most 64 bytes, that is 16 dwords. A null list fails on its Length before any register
        /// access. An empty list still runs the transaction with a byte count of 0.
        /// </summary>
        public void Write(byte deviceAddress, byte[] data_byte_list)
        {
            byte nodeId = 0;
            string dType = "device";
            uint andMask = 0xFFFFFFFF;

            try
            {
                if (data_byte_list.Length > 64)
                {
                    throw new Exception(string.Format("Max byte buffer is 64 bytes, provided {0}", data_byte_list.Length));
                }

                // Address in bits 0-7, count in bits 8-15: address 0x50 with 2 bytes gives 0x0250.
                // Because the count is at most 64, the 0xFF mask drops nothing.
                uint addressAndLength = ((uint)deviceAddress & 0xFF) | (uint)((data_byte_list.Length & 0x000000FF) << 8);
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, (ushort)(SW_FW_MAILBOX_DATA_IN0 + 1), addressAndLength, andMask);

                // Clearing
                uint clearRegister = 0;
                // Only the first data dword is zeroed here; later dwords are zeroed when the loop
                // first reaches them. This matters because each byte is ORed into whatever the
                // dword already holds.
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, MSG_OUT_RDATA, clearRegister, andMask);

                // Sending
                UInt32 command = 0;
                UInt16 dwordIndex = 0;
                UInt16 byteLane = 0;
                UInt32 currentBufferSent = 0;

                // Byte i lands in dword i / 4 at bits 8*(i % 4). For a 6-byte list, bytes 0-3 fill
                // MSG_OUT_RDATA and bytes 4-5 fill bits 0-15 of MSG_OUT_RDATA + 1.
                foreach (byte dataByteToWrite in data_byte_list)
                {
                    if (byteLane == 4)
                    {
                        byteLane = 0;
                        dwordIndex++;
                        tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, (ushort)(MSG_OUT_RDATA + dwordIndex), clearRegister, andMask);
                    }

                    // The read-modify-write keeps the bytes already placed in the lower lanes of
                    // the same dword.
                    tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, (ushort)(MSG_OUT_RDATA + dwordIndex), ref currentBufferSent);
                    tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, (ushort)(MSG_OUT_RDATA + dwordIndex), (currentBufferSent | ((uint)dataByteToWrite << (8 * byteLane))), andMask);
                    byteLane++;
                }

                // Execute
                command = StringTo4CC("I2CW");
                // The command goes in only after address, count and data are in place, and before
                // the start bit is set.
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_DATA_IN0, command, andMask);
                

                uint inStatus = 0;
                tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, ref inStatus);
                // Sets bit 31 of SW_FW_MAILBOX_IN and keeps its other bits. The polling loop
                // treats this bit as busy until it reads back as 0.
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, inStatus | 0x80000000, andMask);

                // The wait is about 10 polls of 1 ms each; if the bit is still set after the last
                // poll, the call throws.
                int timeOut = 10;
                do
                {
                    tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, ref inStatus);
                    timeOut--;
                    Thread.Sleep(1);
                }
                while ((((inStatus >> 31) & 0x00000001) == 1) && (timeOut > 0));

                // A completion seen on the last poll also leaves the counter at zero, so the busy
                // bit decides.
                if (((inStatus >> 31) & 0x00000001) == 1)
                {
                    throw new Exception("I2C write timeout");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void Write(byte deviceAddress, byte[] wtData, int size)
        {
            throw new NotImplementedException();
        }

        public void Write(byte deviceAddress, byte command, byte offset, uint data)
        {
            throw new NotImplementedException();
        }

        public void WriteByte(byte deviceAddress, byte data)
        {
            throw new NotImplementedException();
        }

        public byte[] ReadBuffer(byte deviceAddress, byte offset, int length)
        {
            throw new NotImplementedException();
        }

        public uint ReadUInt32(byte deviceAddress, byte offset, int size)
        {
            throw new NotImplementedException();
        }

        public uint ReadUInt32(byte deviceAddress, int size)
        {
            throw new NotImplementedException();
        }

        public byte[] ReadBuffer(byte deviceAddress, int size, byte[] wtBuffer)
        {
            throw new NotImplementedException();
        }

        public uint ReadUInt32(byte deviceAddress, int size, byte[] wtBuffer)
        {
            throw new NotImplementedException();
        }

        public uint ReadUInt32(byte deviceAddress, byte command, byte offset, int size)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads length bytes from deviceAddress with the I2CR command and returns them in a new
        /// array. A negative length fails at the array allocation before the try. A length over 64
        /// is refused before any register access. A length of 0 runs the transaction and returns an
        /// empty array.
        /// </summary>
        public byte[] ReadBuffer(byte deviceAddress, int length)
        {
            byte nodeId = 0;
            string dType = "device";
            ushort byteLane = 0;
            ushort dwordIndex = 0;
            uint currentBufferRead = 0;
            uint andMask = 0xFFFFFFFF;
            byte[] readDataBuffer = new byte[length];

            try
            {
                if (length > 64)
                {
                    throw new Exception(string.Format("Max byte buffer is 64 bytes, provided {0}", length)); 
                }

                // Same layout as in Write: address 0x50 reading 16 bytes gives 0x1050.
                uint addressAndLength = ((uint)deviceAddress & 0xFF) | (uint)(((length) & 0x000000FF) << 8);
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, (ushort)(SW_FW_MAILBOX_DATA_IN0 + 1), addressAndLength, andMask);

                // Clearing
                uint clearRegister = 0;
                // No data is sent for a read, so only the first result dword is zeroed before the
                // command.
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, MSG_OUT_RDATA, clearRegister, andMask);

                // Execute
                UInt32 command = StringTo4CC("I2CR");
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_DATA_IN0, command, andMask);

                uint inStatus = 0;
                tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, ref inStatus);
                tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, inStatus | 0x80000000, andMask);

                // Same wait as in Write: at most 10 polls, 1 ms apart.
                int timeOut = 10;
                do
                {
                    tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, SW_FW_MAILBOX_IN, ref inStatus);
                    timeOut--;
                    Thread.Sleep(1);
                }
                while ((((inStatus >> 31) & 0x00000001) == 1) && (timeOut > 0) );

                // Bit 31 clear means the firmware finished, so the result dwords are read; if it
                // is still set after the last poll, the else branch throws.
                if (((inStatus >> 31) & 0x00000001) == 0)
                {
				    byteLane = dwordIndex = 0;
				    // Byte i is taken from bits 8*(i % 4) of dword i / 4, matching the packing
				    // Write uses; for i = 5 that is bits 8-15 of MSG_OUT_RDATA + 1. The dword is
				    // fetched again for every byte, so a 16-byte read makes 16 register reads.
				    for (int i = 0; i < length; i++)
				    { // Fetching Buffer read
					    if (byteLane == 4)
					    {
						    byteLane = 0;
						    dwordIndex++;
					    }
                        tlSDKInterface.tl_read_dword_from_cio_config_space(route, nodeId, dType, (ushort)(MSG_OUT_RDATA + dwordIndex), ref currentBufferRead);
					    readDataBuffer[i] = (byte)((currentBufferRead >> (8 * byteLane)) & 0xFF);
					    byteLane++;
				    }
				}
				else
				{   // Timeout
					throw new Exception("I2C write timeout");
				}
				return readDataBuffer;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public byte ReadByte(byte deviceAddress)
        {
            throw new NotImplementedException();
        }

        public void ReadModifyWriteUInt32(byte deviceAddress, byte offset, uint andMask, uint orMask)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// "I2CW" packs as 0x57433249: 'I' (0x49) in bits 0-7, '2' (0x32), 'C' (0x43), then 'W'
        /// (0x57) in bits 24-31.
        /// </summary>
        static uint StringTo4CC(string string_command)
    	{ // convert command ASCII string (4 bytes) into hex values, first character into the lowest byte
		    int int_command = 0;
		    int shift = 0;
		    foreach (char s in string_command) 
		    { 
			    int_command |= Convert.ToUInt16(s) << shift * 8;
				shift++;
			}
			return (uint)int_command;
	    }
    }
}
