// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: only the calls that src/ makes.

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// The SDK calls that the device classes make on a host.
    /// </summary>
    public interface ITenLiraLibSDKProxy
    {
        void tl_init_lib();
        void tl_release_lib();
        void tl_init_host_interface();
        void tl_find_pci_tbt_host_device(ref uint deviceHandle);
        void tl_set_host_interface_access_device(uint deviceHandle);
        void tl_unset_host_interface_access_device();

        void tl_refresh_cm_fw_internal_state(ref uint switchCount);
        void tl_get_cio_root_switch_handle(ref uint switchHandle);
        void tl_get_cio_switch_null_ports_num(uint switchHandle, ref byte nullPortsNumber);
        void tl_get_cio_switch_upstream_port(uint switchHandle, ref byte upstreamPort);
        void tl_get_cio_switch_route_string(uint switchHandle, ref string route);
        void tl_is_switch_connected_to_cio_switch_null_port(uint switchHandle, byte port, ref uint isConnected);
        void tl_get_cio_switch_port_link_type(uint switchHandle, byte port, ref byte linkType);
        void tl_go_to_cio_switch(uint switchHandle, byte port, ref uint connectedSwitchHandle);

        void tl_read_dword_from_cio_config_space(string route, byte nodeId, string dType, ushort register, ref uint value);
        void tl_write_dword_with_mask_to_cio_config_space(string route, byte nodeId, string dType, ushort register, uint value, uint mask);
        void tl_flash_import(string route, string pathToFile, uint append);
    }
}
