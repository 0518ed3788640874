/*
 * Flash access for a route. Open obtains the SDK proxy from the route's device; after that,
 * ProgramFlash imports a file into flash. ReloadFPGA writes SW_FORCE_POWER_OFF into the
 * SW_FW_MAILBOX config-space register with a full mask. Close releases the device.
 */
using System;
using Intel.GALDETRO.Common.Data;
using Intel.GALDETRO.Hardware.Flash;
using ten_lira_sdk_cs;

namespace Intel.GALDETRO.Hardware.TR
{
    public class ThunderCatFlash : FlashBase, IFlashDevice
    {
        const ushort SW_FW_MAILBOX = 0x7C0;

        const uint SW_FORCE_POWER_OFF = 0x80;

        private ITenLiraLibSDKProxy tlSDKInterface;

        ITRDeviceInterface iTRDeviceInterface = null;

        string route = null;

        public ThunderCatFlash()
        {
        }

        public ThunderCatFlash(string route)
        {
            this.route = route;
            // Throws for unsupported routes; the parameterless constructor skips this and leaves
            // Open and Close without a device.
            iTRDeviceInterface = TRDeviceInterfaceControl.GetInterface(route);
        }

        public void Open()
        {
            tlSDKInterface = iTRDeviceInterface.Open();
        }

        public void Close()
        {
            iTRDeviceInterface.Close();
        }

        public void ProgramFlash(BitsData bitsData)
        {
            throw new NotImplementedException();
        }

        public void ProgramFlash(byte[] buffer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Requires Open to have run first, because the proxy is set only there. The route selects
        /// the target, and append is passed as 0.
        /// </summary>
        public void ProgramFlash(string pathToFile)
        {
            uint append = 0;
            tlSDKInterface.tl_flash_import(route, pathToFile, append);
        }

        public void ReloadFPGA()
        {
            tlSDKInterface.tl_write_dword_with_mask_to_cio_config_space(route, 0, "device", SW_FW_MAILBOX,
                     SW_FORCE_POWER_OFF, 0xFFFFFFFF);
        }

        public bool VerifyFlash(BitsData bitsData)
        {
            throw new NotImplementedException();
        }

        public bool VerifyFlash(byte[] buffer)
        {
            throw new NotImplementedException();
        }

        public bool VerifyFlash(string pathToFile)
        {
            throw new NotImplementedException();
        }
    }
}
