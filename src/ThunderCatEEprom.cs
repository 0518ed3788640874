/*
 * Programs an EEprom over I2C through a TRI2CDeviceInterface and verifies it by reading back the
 * first 256 bytes. Programming sends one address/data pair per transaction. Verification sets the
 * read address with a one-byte write before each 16-byte read. Each transaction is followed by a 5
 * ms pause, and progress and status go through the base-class message and progress-bar calls.
 */
using System;
using System.Threading;

using Intel.GALDETRO.Hardware.EEproms;
using Intel.GALDETRO.Services.I2C;
using ten_lira_sdk_cs;


namespace Intel.GALDETRO.Hardware.TR
{
    public class ThunderCatEEprom : EEpromBase
    {
        /// <summary>
        /// Set by the constructors that take a route or an interface. The route constructor also
        /// opens it, while an interface passed in is used as given, so it must already be open.
        /// </summary>
        TRI2CDeviceInterface i2cDeviceInterface;

        byte deviceAddress; 

        public ThunderCatEEprom() : base()
        {
        }

        public ThunderCatEEprom(byte deviceAddress) : base()
        {
            this.deviceAddress = deviceAddress;
        }

        public ThunderCatEEprom(string route, byte deviceAddress)
            : this(deviceAddress)
        {
            i2cDeviceInterface = new TRI2CDeviceInterface(route);
            i2cDeviceInterface.Open();
        }

        public ThunderCatEEprom(TRI2CDeviceInterface i2c, byte deviceAddress)
            : this(deviceAddress)
        {
            this.i2cDeviceInterface = i2c;
        }

        public override void BurnEEprom(byte[] buffer)
        {
            // Example: a 256-byte buffer sets the maximum to 25 and updates the bar at bytes 0,
            // 10, ..., 250 with 0 through 25.
            const int progressBarStep = 10;
            // Each write sends 2 bytes: the byte address in the EEprom, then the data byte.

            SendMessage("Starting program EEPROM");
            SetProgressBarMax(buffer.Length / progressBarStep);
            byte[] dataToSend = new byte[2];
            for (int i = 0; i < buffer.Length; i++)
            {
                if ((i % progressBarStep) == 0)
                {
                    UpdateProgressBar(i / progressBarStep);
                }
                dataToSend[0] = (byte)i;            // address in EEprom
                dataToSend[1] = buffer[i];
                i2cDeviceInterface.Write(deviceAddress, dataToSend);
                Thread.Sleep(5);
            }
            UpdateProgressBar(buffer.Length / progressBarStep);

            SendMessage("Verification");
            SetProgressBarMax(buffer.Length / progressBarStep);
            byte[] rowData;
            byte[] fullBufferReaded = new byte[Math.Max(buffer.Length, 256)];
            byte[] readRequest = new byte[1];
            // Sixteen rows of 16 bytes cover addresses 0 through 255. Each row first writes its
            // start address, for example 0x30 for row 3, then reads 16 bytes from there.
            for (int row = 0; row < 16; row++)
            {
                if ((row % progressBarStep) == 0)
                {
                    UpdateProgressBar(row / progressBarStep);
                }
                readRequest[0] = (byte)(row * 16);
                i2cDeviceInterface.Write(deviceAddress, readRequest);
                Thread.Sleep(5);
                rowData = i2cDeviceInterface.ReadBuffer(deviceAddress, 16);
                Thread.Sleep(5);
                // fullBufferReaded holds at least 256 bytes, so a buffer shorter than 256 bytes
                // still takes all 16 rows.
                Buffer.BlockCopy(rowData, 0, fullBufferReaded, row * 16, 16);
            }
            // Only buffer.Length bytes are compared, and the first mismatch throws with its
            // address, expected value and read value.
            for (int a = 0; a < buffer.Length; a++)
            {
                if (fullBufferReaded[a] != buffer[a])
                {
                    throw new Exception(
                        string.Format("Verification failed: Address: {0:x8} ,Expected data: {1:x8} ,Read data {2:x8} ", a, buffer[a], fullBufferReaded[a]));
                }
            }
            SendMessage("Verification PASSED!");
            UpdateProgressBar(0);
        }
    }
}
