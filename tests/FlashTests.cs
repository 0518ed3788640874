/*
 * Checks that ThunderCatFlash programs a file into the simulated board's flash, that only a reload
 * makes it the running image, and that a refused route stops construction.
 */
using System;
using System.IO;
using Intel.GALDETRO.Hardware.TR;
using ten_lira_sdk_cs;
using Xunit;

namespace Intel.GALDETRO.Hardware.TR.Tests
{
    public class FlashTests
    {
        const string Route = "0 0 0 0 0 0 3";

        public FlashTests()
        {
            SimulatedHost.Current = new SimulatedHost();
        }

        [Fact]
        public void ProgrammedImageRunsAfterReload()
        {
            byte[] image = new byte[300];
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = (byte)(i * 13 + 5);
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            SimulatedBoard board = SimulatedHost.Current.GetBoard(Route);
            ThunderCatFlash flash = new ThunderCatFlash(Route);
            flash.Open();

            flash.ProgramFlash(path);
            Assert.Equal(image, board.FlashImage);
            // Programming alone must leave the running image empty; the running image is expected
            // to change only at ReloadFPGA.
            Assert.Empty(board.RunningImage);

            flash.ReloadFPGA();
            Assert.Equal(image, board.RunningImage);

            flash.Close();
            File.Delete(path);
        }

        [Fact]
        public void ARouteGetInterfaceRefusesFailsConstruction()
        {
            // Construction is expected to fail with the same message that GetInterface gives for
            // route 2 in TransportTests.
            Exception e = Assert.Throws<Exception>(() => new ThunderCatFlash("0 0 0 0 0 0 2"));

            Assert.Equal("Not supported route", e.Message);
        }
    }
}
