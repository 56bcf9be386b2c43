/*
 * Gives the tests simulated base stations and a way to connect the controller to them. It also
 * offers helpers to read an HResult from a failing call and to poll for a condition. Each station
 * gets a fresh number, so tests sharing the process never connect to the same station.
 */
using System;
using System.Threading;
using mscl;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    /// <summary>
    /// Plays the CAO engine against base stations declared through the MSCL stand-in.
    /// </summary>
    internal static class Engine
    {
        /// <summary>
        /// Last number handed out; Interlocked keeps the numbers unique when tests run in parallel.
        /// </summary>
        private static int lastStation;

        /// <summary>
        /// Declares a base station with nodes 1 and 2 (channels 1 to 3) at an address that no other test uses.
        /// </summary>
        public static SimulatedBaseStation Station(bool serial = false)
        {
            int n = Interlocked.Increment(ref lastStation);
            return new SimulatedBaseStation(serial ? "COM" + n : "127.0.1." + n + ":5000")
            {
                Serial = "BS-" + n,
                Name = "Station " + n,
                Model = WirelessModels.BaseModel.base_wsdaBase_101_analog,
                FirmwareVersion = new mscl.Version(5, 1, n),
                CommProtocol = (WirelessTypes.CommProtocol)1,
                Nodes = { Node(1), Node(2) },
            };
        }

        private static SimulatedNode Node(uint address)
        {
            return new SimulatedNode(address)
            {
                Serial = "SN-" + address,
                Name = "Node " + address,
                Model = (WirelessModels.NodeModel)63104,
                FirmwareVersion = new mscl.Version(12, 4, (int)address),
                CommProtocol = (WirelessTypes.CommProtocol)1,
                ActiveChannels = new ChannelMask(0x7),
            };
        }

        /// <summary>
        /// The Conn option of the station: com:N or tcp:IP:port.
        /// </summary>
        public static string Conn(SimulatedBaseStation station)
        {
            return station.Address.StartsWith("COM") ? "Conn=com:" + station.Address.Substring(3) : "Conn=tcp:" + station.Address;
        }

        public static CaoManagedProvController Connect(SimulatedBaseStation station, string options = "")
        {
            CaoManagedProvController controller = new CaoManagedProvController();
            controller.Connect("", Conn(station) + options);
            return controller;
        }

        public static int HResult(Action call)
        {
            // Fails the test if call does not throw; otherwise gives the HResult of whatever it
            // threw.
            return Assert.ThrowsAny<Exception>(call).HResult;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            // Polls every 10 ms for up to about 5 seconds. The condition is checked before the
            // deadline, so a condition met at the last poll still passes.
            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
