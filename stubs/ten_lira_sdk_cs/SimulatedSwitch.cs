// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: one simulated switch.

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// A switch with its route string, its null ports and the board behind its route. Per port it
    /// holds the switch connected there, if any, and the link type.
    /// </summary>
    public class SimulatedSwitch
    {
        public string Route { get; }

        public byte NullPorts { get; }

        public byte UpstreamPort { get; }

        public SimulatedSwitch[] ConnectedSwitches { get; }

        public byte[] LinkTypes { get; }

        public SimulatedBoard Board { get; }

        public SimulatedSwitch(string route, byte nullPorts, byte upstreamPort)
        {
            Route = route;
            NullPorts = nullPorts;
            UpstreamPort = upstreamPort;
            ConnectedSwitches = new SimulatedSwitch[nullPorts];
            LinkTypes = new byte[nullPorts];
            Board = new SimulatedBoard(route);
        }
    }
}
