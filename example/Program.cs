// The README's example: it plays the CAO engine, which these machines lack, against devices declared
// through the MSCL stand-in (stubs/mscl), and prints what the provider answers.
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using CaoProvLORDWirelessMSCL;
using mscl;
using ORiN2.ManagedCaoProvBase;

namespace Example
{
    internal static class Program
    {
        /// <summary>
        /// Main declares the simulated network and queues node 101's sweeps before Connect, then
        /// calls the provider in the order that a client would. The order matters: both extensions
        /// exist before SyncStartSampling is executed, and sampling is started before the sleep and
        /// the reads of the node's values.
        /// </summary>
        private static void Main()
        {
            // A base station at 127.0.0.1:5000 with two wireless nodes, and the sweeps that node 101 sends once sampling.
            SimulatedBaseStation station = new SimulatedBaseStation("127.0.0.1:5000")
            {
                Serial = "BS-0001",
                Name = "Lab base station",
                Model = WirelessModels.BaseModel.base_wsdaBase_101_analog,
                FirmwareVersion = new mscl.Version(5, 1, 2),
                CommProtocol = WirelessTypes.CommProtocol.commProtocol_lxrs,
                Nodes = { Node(101, "Node A"), Node(102, "Node B") },
            };
            // The start is a fixed time, so the three sweeps are stamped start, start + 1 s and
            // start + 2 s.
            DateTime start = new DateTime(2026, 12, 1, 9, 0, 0);
            for (int i = 0; i < 3; i++)
            {
                // For i = 2 the sweep carries 22.5 on channel 1, 0.5 on channel 2 and 3.1 for
                // battery voltage. Id 0 marks plain channel data, while the battery point has
                // channel 0 and a diagnostic id.
                station.Queue(new DataSweep(101, new Timestamp(start.AddSeconds(i)), new ChannelData
                {
                    new WirelessDataPoint(0, 1, 20.5f + i),
                    new WirelessDataPoint(0, 2, 0.25 * i),
                    new WirelessDataPoint(WirelessChannel.ChannelId.DIAGNOSTIC_BATTERY_VOLTAGE, 0, 3.3f - 0.1f * i),
                }));
            }

            // What the CAO engine does when a client connects, adds its objects and calls them.
            CaoManagedProvController controller = new CaoManagedProvController();
            controller.Connect("LORD", "Conn=tcp:127.0.0.1:5000, Timeout=500");
            Print("Controller VariableNames", controller.get_VariableNames(""));
            // The returned object is cast to string[], and the cast throws if get_VariableNames
            // gives any other type.
            foreach (string name in (string[])controller.get_VariableNames(""))
            {
                Print("Controller " + name, controller.AddVariable(name, "").Value);
            }
            CaoManagedProvExtensionBase nodeA = controller.AddExtension("NodeA", "AddressNo=101");
            // AddressNo 101 and 102 must match declared nodes, or the node calls throw a
            // TimeoutException. Sampling=116 is WirelessSampleRate.sampleRate_1Hz. If node 102
            // alone samples at 1 Hz with channels 1 and 2, refresh counts 2 samples per second,
            // which is 2 × 100 / 1000 = 0.2 % bandwidth.
            CaoManagedProvExtensionBase nodeB = controller.AddExtension("NodeB", "AddressNo=102, Sampling=116");
            CaoManagedProvVariableBase channel1 = nodeA.AddVariable("COLLECTDATA1", "ChannelNo=1");
            Print("NodeA GetActiveChannels", nodeA.Execute("GetActiveChannels", null));
            Print("NodeB Ping", nodeB.Execute("Ping", null));
            Print("NodeB EntrySampling", nodeB.Execute("EntrySampling", null));
            Print("Controller SyncStartSampling", controller.Execute("SyncStartSampling", null));
            Print("Controller @NETWORKCAPACITY", controller.AddVariable("@NETWORKCAPACITY", "").Value);

            Thread.Sleep(500); // the collection task takes the sweeps that the sampling nodes send
            // Only the names that start with "@" are added here. The COLLECTDATA1 variable was
            // added earlier with its ChannelNo and is read below.
            foreach (string name in ((string[])nodeA.get_VariableNames("")).Where(name => name.StartsWith("@")))
            {
                Print("NodeA " + name, nodeA.AddVariable(name, "").Value);
            }
            Print("NodeA COLLECTDATA1 (ChannelNo=1)", channel1.Value);
            Print("NodeB SettoIdle", nodeB.Execute("SettoIdle", null));
            Print("Controller BroadcastSettoIdle", controller.Execute("BroadcastSettoIdle", null));

            // The extensions are disposed before the controller disconnects. Disconnecting clears
            // the connection's station, after which station calls throw.
            nodeA.Dispose();
            nodeB.Dispose();
            controller.Disconnect();
            Console.WriteLine("Disconnected.");
        }

        private static SimulatedNode Node(uint address, string name)
        {
            return new SimulatedNode(address)
            {
                Serial = "SN-" + address,
                Name = name,
                Model = (WirelessModels.NodeModel)63104,
                FirmwareVersion = new mscl.Version(12, 4, 0),
                CommProtocol = WirelessTypes.CommProtocol.commProtocol_lxrs,
                ActiveChannels = new ChannelMask(0x3), // channels 1 and 2
            };
        }

        private static void Print(string label, object value)
        {
            Console.WriteLine("{0} = {1}", label, Format(value));
        }

        /// <summary>
        /// Format works recursively, so nested collections print as nested brackets, and a null
        /// element prints as "null". A string is kept whole even though it is IEnumerable of char;
        /// for example, string[] { "a", "b" } prints as "[a, b]".
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }
            return value.ToString();
        }
    }
}
