/*
 * Wraps one MSCL wireless node at a given address and buffers what it reports. Initialize creates
 * the node on a base station and may apply a sample rate. SetChannelData then splits each received
 * sweep: diagnostic points go into DiagnosticInfoManager, and measurement points go into the
 * per-channel ChannelDataInfo buffers that TryAddChannel registered. GetChannelData,
 * ExtractingChannelDatas and GetDiagnosticInfo hand those values to clients, and each of the two
 * dictionaries is guarded by its own lock object. Dispose returns the node to idle when a
 * configuration was applied, then releases the native node.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using mscl;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeFeature
    {
        #region Property
        /// <summary>
        /// Null until Initialize runs and again after Dispose. The device accessors below
        /// dereference it without a check, so outside that window they throw
        /// NullReferenceException.
        /// </summary>
        public WirelessNode MSCLNode { get; private set; }
        public uint AddressNo { get; private set; }

        /// <summary>
        /// Keyed by channel number. Only channels added through TryAddChannel collect data; points
        /// for any other channel are dropped. Every access in this class after construction takes
        /// collectDataLockObject.
        /// </summary>
        public Dictionary<byte, ChannelDataInfo> ChannelDataManager
        {
            get; private set;
        }

        /// <summary>
        /// Empty until the first diagnostic point arrives; it then holds the preset channel ids
        /// with null values until each one is reported. Every access in this class after
        /// construction takes diagnosticInfoLockObject.
        /// </summary>
        public Dictionary<WirelessChannel.ChannelId, object> DiagnosticInfoManager
        {
            get; private set;
        }
        #endregion

        /// <summary>
        /// Wait limit that SetToIdle passes to SetToIdleStatus.complete. The default of 300 applies
        /// only if Initialize is never called, because Initialize overwrites it.
        /// </summary>
        private uint timeout = 300;
        /// <summary>
        /// Set once a configuration reached the node, either in Initialize or through the out
        /// argument of BasestationFeature.EntrySyncSampling. Dispose idles the node only when this
        /// is true.
        /// </summary>
        private bool isApplyConfig;
        private bool isEntry;
        /// <summary>
        /// Separate locks let diagnostic data and channel data be written and read independently of
        /// each other.
        /// </summary>
        private object diagnosticInfoLockObject = new object();
        private object collectDataLockObject = new object();

        #region Initializ/Create/Release
        public WirelessNodeFeature()
        {
            DiagnosticInfoManager = new Dictionary<WirelessChannel.ChannelId, object>();
            ChannelDataManager = new Dictionary<byte, ChannelDataInfo>();
        }

        /// <summary>
        /// When containsSampleRate is false, no configuration is sent and the node keeps its
        /// current settings. A failing applyConfig propagates its exception but leaves MSCLNode and
        /// AddressNo assigned, so Dispose still releases the node.
        /// </summary>
        public void Initialize(BaseStation baseStation, uint address, uint timeout, bool containsSampleRate, WirelessTypes.WirelessSampleRate sampleRate)
        {
            MSCLNode = new WirelessNode(address, baseStation);
            AddressNo = address;

            this.timeout = timeout;

            if (containsSampleRate)
            {
                WirelessNodeConfig config = new WirelessNodeConfig();
                config.sampleRate(sampleRate);

                // Cleared before the call so that an exception from applyConfig leaves it false.
                // The finally block disposes the native config object either way.
                isApplyConfig = false;
                try
                {
                    MSCLNode.applyConfig(config);
                }
                finally
                {
                    config.Dispose();
                }
                isApplyConfig = true;
            }
        }

        /// <summary>
        /// Errors from going idle are swallowed so the native node is disposed even when the device
        /// cannot be reached. MSCLNode is set to null, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (MSCLNode != null)
            {
                if (isApplyConfig)
                {
                    try
                    {
                        SetToIdle();
                    }
                    catch
                    {
                    }
                }

                MSCLNode.Dispose();
                MSCLNode = null;
            }
        }
        #endregion

        #region General
        /// <summary>
        /// Seeds the twenty tracked diagnostic ids with null values. Dictionary.Add throws on a
        /// duplicate key, which is why SetDiagnosticInfo calls this only while the dictionary is
        /// empty.
        /// </summary>
        void CreateDiagnosticInfo()
        {
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DEVICE_TEMPERATURE, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DEVICE_VOLTAGE, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.RSSI, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.BITS_TRANSFERRED, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.PACKETS_TRANSFERRED, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DATALOG_PERCENT_USED, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.NEXT_RECORD_SEQ_NUM, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DATA_SENTWINDOW, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.PACKETS_RECEIVED, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DATA_RESTS, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.RECORD_REQUESTS, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.CPUTIME, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.MAIN_LOOP_TIME, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.IDLETIME, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.HARVESTER_VOLTAGE, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.DEVICE_STATUS, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.SYNC_STATUS_FLAG, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.SWEEP_ERRORS, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.SMALL_PACKET_COUNT, null);
            DiagnosticInfoManager.Add(WirelessChannel.ChannelId.SYNC_RECEPTION_QUALITY, null);
        }
        /// <summary>
        /// デバイスの最新のステータスを取得します
        /// </summary>
        /// <returns>取得したステータス</returns>
        public DeviceState GetLastStatus()
        {
            return this.MSCLNode.lastDeviceState();
        }
        /// <summary>
        /// ワイヤレスデバイスのシリアル番号を取得
        /// </summary>
        /// <returns>無線ノードを一意に識別できるネットワーク内で一意な値</returns>
        public string GetSerialNo()
        {
            return this.MSCLNode.serial();
        }
        /// <summary>
        /// ワイヤレスデバイスのクラウドネームを取得
        /// </summary>
        /// <returns>ワイヤレスデバイスのクラウドネーム</returns>
        public string GetCloudName()
        {
            return this.MSCLNode.name();
        }
        /// <summary>
        /// ワイヤレスデバイスの通信プロトコルを取得
        /// </summary>
        public WirelessTypes.CommProtocol GetCommProtocol()
        {
            return this.MSCLNode.communicationProtocol();
        }
        /// <summary>
        /// ワイヤレスデバイスのファーム・ウェアバージョンを取得
        /// </summary>
        /// <returns>取得したファーム・ウェアバージョン値</returns>
        public string GetFirmwareVersion()
        {
            // The version object wraps native memory, so its text is read before the object is
            // disposed.
            mscl.Version version = this.MSCLNode.firmwareVersion();
            string v = version.ToString();
            version.Dispose();
            return v;
        }
        /// <summary>
        /// ワイヤレスデバイスのモデルを取得
        /// </summary>
        /// <returns>デバイスのモデル</returns>
        public WirelessModels.NodeModel GetModel()
        {
            return this.MSCLNode.model();
        }
        /// <summary>
        /// ワイヤレスデバイスからデータ収集を行うサンプリングレートを取得
        /// </summary>
        /// <returns>デバイスのサンプルレート</returns>
        public WirelessTypes.WirelessSampleRate GetSamplingRate()
        {
            return this.MSCLNode.getSampleRate();
        }
        /// <summary>
        /// ワイヤレスデバイスのサンプリングレートを設定
        /// </summary>
        /// <param name="sampleRate">サンプルレート値</param>
        public void SetSamplingRate(uint sampleRate)
        {
            // Converts the number to a WirelessSampleRate by going through its decimal text.
            // Enum.TryParse accepts any numeric string even when no member has that value, hence
            // the extra IsDefined check; an undefined value falls through and raises
            // HRES_VRL_EXT_SAMPLING_RANGEOVER. The SMPL_1_Minute starting value is always
            // overwritten by the out argument.
            WirelessTypes.WirelessSampleRate sp = WirelessTypes.WirelessSampleRate.SMPL_1_Minute;
            if (Enum.TryParse<WirelessTypes.WirelessSampleRate>(sampleRate.ToString(), out sp) && Enum.IsDefined(typeof(WirelessTypes.WirelessSampleRate), sp))
            {
                WirelessNodeConfig config = new WirelessNodeConfig();
                config.sampleRate(sp);
                try
                {
                    this.MSCLNode.applyConfig(config);
                }
                finally
                {
                    config.Dispose();
                }
                return;
            }
            Marshal.ThrowExceptionForHR(Errors.HRES_VRL_EXT_SAMPLING_RANGEOVER);
        }
        /// <summary>
        /// ワイヤレスデバイスをアイドル状態にする
        /// </summary>
        public DeviceState SetToIdle()
        {
            // Blocks in complete(timeout) until the idle request finishes or the wait runs out,
            // then reports lastDeviceState. Any failure is rethrown as NotImplementedException
            // with the original exception as InnerException, so callers must catch that type or
            // Exception.
            DeviceState status = DeviceState.UNKNOWN;
            try
            {
                SetToIdleStatus idleStatus = this.MSCLNode.setToIdle();
                idleStatus.complete(timeout);
                status = this.MSCLNode.lastDeviceState();
                idleStatus.Dispose();
            }
            catch (Exception e)
            {
                throw new NotImplementedException(e.Message, e);
            }
            return status;
        }
        /// <summary>
        /// ワイヤレスデバイスとの疎通確認
        /// </summary>
        /// <returns>成否</returns>
        public bool Ping()
        {
            // The native response is disposed after its success flag is read, so only the bool
            // leaves this method.
            PingResponse response = this.MSCLNode.ping();
            bool ret = response.success();
            response.Dispose();
            return ret;
        }
        /// <summary>
        /// ワイヤレスデバイスのアクティビティチャンネルを取得
        /// </summary>
        /// <returns>チャンネルリスト</returns>
        public object GetActiveChannels()
        {
            // Walks channel numbers 1 through ChannelMask.MAX_CHANNELS inclusive; a mask with
            // channels 1 and 3 enabled yields a List<byte> of {1, 3}. Returns null rather than an
            // empty list when no channel is enabled.
            List<byte> ret = new List<byte>();
            ChannelMask mask = this.MSCLNode.getActiveChannels();
            for (byte i = 1; i <= ChannelMask.MAX_CHANNELS; i++)
            {
                if (mask.enabled(i))
                {
                    ret.Add(i);
                }
            }
            mask.Dispose();
            if (ret.Count == 0) { return null; }
            return ret;
        }

        /// <summary>
        /// Returns null until the first diagnostic point has been stored. Otherwise it returns an
        /// object[] snapshot taken under the lock, so later updates do not change it. Values come
        /// in the dictionary's enumeration order, and ids not yet reported appear as null.
        /// </summary>
        public object GetDiagnosticInfo()
        {
            List<object> ret = new List<object>();
            lock (diagnosticInfoLockObject)
            {
                if (DiagnosticInfoManager.Count == 0) { return null; }
                ret.AddRange(DiagnosticInfoManager.Values);
            }
            return ret.ToArray();
        }
        #endregion

        /// <summary>
        /// Every point in the sweep shares the same timeStamp. Points are routed one at a time and
        /// each takes its lock separately, so a reader can see a sweep that is only partly applied.
        /// </summary>
        public void SetChannelData(string timeStamp, ChannelData channelData)
        {
            foreach (WirelessDataPoint dataPoint in channelData)
            {
                WirelessChannel.ChannelId channelId = dataPoint.channelId();
                if (MSCLDataParser.IsDiagnosticInfo(channelId))
                {
                    // 機器の情報
                    SetDiagnosticInfo(channelId, dataPoint);
                }
                else
                {
                    // チャンネルのデータ
                    SetOneChannelData(timeStamp, dataPoint);
                }
            }
        }

        #region ChannelData/DiagnosticInfo/Client
        /// <summary>
        /// Returns null when the channel was never added or has been deleted. Otherwise it returns
        /// what the buffer's ExtractingCollectData yields, called under the lock so it cannot
        /// interleave with SetOneChannelData.
        /// </summary>
        public object GetChannelData(byte channelNumber)
        {
            lock (collectDataLockObject)
            {
                ChannelDataInfo result = null;
                if (ChannelDataManager.TryGetValue(channelNumber, out result))
                {
                    return result.ExtractingCollectData();
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one three-element list per registered channel: node address, channel number, then
        /// the buffer's ExtractingCollectData(dataSize). For node 5 with channels 1 and 2 the
        /// result is [[5, 1, d1], [5, 2, d2]]; with no channels it is an empty list, not null.
        /// </summary>
        public List<object> ExtractingChannelDatas(int dataSize)
        {
            List<object> ret = new List<object>();
            lock (collectDataLockObject)
            {
                foreach (ChannelDataInfo cInfo in ChannelDataManager.Values)
                {
                    List<object> chData = new List<object>();
                    chData.Add(AddressNo);
                    chData.Add(cInfo.ChannelNumber);
                    chData.Add(cInfo.ExtractingCollectData(dataSize));

                    ret.Add(chData);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns false for a channel that is already registered and leaves its existing buffer
        /// and data untouched.
        /// </summary>
        public bool TryAddChannel(byte channelNumber)
        {
            lock (collectDataLockObject)
            {
                if (!ChannelDataManager.ContainsKey(channelNumber))
                {
                    ChannelDataManager.Add(channelNumber, new ChannelDataInfo(channelNumber));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removing a channel that is not registered does nothing. After removal, SetOneChannelData
        /// drops that channel's points.
        /// </summary>
        public void DeleteChannel(byte channelNumber)
        {
            lock (collectDataLockObject)
            {
                ChannelDataManager.Remove(channelNumber);
            }
        }
        #endregion

        #region SyncSampling
        /// <summary>
        /// The base station decides whether this address joins synchronized sampling and writes
        /// isApplyConfig through the out argument, so a successful entry also makes Dispose idle
        /// the node. Failures reset isEntry to false and are rethrown as NotImplementedException
        /// wrapping the original exception.
        /// </summary>
        public bool EntrySyncSampling(BasestationFeature basestationFeature)
        {
            try
            {
                isEntry = basestationFeature.EntrySyncSampling(AddressNo, out isApplyConfig);
            }
            catch (Exception e)
            {
                isEntry = false;
                throw new NotImplementedException(e.Message, e);
            }
            return isEntry;
        }

        /// <summary>
        /// Only an address that has entered is asked to leave. isEntry itself is not cleared here.
        /// </summary>
        public void LeaveSyncSampling(BasestationFeature basestationFeature)
        {
            if (isEntry)
            {
                basestationFeature.LeaveSyncSampling(AddressNo);
            }
        }

        public bool GetEntry()
        {
            return isEntry;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Creates the preset key set on first use, then stores the parsed value through the
        /// indexer. The indexer also accepts diagnostic ids outside the preset list.
        /// </summary>
        void SetDiagnosticInfo(WirelessChannel.ChannelId channelId, WirelessDataPoint data)
        {
            lock (diagnosticInfoLockObject)
            {
                if (DiagnosticInfoManager.Count == 0) { CreateDiagnosticInfo(); }
                DiagnosticInfoManager[channelId] = MSCLDataParser.ParseWirelessDataPointToData(data);
            }
        }

        /// <summary>
        /// Looks up the buffer by the point's channel number, not its channel id. Points for
        /// channels without a registered buffer are discarded.
        /// </summary>
        void SetOneChannelData(string timeStamp, WirelessDataPoint data)
        {
            lock (collectDataLockObject)
            {
                ChannelDataInfo result;
                if (ChannelDataManager.TryGetValue(data.channelNumber(), out result))
                {
                    result.AddData(timeStamp, MSCLDataParser.ParseWirelessDataPointToData(data));
                }
            }
        }
        #endregion
    }
}
