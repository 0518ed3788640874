/*
 * Maps a route string to the object that gives access to it. The two routes listed below get a
 * PCIe-backed device. Any other value, null included, ends in an exception, so the method never
 * returns null.
 */
using System;
using Intel.GALDETRO.Hardware.Flash;
using Intel.GALDETRO.Common.Data;
using ten_lira_sdk_cs;

namespace Intel.GALDETRO.Hardware.TR
{
    public static class TRDeviceInterfaceControl
    {
        public static ITRDeviceInterface GetInterface(string route)
        {
            ITRDeviceInterface interfaceToReturn = null;
            switch (route)
            {
                case "0 0 0 0 0 0 1":
                case "0 0 0 0 0 0 3":
                    interfaceToReturn = new TRPcieDevice(route);
                    break;
                case "JTAG":
                    throw new NotImplementedException();
                default:
                    throw new Exception("Not supported route");
            }

            return interfaceToReturn;
        }
    }
}
