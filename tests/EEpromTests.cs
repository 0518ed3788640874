/*
 * Burns a full, a short and an over-long image through ThunderCatEEprom on route 3, then checks
 * the simulated EEPROM at 0x50 and the reported messages.
 */
using System;
using System.Collections.Generic;
using Intel.GALDETRO.Hardware.TR;
using ten_lira_sdk_cs;
using Xunit;

namespace Intel.GALDETRO.Hardware.TR.Tests
{
    public class EEpromTests
    {
        const string Route = "0 0 0 0 0 0 3";

        public EEpromTests()
        {
            // xUnit builds a new instance for each test, so each test gets a fresh host whose
            // EEPROM is erased to 0xFF.
            SimulatedHost.Current = new SimulatedHost();
        }

        static byte[] VariedImage(int length)
        {
            byte[] image = new byte[length];
            for (int i = 0; i < length; i++)
            {
                // Because 7 is odd, 256 consecutive indexes give 256 different bytes, for example
                // 40 gives 283, kept as 27, so a byte written to the wrong address shows.
                image[i] = (byte)(i * 7 + 3);
            }
            return image;
        }

        [Fact]
        public void BurnWritesTheImageAndVerifiesIt()
        {
            byte[] image = VariedImage(256);
            List<string> messages = new List<string>();
            ThunderCatEEprom eeprom = new ThunderCatEEprom(Route, 0x50);
            eeprom.MessageSent += messages.Add;

            eeprom.BurnEEprom(image);

            Assert.Equal(image, SimulatedHost.Current.GetBoard(Route).I2CDevices[0x50].Contents);
            Assert.Equal(new[] { "Starting program EEPROM", "Verification", "Verification PASSED!" }, messages);
        }

        [Fact]
        public void AnImageShorterThan256BytesVerifies()
        {
            byte[] image = VariedImage(100);

            new ThunderCatEEprom(Route, 0x50).BurnEEprom(image);

            Assert.Equal(image, SimulatedHost.Current.GetBoard(Route).I2CDevices[0x50].Contents[..100]);
        }

        [Fact]
        public void AnImageThatWrapsOntoAddressZeroFailsVerification()
        {
            byte[] image = VariedImage(257);
            // Byte 256 wraps onto address 0 of the 256-byte EEPROM and overwrites image[0] with
            // its complement (3 becomes 0xFC), so verification must fail at address 0.
            image[256] = (byte)~image[0];

            Exception e = Assert.Throws<Exception>(() => new ThunderCatEEprom(Route, 0x50).BurnEEprom(image));

            Assert.StartsWith("Verification failed: Address: 00000000 ", e.Message);
        }
    }
}
