/*
 * Drives the controller against simulated base stations to check connecting, disconnecting,
 * station variables and commands. Connecting pings the station and, unless IsBroadcastSetToIdle is
 * 0 or false, sets its nodes idle; a station stays taken until Disconnect frees it. Commands act
 * only on nodes joined with AddExtension and report one state per node, 1 for sampling and 0 for
 * idle. They wait up to the Timeout for a node that changes late. Bad options, unknown names and a
 * network over its bandwidth each surface as a distinct HResult.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using mscl;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    public class ControllerTests
    {
        /// <summary>
        /// Both the default options and IsBroadcastSetToIdle=1 set every declared node idle, over
        /// TCP and over COM.
        /// </summary>
        [Theory]
        [InlineData(false, "")]
        [InlineData(true, ", IsBroadcastSetToIdle=1")]
        public void Connect_PingsTheStationAndSetsItsNodesIdle(bool serial, string options)
        {
            SimulatedBaseStation station = Engine.Station(serial);
            CaoManagedProvController controller = Engine.Connect(station, options);

            Assert.True(controller.BaseStationFeature.MSCLBaseStation.ping());
            Assert.All(station.Nodes, node => Assert.Equal(DeviceState.deviceState_idle, node.State));
            controller.Disconnect();
        }

        /// <summary>
        /// With idling turned off by 0 or false, the nodes keep the UNKNOWN state.
        /// </summary>
        [Theory]
        [InlineData(", IsBroadcastSetToIdle=0")]
        [InlineData(", IsBroadcastSetToIdle=false")]
        public void Connect_LeavesTheNodesAloneWhenNotAskedToIdle(string options)
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station, options);

            Assert.All(station.Nodes, node => Assert.Equal(DeviceState.UNKNOWN, node.State));
            controller.Disconnect();
        }

        [Fact]
        public void Connect_OverComWithABaudRate()
        {
            SimulatedBaseStation station = Engine.Station(true);
            CaoManagedProvController controller = new CaoManagedProvController();
            // Appending a baud rate to the com form, as in Conn=com:3:115200, still reaches the
            // station.
            controller.Connect("", Engine.Conn(station) + ":115200");

            Assert.Equal(station.Serial, controller.AddVariable("@SERIALNO", "").Value);
            controller.Disconnect();
        }

        [Theory]
        [InlineData("", 0x80110001)]
        [InlineData("Conn=udp:127.0.0.1:5000", 0x80110001)]
        [InlineData("Conn=tcp:127.0.0.1:5000, Timeout=0", 0x80110002)]
        [InlineData("Conn=tcp:127.0.0.1:5000, Timeout=70000", 0x80110002)]
        [InlineData("Conn=com:1, DataCollectionCycle=0", 0x80110003)]
        [InlineData("Conn=com:1, DataCollectionCycle=30001", 0x80110003)]
        [InlineData("Conn=com:1, DataCollectionCycle=fast", 0x80110003)]
        [InlineData("Conn=com:1, IsBroadcastSetToIdle=2", 0x80110004)]
        [InlineData("Conn=com:1, IsBroadcastSetToIdle=yes", 0x80110004)]
        [InlineData("Conn=tcp:127.0.2.1:5000", 0x80110005)]
        [InlineData("Conn=com:250", 0x80110005)]
        public void Connect_RefusesBadOptionsAndAbsentStations(string option, uint hresult)
        {
            Assert.Equal((int)hresult, Engine.HResult(() => new CaoManagedProvController().Connect("", option)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Connect_RefusesAStationInUse(bool serial)
        {
            SimulatedBaseStation station = Engine.Station(serial);
            // A connect and disconnect first shows the station is usable again after Disconnect.
            Engine.Connect(station).Disconnect();
            CaoManagedProvController first = Engine.Connect(station);
            // Collecting and finalizing here removes anything left from that earlier connection,
            // so the refusal below can only come from first, which still holds the station.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.Equal(unchecked((int)0x80110006), Engine.HResult(() => Engine.Connect(station)));
            first.Disconnect();
        }

        [Fact]
        public async Task Disconnect_SetsTheJoinedNodesIdleAndFreesTheStation()
        {
            SimulatedBaseStation station = Engine.Station();
            // With idling off, the nodes start UNKNOWN; only node 1 joins and samples.
            CaoManagedProvController controller = Engine.Connect(station, ", IsBroadcastSetToIdle=0");
            controller.AddExtension("Node1", "AddressNo=1");
            controller.Execute("SyncStartSampling", null);

            controller.Disconnect();

            // Disconnect sets the joined node idle and leaves node 2 as it was.
            Assert.Equal(DeviceState.deviceState_idle, station.Nodes[0].State);
            Assert.Equal(DeviceState.UNKNOWN, station.Nodes[1].State);
            Assert.Null(controller.BaseStationFeature);
            // Reconnecting succeeds both on this thread and on a separate one once the station is
            // freed.
            Engine.Connect(station).Disconnect();
            await Task.Factory.StartNew(() => Engine.Connect(station).Disconnect(), TaskCreationOptions.LongRunning);
        }

        [Fact]
        public void Variables_GiveTheProviderAndTheStation()
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station);
            System.Version version = typeof(CaoManagedProvController).Assembly.GetName().Version;

            Assert.Equal(
                new[] { "@VERSION", "@MAKER_NAME", "@NETWORKCAPACITY", "@COMMPROTOCOL", "@SERIALNO", "@CLOUD_NAME", "@FIRMWARE_VERSION", "@MODEL" },
                (string[])controller.get_VariableNames(""));
            // The version is the assembly's first three parts, for example 1.2.3 for 1.2.3.4.
            Assert.Equal(version.Major + "." + version.Minor + "." + version.Build, controller.AddVariable("@VERSION", "").Value);
            Assert.Equal("Parker", controller.AddVariable("@MAKER_NAME", "").Value);
            // Zero, since no network has been sampled yet.
            Assert.Equal(0f, controller.AddVariable("@NETWORKCAPACITY", "").Value);
            // Matches the CommProtocol of 1 that Engine gives the station.
            Assert.Equal((byte)1, controller.AddVariable("@COMMPROTOCOL", "").Value);
            Assert.Equal(station.Serial, controller.AddVariable("@SERIALNO", "").Value);
            Assert.Equal(station.Name, controller.AddVariable("@CLOUD_NAME", "").Value);
            Assert.Equal(station.FirmwareVersion.ToString(), controller.AddVariable("@FIRMWARE_VERSION", "").Value);
            Assert.Equal("base_wsdaBase_101_analog", controller.AddVariable("@MODEL", "").Value);
            // A name outside the listed ones is refused.
            Assert.Equal(unchecked((int)0x80111011), Engine.HResult(() => controller.AddVariable("@NODES", "")));
            controller.Disconnect();
        }

        [Fact]
        public void Commands_SetTheJoinedNodesIdleOrSampling()
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station);
            // With no node joined, the command returns null rather than an empty array.
            Assert.Null(controller.Execute("BroadcastSettoIdle", null));
            controller.AddExtension("Node1", "AddressNo=1");
            controller.AddExtension("Node2", "AddressNo=2");

            // One entry per joined node, 1 meaning sampling; the capacity is then above zero
            // because nodes 1 and 2 have three channels each.
            Assert.Equal(new ushort[] { 1, 1 }, controller.Execute("SyncStartSampling", null));
            Assert.True((float)controller.AddVariable("@NETWORKCAPACITY", "").Value > 0);
            // Command names match regardless of case, and 0 means idle.
            Assert.Equal(new ushort[] { 0, 0 }, controller.Execute("BROADCASTSETTOIDLE", null));
            // An unknown command gets its own HResult.
            Assert.Equal(unchecked((int)0x80111003), Engine.HResult(() => controller.Execute("StartSampling", null)));
            controller.Disconnect();
        }

        [Theory]
        [InlineData("SyncStartSampling", (ushort)1)]
        [InlineData("BroadcastSettoIdle", (ushort)0)]
        public async Task Commands_WaitForANodeThatFollowsLate(string command, ushort state)
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station, ", Timeout=2000");
            controller.AddExtension("Node1", "AddressNo=1");
            controller.AddExtension("Node3", "AddressNo=3");
            BaseStation baseStation = controller.BaseStationFeature.MSCLBaseStation;
            // Node 3 is joined before it exists. After 200 ms this task declares it and drives it
            // to the awaited state directly through the mscl network and node classes, so the
            // command must keep waiting for it within the 2000 ms Timeout.
            Task late = Task.Factory.StartNew(() =>
            {
                Thread.Sleep(200);
                station.Nodes.Add(new SimulatedNode(3) { ActiveChannels = new ChannelMask(1) });
                SyncSamplingNetwork network = new SyncSamplingNetwork(baseStation);
                network.addNode(new WirelessNode(3, baseStation));
                if (state == 1) { network.startSampling(); } else { new WirelessNode(3, baseStation).setToIdle(); }
            }, TaskCreationOptions.LongRunning);
            Stopwatch watch = Stopwatch.StartNew();

            // Both nodes report the awaited state, well before the Timeout runs out.
            Assert.Equal(new[] { state, state }, controller.Execute(command, null));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 1500);
            // The task is awaited so that it has finished with the station before Disconnect.
            await late;
            controller.Disconnect();
        }

        [Fact]
        public void SyncStartSampling_RefusesANetworkOverItsBandwidth()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            // Sampling=108 on both nodes pushes the computed capacity above 100, so
            // SyncStartSampling is refused.
            controller.AddExtension("Node1", "AddressNo=1, Sampling=108");
            controller.AddExtension("Node2", "AddressNo=2, Sampling=108");

            Assert.True((float)controller.AddVariable("@NETWORKCAPACITY", "").Value > 100);
            Assert.Equal(unchecked((int)0x80111002), Engine.HResult(() => controller.Execute("SyncStartSampling", null)));
            controller.Disconnect();
        }
    }
}
