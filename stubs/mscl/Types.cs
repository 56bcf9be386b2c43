// Stand-in for MSCL (LORD MicroStrain), which no registry serves: the enumerations that the provider names.
namespace mscl
{
    /// <summary>
    /// The kind of a value.
    /// </summary>
    public enum ValueType
    {
        _WT_BOOL,
        _WT_BYTES,
        _WT_CHANNEL_MASK,
        _WT_DOUBLE,
        _WT_FLOAT,
        _WT_INT8,
        _WT_INT16,
        _WT_INT32,
        _WT_MATRIX,
        _WT_RF_SWEEP,
        _WT_STRING,
        _WT_STRUCTURAL_HEALTH,
        _WT_TIMESTAMP,
        _WT_UINT8,
        _WT_UINT16,
        _WT_UINT32,
        _WT_VECTOR,
    }

    /// <summary>
    /// The state of a wireless node.
    /// </summary>
    public enum DeviceState
    {
        deviceState_idle = 0,
        deviceState_sampling = 1,
        UNKNOWN = 999,
    }

    public static class WirelessTypes
    {
        /// <summary>
        /// In this stub CommProtocol has only lxrs, while MSCL also defines lxrsPlus.
        /// </summary>
        public enum CommProtocol
        {
            commProtocol_lxrs = 0,
        }

        /// <summary>
        /// The sample rates that this stand-in defines; SyncSamplingNetwork gives each its samples per second.
        /// </summary>
        public enum WirelessSampleRate
        {
            SMPL_1_Minute = 1,
            sampleRate_256Hz = 108,
            sampleRate_32Hz = 111,
            sampleRate_1Hz = 116,
        }

        public enum DataCollectionMethod
        {
            collectionMethod_transmitOnly = 1,
        }

        public enum SamplingMode
        {
            samplingMode_sync = 1,
        }
    }

    public static class WirelessModels
    {
        public enum BaseModel
        {
            base_wsdaBase_101_analog = 1,
        }

        /// <summary>
        /// In this stub NodeModel has no members, unlike MSCL, which names its node models. A node
        /// model here is therefore only a number cast to the enum.
        /// </summary>
        public enum NodeModel
        {
        }
    }

    public static class WirelessChannel
    {
        /// <summary>
        /// The id of a data point; 0 for plain channel data.
        /// </summary>
        public enum ChannelId
        {
            DEVICE_TEMPERATURE = 1,
            DEVICE_VOLTAGE,
            RSSI,
            BITS_TRANSFERRED,
            PACKETS_TRANSFERRED,
            DATALOG_PERCENT_USED,
            NEXT_RECORD_SEQ_NUM,
            DATA_SENTWINDOW,
            PACKETS_RECEIVED,
            DATA_RESTS,
            RECORD_REQUESTS,
            CPUTIME,
            MAIN_LOOP_TIME,
            IDLETIME,
            HARVESTER_VOLTAGE,
            DEVICE_STATUS,
            SYNC_STATUS_FLAG,
            SWEEP_ERRORS,
            SMALL_PACKET_COUNT,
            SYNC_RECEPTION_QUALITY,
            DIAGNOSTIC_RX_TIMESTAMP,
            DIAGNOSTIC_FIRST_TX_TIME,
            DIAGNOSTIC_RECENT_TX_TIME,
            DIAGNOSTIC_ORIGINAL_MAC_BASE_ID,
            DIAGNOSTIC_ORIGINAL_BAND,
            DIAGNOSTIC_RECENT_MAC_BASE_ID,
            DIAGNOSTIC_RECENT_BAND,
            DIAGNOSTIC_RECENT_TX_POWER,
            DIAGNOSTIC_ORIGINAL_TX_POWER,
            DIAGNOSTIC_POWER_SAVE_TIME,
            DIAGNOSTIC_UPTIME_TIME,
            DIAGNOSTIC_DUTY_CYCLE,
            DIAGNOSTIC_TOTAL_PACKETS_RECEIVED,
            DIAGNOSTIC_TOTAL_PACKETS_TRANSMITTED,
            DIAGNOSTIC_TOTAL_LOST_PACKETS,
            DIAGNOSTIC_TOTAL_RECOVERED_PACKETS,
            DIAGNOSTIC_DELIVERY_DELAY,
            DIAGNOSTIC_TEMPERATURE,
            DIAGNOSTIC_BATTERY_VOLTAGE,
            DIAGNOSTIC_SUPPLY_VOLTAGE,
        }
    }
}
