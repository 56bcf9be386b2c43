/*
 * Tests node extensions added to a controller that is connected to a simulated base station. They
 * cover how node options become an address and a sample rate, which commands and variables reach
 * the node, and how releasing a node frees its place. Each test connects through Engine, adds
 * nodes with AddExtension and ends with Disconnect. Failures are checked by passing the call in a
 * lambda to Engine.HResult and comparing the code it returns.
 */
using System.Collections.Generic;
using mscl;
using ORiN2.ManagedCaoProvBase;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    public class NodeTests
    {
        [Fact]
        public void AddNode_JoinsSyncSamplingAtItsSampleRate()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            // Sampling is given as the plain number 111, and the test expects it to read back as
            // the 32 Hz rate. The node should also report that it has entered sampling, and the
            // controller's network capacity should rise above zero.
            CaoManagedProvExtensionBase node = controller.AddExtension("Node1", "AddressNo=1, Sampling=111");

            Assert.Equal(true, node.AddVariable("@ENTRY", "").Value);
            Assert.Equal(WirelessTypes.WirelessSampleRate.sampleRate_32Hz, node.AddVariable("@SAMPLING", "").Value);
            Assert.True((float)controller.AddVariable("@NETWORKCAPACITY", "").Value > 0);
            controller.Disconnect();
        }

        [Fact]
        public void AddNode_RefusesBadOptionsAndANodeAddedTwice()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            controller.AddExtension("Node1", "AddressNo=1");

            // Four bad inputs each give their own code: no AddressNo, an address that is not a
            // number, an address already taken, and a Sampling value that is not a number.
            Assert.Equal(unchecked((int)0x80111021), Engine.HResult(() => controller.AddExtension("Node", "")));
            Assert.Equal(unchecked((int)0x80111022), Engine.HResult(() => controller.AddExtension("Node", "AddressNo=one")));
            // The name "Node" is new but address 1 already belongs to Node1, so the clash is found
            // by address rather than by name.
            Assert.Equal(unchecked((int)0x80111023), Engine.HResult(() => controller.AddExtension("Node", "AddressNo=1")));
            Assert.Equal(unchecked((int)0x80111024), Engine.HResult(() => controller.AddExtension("Node", "AddressNo=2, Sampling=fast")));
            controller.Disconnect();
        }

        [Fact]
        public void Commands_ReachTheNode()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station(), ", IsBroadcastSetToIdle=0");
            CaoManagedProvExtensionBase node = controller.AddExtension("Node1", "AddressNo=1");
            // Node9 is the address with no answering device, and the test expects its Ping and
            // @ENTRY to return false rather than raise an error.
            CaoManagedProvExtensionBase absent = controller.AddExtension("Node9", "AddressNo=9");

            Assert.Equal((ushort)DeviceState.deviceState_idle, node.Execute("SettoIdle", null));
            Assert.Equal(true, node.Execute("Ping", null));
            // Command names appear in mixed case, such as "SettoIdle" and "PING", and the test
            // expects them all to be accepted.
            Assert.Equal(false, absent.Execute("PING", null));
            Assert.Equal(new List<byte> { 1, 2, 3 }, node.Execute("GetActiveChannels", null));
            Assert.Equal(true, node.Execute("EntrySampling", null));
            Assert.Equal(false, absent.AddVariable("@ENTRY", "").Value);
            // StartSampling fails with its own code even after EntrySampling succeeded.
            Assert.Equal(unchecked((int)0x80112004), Engine.HResult(() => node.Execute("StartSampling", null)));
            controller.Disconnect();
        }

        [Fact]
        public void Variables_GiveTheNode()
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station);
            CaoManagedProvExtensionBase node = controller.AddExtension("Node2", "AddressNo=2");
            // The node's variables are compared against the second simulated node, which the test
            // pairs with AddressNo=2.
            SimulatedNode device = station.Nodes[1];

            // The expected names are checked as an exact ordered list, ending with the
            // COLLECTDATA<??> pattern entry.
            Assert.Equal(
                new[] { "@COMMPROTOCOL", "@SERIALNO", "@CLOUD_NAME", "@FIRMWARE_VERSION", "@MODEL", "@SAMPLING", "@DIAGNOSTIC_INFO", "@LASTSTATUS", "@ENTRY", "COLLECTDATA<??>" },
                (string[])node.get_VariableNames(""));
            Assert.Equal((byte)1, node.AddVariable("@COMMPROTOCOL", "").Value);
            Assert.Equal(device.Serial, node.AddVariable("@SERIALNO", "").Value);
            Assert.Equal(device.Name, node.AddVariable("@CLOUD_NAME", "").Value);
            Assert.Equal(device.FirmwareVersion.ToString(), node.AddVariable("@FIRMWARE_VERSION", "").Value);
            Assert.Equal("63104", node.AddVariable("@MODEL", "").Value);
            Assert.Equal(WirelessTypes.WirelessSampleRate.sampleRate_1Hz, node.AddVariable("@SAMPLING", "").Value);
            // @DIAGNOSTIC_INFO is expected to read as null for this node.
            Assert.Null(node.AddVariable("@DIAGNOSTIC_INFO", "").Value);
            Assert.Equal(DeviceState.deviceState_idle, node.AddVariable("@LASTSTATUS", "").Value);
            Assert.Equal(true, node.AddVariable("@ENTRY", "").Value);
            // Names outside the listed set, including @RSSI and a bare DATA, are refused with the
            // same code.
            Assert.Equal(unchecked((int)0x80112011), Engine.HResult(() => node.AddVariable("@RSSI", "")));
            Assert.Equal(unchecked((int)0x80112011), Engine.HResult(() => node.AddVariable("DATA", "")));
            controller.Disconnect();
        }

        [Fact]
        public void Sampling_WritesAWholeNumberRate()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            CaoManagedProvVariableBase sampling = controller.AddExtension("Node1", "AddressNo=1").AddVariable("@SAMPLING", "");

            // A string of digits is accepted and read back as the rate enum. A fraction and a
            // whole number too large for a rate each fail with a different code.
            sampling.Value = "111";
            Assert.Equal(WirelessTypes.WirelessSampleRate.sampleRate_32Hz, sampling.Value);
            Assert.Equal(unchecked((int)0x80070057), Engine.HResult(() => sampling.Value = 1.5));
            Assert.Equal(unchecked((int)0x80113001), Engine.HResult(() => sampling.Value = uint.MaxValue));
            controller.Disconnect();
        }

        [Fact]
        public void Release_LeavesSyncSamplingAndTheNodeList()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            CaoManagedProvExtensionBase node = controller.AddExtension("Node1", "AddressNo=1");

            // After Dispose the capacity drops to exactly 0 and the node feature list is empty.
            // The same name and address can then be added again without the duplicate error.
            node.Dispose();

            Assert.Equal(0f, controller.AddVariable("@NETWORKCAPACITY", "").Value);
            Assert.Empty(controller.BaseStationFeature.WirelessNodeFeatureManager);
            controller.AddExtension("Node1", "AddressNo=1");
            controller.Disconnect();
        }
    }
}
