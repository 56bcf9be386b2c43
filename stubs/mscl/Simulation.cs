// Stand-in for the devices that MSCL (LORD MicroStrain) talks to: simulated base stations and wireless nodes.
// The example and the tests declare them here; Connection, BaseStation and WirelessNode then act on what was declared.
using System.Collections.Generic;
using System.Linq;

namespace mscl
{
    /// <summary>
    /// A base station, declared at a TCP address "IP:port" or at a serial port "COMn", with its wireless nodes.
    /// </summary>
    public class SimulatedBaseStation
    {
        private static readonly Dictionary<string, SimulatedBaseStation> declared = new Dictionary<string, SimulatedBaseStation>();

        private readonly List<DataSweep> sweeps = new List<DataSweep>();

        public SimulatedBaseStation(string address)
        {
            this.Address = address;
            this.Nodes = new List<SimulatedNode>();
            lock (declared)
            {
                declared[address] = this;
            }
        }

        public string Address { get; private set; }

        public string Serial { get; set; }

        public string Name { get; set; }

        public WirelessModels.BaseModel Model { get; set; }

        public Version FirmwareVersion { get; set; }

        public WirelessTypes.CommProtocol CommProtocol { get; set; }

        public List<SimulatedNode> Nodes { get; private set; }

        /// <summary>
        /// The station declared at the address, or null.
        /// </summary>
        internal static SimulatedBaseStation Find(string address)
        {
            lock (declared)
            {
                SimulatedBaseStation station;
                return declared.TryGetValue(address, out station) ? station : null;
            }
        }

        /// <summary>
        /// The addresses of the stations declared at serial ports.
        /// </summary>
        internal static List<string> SerialPorts()
        {
            lock (declared)
            {
                return declared.Keys.Where(address => address.StartsWith("COM")).ToList();
            }
        }

        /// <summary>
        /// Queues sweeps of the station's nodes; a node sends its sweeps once it is sampling.
        /// </summary>
        public void Queue(params DataSweep[] dataSweeps)
        {
            lock (this.sweeps)
            {
                this.sweeps.AddRange(dataSweeps);
            }
        }

        /// <summary>
        /// Moves the queued sweeps of the sampling nodes into the list, and tells how many it moved.
        /// </summary>
        internal int TakeSweeps(List<DataSweep> into)
        {
            lock (this.sweeps)
            {
                List<DataSweep> sent = this.sweeps.FindAll(sweep => this.Nodes.Exists(
                    node => node.Address == sweep.nodeAddress() && node.State == DeviceState.deviceState_sampling));
                this.sweeps.RemoveAll(sent.Contains);
                into.AddRange(sent);
                return sent.Count;
            }
        }
    }

    /// <summary>
    /// A wireless node under a simulated base station. It begins in an unknown state, at the 1 Hz sample rate.
    /// </summary>
    public class SimulatedNode
    {
        public SimulatedNode(uint address)
        {
            this.Address = address;
            this.State = DeviceState.UNKNOWN;
            this.SampleRate = WirelessTypes.WirelessSampleRate.sampleRate_1Hz;
        }

        public uint Address { get; private set; }

        public string Serial { get; set; }

        public string Name { get; set; }

        public WirelessModels.NodeModel Model { get; set; }

        public Version FirmwareVersion { get; set; }

        public WirelessTypes.CommProtocol CommProtocol { get; set; }

        public ChannelMask ActiveChannels { get; set; }

        public DeviceState State { get; internal set; }

        public WirelessTypes.WirelessSampleRate SampleRate { get; internal set; }

        public WirelessTypes.DataCollectionMethod CollectionMethod { get; internal set; }

        public WirelessTypes.SamplingMode SamplingMode { get; internal set; }
    }
}
