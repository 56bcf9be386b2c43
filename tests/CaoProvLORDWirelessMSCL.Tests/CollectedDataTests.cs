/*
 * Checks how sweeps queued on a simulated base station reach COLLECTDATA variables after
 * SyncStartSampling. Each node's points land on the variable for their channel, and reading a
 * variable hands over its timestamps and values once, then gives null. Every value kind comes out
 * as plain .NET values. It also checks the refusals when a COLLECTDATA variable is added, and that
 * FireOnMessageEx passes a message on to the host's OnMessage. The data tests poll the per-channel
 * store through Channel until the awaited sweep has been taken in, rather than reading straight
 * after Execute.
 */
using System;
using System.Collections.Generic;
using mscl;
using ORiN2.ManagedCaoProvBase;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    public class CollectedDataTests
    {
        /// <summary>
        /// Fixed base time for every sweep; the expected strings in the first test are this time
        /// and one second later, in the seven-digit fraction format the provider reports.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 9, 0, 0);

        /// <summary>
        /// Builds one sweep from the node at address, stamped second seconds after Start, carrying
        /// the given points in order.
        /// </summary>
        private static DataSweep Sweep(uint address, int second, params WirelessDataPoint[] points)
        {
            ChannelData data = new ChannelData();
            data.AddRange(points);
            return new DataSweep(address, new Timestamp(Start.AddSeconds(second)), data);
        }

        /// <summary>
        /// Reaches the stored data for one channel of a node extension; the tests count its
        /// timestamps to know when a sweep has been taken in.
        /// </summary>
        private static ChannelDataInfo Channel(CaoManagedProvExtensionBase node, byte number)
        {
            return ((CaoManagedProvExtension)node).WirelessNodeFeature.ChannelDataManager[number];
        }

        [Fact]
        public void CollectData_GivesTheChannelsSweepsOnceInOrder()
        {
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station);
            CaoManagedProvExtensionBase node1 = controller.AddExtension("Node1", "AddressNo=1");
            CaoManagedProvExtensionBase node2 = controller.AddExtension("Node2", "AddressNo=2");
            CaoManagedProvVariableBase channel1 = node1.AddVariable("COLLECTDATA1", "ChannelNo=1");
            node1.AddVariable("COLLECTDATA2", "ChannelNo=2");
            node2.AddVariable("COLLECTDATA1", "ChannelNo=1");
            // Three sweeps: node 1 at 0 s with channels 1 and 2, node 2 at 0 s with channel 1, and
            // node 1 at 1 s with channel 1 plus a diagnostic temperature point that is also
            // numbered 1.
            station.Queue(
                Sweep(1, 0, new WirelessDataPoint(0, 1, 1.5f), new WirelessDataPoint(0, 2, 9f)),
                Sweep(2, 0, new WirelessDataPoint(0, 1, 7f)),
                Sweep(1, 1, new WirelessDataPoint(0, 1, 2.5f), new WirelessDataPoint(WirelessChannel.ChannelId.DIAGNOSTIC_TEMPERATURE, 1, 21.5f)));

            controller.Execute("SyncStartSampling", null);
            // Node 1 channel 1 having two timestamps means the last sweep has been stored.
            Engine.WaitUntil(() => Channel(node1, 1).GetTimestampsCount() == 2);

            // The value is a pair of timestamp strings and values; node 1 channel 1 holds only 1.5
            // and 2.5, so neither node 2's sweep nor the diagnostic point leaked into it.
            object[] data = (object[])channel1.Value;
            Assert.Equal(new[] { "2026-12-01 09:00:00.0000000", "2026-12-01 09:00:01.0000000" }, data[0]);
            Assert.Equal(new object[] { 1.5f, 2.5f }, data[1]);
            // A second read gives null, since the first read took the stored data.
            Assert.Null(channel1.Value);
            // The diagnostic point goes to @DIAGNOSTIC_INFO instead.
            Assert.Contains(21.5f, (object[])node1.AddVariable("@DIAGNOSTIC_INFO", "").Value);
            controller.Disconnect();
        }

        [Fact]
        public void CollectData_TurnsEveryValueKindIntoPlainValues()
        {
            // One bin from 0 to 10 with a count of 4, expected below as a list of start, end and
            // count.
            Histogram histogram = new Histogram(new Bins { new Bin(new Value(0.0), new Value(10.0), new Value(4u)) });
            object[] values =
            {
                true, new Bytes { 1, 2 }, new ChannelMask(0x5), 1.5, 2.5f, (sbyte)-3, (short)-300, -70000,
                new Matrix(new double[,] { { 1, 2 }, { 3, 4 } }), new Matrix(new ushort[,] { { 5 } }),
                new RfSweep { { 2405, -40 } }, "text",
                new StructuralHealth(10f, 20f, 0.5f, new SampleRate((SampleRate.RateType)1, 60), histogram),
                new Timestamp(Start), (byte)200, (ushort)60000, 4000000000u,
                new Vector(new float[] { 1.5f, 2.5f }), new Vector(new byte[] { 7 }),
            };
            // Paired by index with values. For example, ChannelMask(0x5) has bits 0 and 2 set and
            // comes out as channels 1 and 3, a Matrix comes out as one list per row, and a
            // Timestamp as its formatted string.
            object[] expected =
            {
                true, new byte[] { 1, 2 }, new List<ulong> { 1, 3 }, 1.5, 2.5f, (sbyte)-3, (short)-300, -70000,
                new object[] { new List<double> { 1, 2 }, new List<double> { 3, 4 } }, new object[] { new List<ushort> { 5 } },
                new List<object> { new object[] { 2405u, (short)-40 } }, "text",
                new List<object> { 10f, 20f, 0.5f, new List<uint> { 1, 60 }, new List<object> { new List<object> { 0.0, 10.0, 4u } } },
                "2026-12-01 09:00:00.0000000", (byte)200, (ushort)60000, 4000000000u,
                new float[] { 1.5f, 2.5f }, new byte[] { 7 },
            };
            SimulatedBaseStation station = Engine.Station();
            CaoManagedProvController controller = Engine.Connect(station);
            CaoManagedProvExtensionBase node = controller.AddExtension("Node1", "AddressNo=1");
            List<WirelessDataPoint> points = new List<WirelessDataPoint>();
            List<CaoManagedProvVariableBase> channels = new List<CaoManagedProvVariableBase>();
            // Each value goes on its own channel, numbered from 1 in the order of values, with a
            // matching COLLECTDATA variable.
            for (byte number = 1; number <= values.Length; number++)
            {
                points.Add(new WirelessDataPoint(0, number, values[number - 1]));
                channels.Add(node.AddVariable("COLLECTDATA" + number, "ChannelNo=" + number));
            }
            station.Queue(Sweep(1, 0, points.ToArray()));

            controller.Execute("SyncStartSampling", null);
            // All points come in one sweep, so one timestamp on the last channel is the signal to
            // read.
            Engine.WaitUntil(() => Channel(node, (byte)values.Length).GetTimestampsCount() == 1);

            for (int i = 0; i < values.Length; i++)
            {
                // Element 1 of each value holds the values, and its index 0 is the single sample.
                Assert.Equal(expected[i], ((object[])((object[])channels[i].Value)[1])[0]);
            }
            controller.Disconnect();
        }

        [Fact]
        public void CollectData_RefusesAMissingBadOrTakenChannelNo()
        {
            CaoManagedProvController controller = Engine.Connect(Engine.Station());
            CaoManagedProvExtensionBase node = controller.AddExtension("Node1", "AddressNo=1");
            node.AddVariable("COLLECTDATA1", "ChannelNo=1");

            // Three refusals, each with its own HResult: no ChannelNo, a number one past the byte
            // range, and the channel already taken just above.
            Assert.Equal(unchecked((int)0x80112012), Engine.HResult(() => node.AddVariable("COLLECTDATA", "")));
            Assert.Equal(unchecked((int)0x80112013), Engine.HResult(() => node.AddVariable("COLLECTDATA", "ChannelNo=256")));
            Assert.Equal(unchecked((int)0x80112014), Engine.HResult(() => node.AddVariable("COLLECTDATA", "ChannelNo=1")));
            controller.Disconnect();
        }

        [Fact]
        public void FireOnMessageEx_RaisesTheHostsOnMessage()
        {
            // No Connect is needed here. The message reaches the handler, and its value arrives as
            // the same array object.
            CaoManagedProvController controller = new CaoManagedProvController();
            CaoManagedProvMessageBase received = null;
            controller.OnMessage += message => received = (CaoManagedProvMessageBase)message;
            object[] data = { 1u, (byte)2, new object[] { new[] { "t" }, new object[] { 1.5f } } };

            controller.FireOnMessageEx(new CaoManagedProvMessage(0, data, DateTime.Now));

            Assert.Equal(0, received.Number);
            Assert.Same(data, received.Value);
        }
    }
}
