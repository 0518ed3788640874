/*
 * Checks which routes TRDeviceInterfaceControl.GetInterface serves and that TRPcieDevice's Open
 * finds a switch by route. InitialisedLibraries must show the SDK library released after Close and
 * after each failed Open.
 */
using System;
using Intel.GALDETRO.Hardware.TR;
using ten_lira_sdk_cs;
using Xunit;

// All tests share the one simulated host, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.GALDETRO.Hardware.TR.Tests
{
    public class TransportTests
    {
        public TransportTests()
        {
            SimulatedHost.Current = new SimulatedHost();
        }

        [Fact]
        public void GetInterfaceServesOnlyThePcieRoutes()
        {
            Assert.IsType<TRPcieDevice>(TRDeviceInterfaceControl.GetInterface("0 0 0 0 0 0 1"));
            Assert.IsType<TRPcieDevice>(TRDeviceInterfaceControl.GetInterface("0 0 0 0 0 0 3"));
            // A name that is not a route, such as JTAG, is expected to give
            // NotImplementedException, while route 2 gives a plain Exception.
            Assert.Throws<NotImplementedException>(() => TRDeviceInterfaceControl.GetInterface("JTAG"));
            Exception e = Assert.Throws<Exception>(() => TRDeviceInterfaceControl.GetInterface("0 0 0 0 0 0 2"));
            Assert.Equal("Not supported route", e.Message);
        }

        [Theory]
        [InlineData("0 0 0 0 0 0 1")]
        [InlineData("0 0 0 0 0 0 3")]
        public void OpenFindsTheRouteAndCloseReleasesTheLibrary(string route)
        {
            ITRDeviceInterface device = TRDeviceInterfaceControl.GetInterface(route);

            Assert.NotNull(device.Open());
            // While the device is open, exactly one library is initialised; Close must bring the
            // count back to 0.
            Assert.Equal(1, SimulatedHost.Current.InitialisedLibraries);

            device.Close();
            Assert.Equal(0, SimulatedHost.Current.InitialisedLibraries);
        }

        [Fact]
        public void OpenOfARouteNoSwitchHoldsFailsAndReleasesTheLibrary()
        {
            // No switch of the simulated host holds route 5, since the host has only routes 1 and
            // 3.
            Exception e = Assert.Throws<Exception>(() => new TRPcieDevice("0 0 0 0 0 0 5").Open());

            Assert.Equal("0 0 0 0 0 0 5 route not found", e.Message);
            Assert.Equal(0, SimulatedHost.Current.InitialisedLibraries);
        }

        [Fact]
        public void OpenWithNoSwitchesFails()
        {
            // With the switch list empty, the refreshed switch count is 0, so Open must fail with
            // the no-switches message and still release the library.
            SimulatedHost.Current.Switches.Clear();

            Exception e = Assert.Throws<Exception>(() => new TRPcieDevice("0 0 0 0 0 0 1").Open());

            Assert.Equal("No CIO switches found. Exiting.", e.Message);
            Assert.Equal(0, SimulatedHost.Current.InitialisedLibraries);
        }
    }
}
