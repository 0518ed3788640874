/*
 * Drives TRI2CDeviceInterface on route 3 against the simulated EEPROM at 0x50. It tests a write
 * that is read back, the 64-byte limit in both directions, and an address with no device.
 */
using System;
using Intel.GALDETRO.Hardware.TR;
using ten_lira_sdk_cs;
using Xunit;

namespace Intel.GALDETRO.Hardware.TR.Tests
{
    public class I2CTests : IDisposable
    {
        readonly TRI2CDeviceInterface i2c;

        /// <summary>
        /// Each test gets a fresh host and an opened interface; xUnit calls Dispose after each test
        /// to close it.
        /// </summary>
        public I2CTests()
        {
            SimulatedHost.Current = new SimulatedHost();
            i2c = new TRI2CDeviceInterface("0 0 0 0 0 0 3");
            i2c.Open();
        }

        public void Dispose()
        {
            i2c.Close();
        }

        [Fact]
        public void WrittenBytesReadBackFromTheEEprom()
        {
            byte[] data = { 0x12, 0x00, 0xFF, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE };
            byte[] write = new byte[data.Length + 1];
            write[0] = 0x20;
            data.CopyTo(write, 1);

            i2c.Write(0x50, write);
            // The first write left the word address just past the data, at 0x29, so writing 0x20
            // again moves it back before the read.
            i2c.Write(0x50, new byte[] { 0x20 });

            Assert.Equal(data, i2c.ReadBuffer(0x50, data.Length));
        }

        [Fact]
        public void MoreThan64BytesAreRefused()
        {
            Exception write = Assert.Throws<Exception>(() => i2c.Write(0x50, new byte[65]));
            Exception read = Assert.Throws<Exception>(() => i2c.ReadBuffer(0x50, 65));

            Assert.Equal("Max byte buffer is 64 bytes, provided 65", write.Message);
            Assert.Equal("Max byte buffer is 64 bytes, provided 65", read.Message);
        }

        [Fact]
        public void AnAddressWhereNoDeviceAnswersTimesOut()
        {
            // Only 0x50 has a device on the simulated board, so 0x51 never answers; the read is
            // expected to fail with the write-timeout message too.
            Exception write = Assert.Throws<Exception>(() => i2c.Write(0x51, new byte[] { 0 }));
            Exception read = Assert.Throws<Exception>(() => i2c.ReadBuffer(0x51, 1));

            Assert.Equal("I2C write timeout", write.Message);
            Assert.Equal("I2C write timeout", read.Message);
        }
    }
}
