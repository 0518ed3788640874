// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: the simulated host and its switches.

using System;
using System.Collections.Generic;

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// The one host that every proxy reaches: its switches, each with its board, and the number of
    /// libraries initialised and not yet released. Tests replace Current to start anew.
    /// </summary>
    public class SimulatedHost
    {
        public const uint DeviceHandle = 1;

        public static SimulatedHost Current { get; set; } = new SimulatedHost();

        /// <summary>
        /// The first switch is the root; a switch's handle is its index plus one.
        /// </summary>
        public List<SimulatedSwitch> Switches { get; } = new List<SimulatedSwitch>();

        public int InitialisedLibraries { get; internal set; }

        public SimulatedHost()
        {
            SimulatedSwitch root = new SimulatedSwitch("0 0 0 0 0 0 1", 4, 0);
            SimulatedSwitch downstream = new SimulatedSwitch("0 0 0 0 0 0 3", 4, 0);
            root.ConnectedSwitches[3] = downstream;
            root.LinkTypes[3] = 0;
            Switches.Add(root);
            Switches.Add(downstream);
        }

        public SimulatedSwitch GetSwitch(uint switchHandle)
        {
            return Switches[(int)switchHandle - 1];
        }

        public uint GetHandle(SimulatedSwitch cioSwitch)
        {
            return (uint)Switches.IndexOf(cioSwitch) + 1;
        }

        public SimulatedBoard GetBoard(string route)
        {
            SimulatedSwitch found = Switches.Find(s => s.Route == route);
            if (found == null)
            {
                throw new ArgumentException(string.Format("No switch holds route {0}", route));
            }
            return found.Board;
        }
    }
}
