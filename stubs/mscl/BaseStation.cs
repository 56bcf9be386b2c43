// Stand-in for MSCL (LORD MicroStrain), which no registry serves: the connection to a base station and the station,
// acting on the simulated base stations declared in Simulation.cs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace mscl
{
    /// <summary>
    /// A connection to the base station declared at a TCP address or a serial port.
    /// </summary>
    public class Connection
    {
        private Connection(string address)
        {
            this.Station = SimulatedBaseStation.Find(address);
        }

        /// <summary>
        /// The station at the other end; null when none is declared there or the connection has ended.
        /// </summary>
        internal SimulatedBaseStation Station { get; private set; }

        public static Connection TcpIp(string serverAddress, ushort serverPort)
        {
            return new Connection(serverAddress + ":" + serverPort);
        }

        public static Connection Serial(string port)
        {
            return new Connection(port);
        }

        public static Connection Serial(string port, uint baudRate)
        {
            return new Connection(port);
        }

        public void disconnect()
        {
            this.Station = null;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The base stations found on the serial ports, by port name.
    /// </summary>
    public class DeviceList : Dictionary<string, string>
    {
        public void Dispose()
        {
        }
    }

    public static class Devices
    {
        public static DeviceList listBaseStations()
        {
            DeviceList list = new DeviceList();
            foreach (string port in SimulatedBaseStation.SerialPorts())
            {
                list.Add(port, SimulatedBaseStation.Find(port).Serial);
            }
            return list;
        }
    }

    /// <summary>
    /// The answer to a set-to-idle request; the simulated nodes go idle at once.
    /// </summary>
    public class SetToIdleStatus
    {
        public bool complete(uint timeout)
        {
            return true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A base station on a connection.
    /// </summary>
    public class BaseStation
    {
        private readonly Connection stationConnection;

        public BaseStation(Connection connection, uint baseTimeout)
        {
            this.stationConnection = connection;
        }

        /// <summary>
        /// The station, if it answers; throws as a station that doesn't.
        /// </summary>
        internal SimulatedBaseStation Answering()
        {
            SimulatedBaseStation station = this.stationConnection.Station;
            if (station == null)
            {
                throw new TimeoutException("The base station doesn't answer.");
            }
            return station;
        }

        public bool ping()
        {
            return this.stationConnection.Station != null;
        }

        public Connection connection()
        {
            return this.stationConnection;
        }

        public string serial() { return this.Answering().Serial; }

        public string name() { return this.Answering().Name; }

        public WirelessModels.BaseModel model() { return this.Answering().Model; }

        public Version firmwareVersion() { return this.Answering().FirmwareVersion; }

        public WirelessTypes.CommProtocol communicationProtocol() { return this.Answering().CommProtocol; }

        /// <summary>
        /// Sets every node of the station idle.
        /// </summary>
        public SetToIdleStatus broadcastSetToIdle()
        {
            foreach (SimulatedNode node in this.Answering().Nodes)
            {
                node.State = DeviceState.deviceState_idle;
            }
            return new SetToIdleStatus();
        }

        /// <summary>
        /// The sweeps that the sampling nodes sent, waiting up to timeout ms for some.
        /// </summary>
        public DataSweeps getData(uint timeout)
        {
            SimulatedBaseStation station = this.Answering();
            DataSweeps sweeps = new DataSweeps();
            SpinWait.SpinUntil(() => station.TakeSweeps(sweeps) > 0, (int)timeout);
            return sweeps;
        }

        public void Dispose()
        {
        }
    }
}
