/*
 * Opens a PCIe host connection through the SDK and checks that the requested route names a
 * reachable switch before handing out the SDK proxy. Open initialises the library and host
 * interface, selects the PCI host device the SDK finds, then searches for the route. Any failure
 * along the way runs Close and rethrows. Close undoes the access-device selection and releases the
 * library, and all of these steps share the proxy field.
 */
using System;
using ten_lira_sdk_cs;

namespace Intel.GALDETRO.Hardware.TR
{
    public class TRPcieDevice : ITRDeviceInterface
    {
        const ushort SW_FW_MAILBOX          = 0x7C0;
        const ushort SW_FW_MAILBOX_IN       = 0x139;
        const ushort SW_FW_MAILBOX_DATA_IN0 = 0x197;
        const ushort MSG_OUT_RDATA = 0x187;

        const uint SW_FORCE_POWER_OFF = 0x80;

        ITenLiraLibSDKProxy tlSDKInterface;

        /// <summary>
        /// Filled by the SDK lookup in ConnectPcie and passed to
        /// tl_set_host_interface_access_device.
        /// </summary>
        uint device_handle = 0;

        string route = null;

        public TRPcieDevice(string route)
        {
            this.route = route;
        }

        /// <summary>
        /// Does nothing if Open never obtained a proxy. Each SDK call has its own catch, so the
        /// library is released even when unsetting the access device throws, and neither call's
        /// exception leaves Close.
        /// </summary>
        public void Close()
        {
            if (tlSDKInterface != null)
            {
                try  
                {
                    tlSDKInterface.tl_unset_host_interface_access_device();
                }
                catch { /* To make sure it will always run also if the upper function fails */}
                finally 
                {
                    try
                    {
                        tlSDKInterface.tl_release_lib();
                    }
                    catch { }
                }
            }
        }

        public ITenLiraLibSDKProxy Open()
        {
            try
            {
                tlSDKInterface = TenLiraSDKInterface.GetTLSDKInterfaceProxy();

                // The library and host interface must be initialised before ConnectPcie looks up
                // the device, and the device must be selected before route validation queries
                // switches.
                tlSDKInterface.tl_init_lib();
                tlSDKInterface.tl_init_host_interface();
                ConnectPcie();

                if (!RouteValidation(route))
                {
                    throw new Exception(string.Format("{0} route not found", route));
                }

                return tlSDKInterface;
            }
            catch (Exception e)
            {
                // Releases whatever the earlier steps set up before rethrowing, so a failed Open
                // leaves nothing for the caller to close.
                this.Close();
                throw e;
            }
        }

        /// <summary>
        /// Returns true when requestedRoute equals the route string of the root switch, or of a
        /// switch on one of the root's connected, non-upstream null ports whose link type equals
        /// networkPortsNullPortsType (0). Switches further from the root are not searched. Throws
        /// if the SDK reports no switches.
        /// </summary>
        private bool RouteValidation(string requestedRoute)
        {
            byte nullPortsNumber = 0;
            byte upStreamPort = 0;
            byte counter;
            uint isConnected = 0;
            byte linkType = 0;
            byte networkPortsNullPortsType = 0;
            uint connectedSwitch = 0;
            uint linkHandle = 0;
            string actualRoute = string.Empty;

            uint switchCount = 0;
            uint rootSwitchHandle = 0;

            // Refreshing the firmware's internal state also yields the switch count, which must be
            // at least 1 for a root switch handle to be fetched.
            tlSDKInterface.tl_refresh_cm_fw_internal_state(ref switchCount);
            if (switchCount < 1)
				throw new Exception("No CIO switches found. Exiting.");

            tlSDKInterface.tl_get_cio_root_switch_handle(ref rootSwitchHandle);
            tlSDKInterface.tl_get_cio_switch_null_ports_num(rootSwitchHandle, ref nullPortsNumber);
            tlSDKInterface.tl_get_cio_switch_upstream_port(rootSwitchHandle, ref upStreamPort);
            tlSDKInterface.tl_get_cio_switch_route_string(rootSwitchHandle, ref actualRoute);
            if (actualRoute == requestedRoute)
            {
                return true;
            }
            
            // Example: with 4 null ports and upstream port 2, ports 0, 1 and 3 are candidates, and
            // each is followed only if it is connected and of link type 0.
            for (counter = 0; counter < nullPortsNumber; counter++)
            {
    
                tlSDKInterface.tl_is_switch_connected_to_cio_switch_null_port(rootSwitchHandle, counter, ref isConnected);
                if (isConnected != 0)
                {
                    tlSDKInterface.tl_get_cio_switch_port_link_type(rootSwitchHandle, counter, ref linkType);
                    if (linkType == networkPortsNullPortsType)
                    {
                        if (counter != upStreamPort)
                        {
                            tlSDKInterface.tl_go_to_cio_switch(rootSwitchHandle, counter, ref connectedSwitch);
                            tlSDKInterface.tl_get_cio_switch_route_string(connectedSwitch, ref actualRoute);
                            if (actualRoute == requestedRoute)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;

        }

        private void ConnectPcie()
        {
			device_handle = 0;
            tlSDKInterface.tl_init_host_interface();
            tlSDKInterface.tl_find_pci_tbt_host_device(ref device_handle);
            tlSDKInterface.tl_set_host_interface_access_device(device_handle);
        }
    }
}
