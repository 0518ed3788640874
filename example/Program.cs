/*
 * Burns an EEPROM image on one route while printing its messages and progress, reads the EEPROM's
 * first 16 bytes back over I2C, then programs a firmware file into flash and reloads the FPGA. It
 * returns 0 when all three steps finish and 1 otherwise.
 */
using System;
using System.IO;
using Intel.GALDETRO.Hardware.TR;

namespace Intel.GALDETRO.Hardware.TR.Example
{
    /// <summary>
    /// The part of the bench program that calls the library: burns an EEPROM image, reads its first
    /// 16 bytes back, then programs a firmware file and reloads it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: Intel.GALDETRO.Hardware.TR.Example <route> <eeprom image file> <firmware file>");
                return 1;
            }
            string route = args[0];

            try
            {
                ThunderCatEEprom eeprom = new ThunderCatEEprom(route, 0x50);
                eeprom.MessageSent += message => Console.WriteLine(message);
                eeprom.ProgressBarMaxSet += maximum => Console.WriteLine("Progress maximum: {0}", maximum);
                eeprom.ProgressBarUpdated += value => Console.WriteLine("Progress: {0}", value);
                eeprom.BurnEEprom(File.ReadAllBytes(args[1]));

                TRI2CDeviceInterface i2c = new TRI2CDeviceInterface(route);
                i2c.Open();
                // A one-byte write of 0 sets the EEPROM's word address, so the 16-byte read below
                // starts at address 0.
                i2c.Write(0x50, new byte[] { 0 });
                Console.WriteLine("EEPROM bytes 0-15: {0}", BitConverter.ToString(i2c.ReadBuffer(0x50, 16)));
                i2c.Close();

                ThunderCatFlash flash = new ThunderCatFlash(route);
                flash.Open();
                flash.ProgramFlash(args[2]);
                flash.ReloadFPGA();
                flash.Close();
                return 0;
            }
            catch (Exception e)
            {
                // An exception from any step ends the run here, so the later steps are skipped;
                // only the exception's message is printed.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
