// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: only the calls that src/ makes.

using System;
using System.IO;

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// One proxy on the host that was current when it was made. Its config-space and flash calls
    /// throw unless its library is initialised and a host device is bound.
    /// </summary>
    public class TenLiraLibSDKProxy : ITenLiraLibSDKProxy
    {
        readonly SimulatedHost host = SimulatedHost.Current;

        bool libraryInitialised;

        bool deviceBound;

        public void tl_init_lib()
        {
            if (!libraryInitialised)
            {
                libraryInitialised = true;
                host.InitialisedLibraries++;
            }
        }

        public void tl_release_lib()
        {
            RequireLibrary();
            libraryInitialised = false;
            deviceBound = false;
            host.InitialisedLibraries--;
        }

        public void tl_init_host_interface()
        {
            RequireLibrary();
        }

        public void tl_find_pci_tbt_host_device(ref uint deviceHandle)
        {
            RequireLibrary();
            deviceHandle = SimulatedHost.DeviceHandle;
        }

        public void tl_set_host_interface_access_device(uint deviceHandle)
        {
            RequireLibrary();
            if (deviceHandle != SimulatedHost.DeviceHandle)
            {
                throw new ArgumentException(string.Format("No host device with handle {0}", deviceHandle));
            }
            deviceBound = true;
        }

        public void tl_unset_host_interface_access_device()
        {
            deviceBound = false;
        }

        public void tl_refresh_cm_fw_internal_state(ref uint switchCount)
        {
            switchCount = (uint)host.Switches.Count;
        }

        public void tl_get_cio_root_switch_handle(ref uint switchHandle)
        {
            switchHandle = host.GetHandle(host.Switches[0]);
        }

        public void tl_get_cio_switch_null_ports_num(uint switchHandle, ref byte nullPortsNumber)
        {
            nullPortsNumber = host.GetSwitch(switchHandle).NullPorts;
        }

        public void tl_get_cio_switch_upstream_port(uint switchHandle, ref byte upstreamPort)
        {
            upstreamPort = host.GetSwitch(switchHandle).UpstreamPort;
        }

        public void tl_get_cio_switch_route_string(uint switchHandle, ref string route)
        {
            route = host.GetSwitch(switchHandle).Route;
        }

        public void tl_is_switch_connected_to_cio_switch_null_port(uint switchHandle, byte port, ref uint isConnected)
        {
            isConnected = host.GetSwitch(switchHandle).ConnectedSwitches[port] != null ? 1u : 0u;
        }

        public void tl_get_cio_switch_port_link_type(uint switchHandle, byte port, ref byte linkType)
        {
            linkType = host.GetSwitch(switchHandle).LinkTypes[port];
        }

        public void tl_go_to_cio_switch(uint switchHandle, byte port, ref uint connectedSwitchHandle)
        {
            connectedSwitchHandle = host.GetHandle(host.GetSwitch(switchHandle).ConnectedSwitches[port]);
        }

        public void tl_read_dword_from_cio_config_space(string route, byte nodeId, string dType, ushort register, ref uint value)
        {
            RequireDevice();
            value = host.GetBoard(route).Read(register);
        }

        public void tl_write_dword_with_mask_to_cio_config_space(string route, byte nodeId, string dType, ushort register, uint value, uint mask)
        {
            RequireDevice();
            host.GetBoard(route).Write(register, value, mask);
        }

        public void tl_flash_import(string route, string pathToFile, uint append)
        {
            RequireDevice();
            host.GetBoard(route).ImportFlash(File.ReadAllBytes(pathToFile), append != 0);
        }

        void RequireLibrary()
        {
            if (!libraryInitialised)
            {
                throw new InvalidOperationException("The library is not initialised");
            }
        }

        void RequireDevice()
        {
            RequireLibrary();
            if (!deviceBound)
            {
                throw new InvalidOperationException("No host device is bound");
            }
        }
    }
}
