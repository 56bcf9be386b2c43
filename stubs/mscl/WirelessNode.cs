// Stand-in for MSCL (LORD MicroStrain), which no registry serves: a wireless node and the synchronized sampling
// network, acting on the simulated nodes declared in Simulation.cs.
using System;
using System.Collections.Generic;

namespace mscl
{
    /// <summary>
    /// The answer to a ping.
    /// </summary>
    public class PingResponse
    {
        private readonly bool answered;

        public PingResponse(bool answered)
        {
            this.answered = answered;
        }

        public bool success()
        {
            return this.answered;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The settings to write to a node; only those that were set are written.
    /// </summary>
    public class WirelessNodeConfig
    {
        private WirelessTypes.WirelessSampleRate? rate;
        private WirelessTypes.DataCollectionMethod? method;
        private WirelessTypes.SamplingMode? mode;

        public void sampleRate(WirelessTypes.WirelessSampleRate sampleRate)
        {
            this.rate = sampleRate;
        }

        public void dataCollectionMethod(WirelessTypes.DataCollectionMethod collectionMethod)
        {
            this.method = collectionMethod;
        }

        public void samplingMode(WirelessTypes.SamplingMode samplingMode)
        {
            this.mode = samplingMode;
        }

        internal void ApplyTo(SimulatedNode node)
        {
            if (this.rate.HasValue && !SyncSamplingNetwork.SamplesPerSecond.ContainsKey(this.rate.Value))
            {
                throw new ArgumentException("The node has no sample rate " + this.rate.Value + ".");
            }
            node.SampleRate = this.rate ?? node.SampleRate;
            node.CollectionMethod = this.method ?? node.CollectionMethod;
            node.SamplingMode = this.mode ?? node.SamplingMode;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The wireless node at an address, reached through a base station.
    /// </summary>
    public class WirelessNode
    {
        private readonly uint address;
        private readonly BaseStation station;

        public WirelessNode(uint nodeAddress, BaseStation basestation)
        {
            this.address = nodeAddress;
            this.station = basestation;
        }

        internal uint Address
        {
            get { return this.address; }
        }

        /// <summary>
        /// The declared node, or null.
        /// </summary>
        internal SimulatedNode Find()
        {
            return this.station.ping() ? this.station.Answering().Nodes.Find(node => node.Address == this.address) : null;
        }

        /// <summary>
        /// The node, if it answers; throws as a node that doesn't.
        /// </summary>
        internal SimulatedNode Answering()
        {
            SimulatedNode node = this.Find();
            if (node == null)
            {
                throw new TimeoutException("The node " + this.address + " doesn't answer.");
            }
            return node;
        }

        public string serial() { return this.Answering().Serial; }

        public string name() { return this.Answering().Name; }

        public WirelessModels.NodeModel model() { return this.Answering().Model; }

        public Version firmwareVersion() { return this.Answering().FirmwareVersion; }

        public WirelessTypes.CommProtocol communicationProtocol() { return this.Answering().CommProtocol; }

        public ChannelMask getActiveChannels() { return this.Answering().ActiveChannels; }

        public WirelessTypes.WirelessSampleRate getSampleRate() { return this.Answering().SampleRate; }

        /// <summary>
        /// The last state heard from the node; unknown for a node that never answered.
        /// </summary>
        public DeviceState lastDeviceState()
        {
            SimulatedNode node = this.Find();
            return node == null ? DeviceState.UNKNOWN : node.State;
        }

        public PingResponse ping()
        {
            return new PingResponse(this.Find() != null);
        }

        public SetToIdleStatus setToIdle()
        {
            this.Answering().State = DeviceState.deviceState_idle;
            return new SetToIdleStatus();
        }

        public void applyConfig(WirelessNodeConfig config)
        {
            config.ApplyTo(this.Answering());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The nodes that sample together in sync, and the share of the radio bandwidth that they take.
    /// </summary>
    public class SyncSamplingNetwork
    {
        /// <summary>
        /// The samples that the network carries in a second at 100 %.
        /// </summary>
        private const double CAPACITY = 1000;

        /// <summary>
        /// The samples per second of each sample rate that this stand-in defines.
        /// </summary>
        internal static readonly Dictionary<WirelessTypes.WirelessSampleRate, double> SamplesPerSecond = new Dictionary<WirelessTypes.WirelessSampleRate, double>
        {
            { WirelessTypes.WirelessSampleRate.SMPL_1_Minute, 1.0 / 60 },
            { WirelessTypes.WirelessSampleRate.sampleRate_1Hz, 1 },
            { WirelessTypes.WirelessSampleRate.sampleRate_32Hz, 32 },
            { WirelessTypes.WirelessSampleRate.sampleRate_256Hz, 256 },
        };

        private readonly List<WirelessNode> nodes = new List<WirelessNode>();
        private float percent;

        public SyncSamplingNetwork(BaseStation networkBaseStation)
        {
        }

        public void addNode(WirelessNode node)
        {
            this.nodes.Add(node);
        }

        public void removeNode(uint nodeAddress)
        {
            this.nodes.RemoveAll(node => node.Address == nodeAddress);
        }

        /// <summary>
        /// Computes the bandwidth again from each node's sample rate and number of active channels.
        /// </summary>
        public void refresh()
        {
            double samples = 0;
            foreach (WirelessNode node in this.nodes)
            {
                SimulatedNode device = node.Answering();
                for (byte channel = 1; channel <= ChannelMask.MAX_CHANNELS; channel++)
                {
                    samples += device.ActiveChannels.enabled(channel) ? SamplesPerSecond[device.SampleRate] : 0;
                }
            }
            this.percent = (float)(samples * 100 / CAPACITY);
        }

        public float percentBandwidth()
        {
            return this.percent;
        }

        public bool ok()
        {
            return this.percent <= 100;
        }

        /// <summary>
        /// Writes the network's settings to its nodes; the simulated nodes took them at applyConfig.
        /// </summary>
        public void applyConfiguration()
        {
        }

        public void startSampling()
        {
            foreach (WirelessNode node in this.nodes)
            {
                node.Answering().State = DeviceState.deviceState_sampling;
            }
        }
    }
}
