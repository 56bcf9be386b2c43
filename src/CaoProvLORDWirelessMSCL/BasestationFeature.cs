/*
 * Manages one wireless base station and the data its registered nodes send. Connect takes a
 * system-wide named mutex keyed by the COM port name or destination IP, records it in a static
 * table so the same station cannot be opened twice, opens the link over serial or TCP/IP, pings
 * the station, optionally broadcasts idle, and builds a synchronous sampling network. Nodes are
 * kept in an address-keyed dictionary guarded by wirelessListLockObject, and EntrySyncSampling and
 * LeaveSyncSampling move them into and out of that network. StartCollectingData runs a background
 * loop that pulls sweeps from the station and hands each one to its node, and sends per-channel
 * messages through the callback while the working set is above MAX_CAPACITY_MEMORY. Disconnect
 * stops the loop, disposes the nodes, releases the mutex and closes the station, and Connect calls
 * it first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ConnOptParser;
using mscl;
using ORiN2.CAO.Provider.Utility;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// 無線データ収集クラス
    /// </summary>
    public class BasestationFeature
    {
        /// <summary>
        /// メモリ使用量の上限
        /// </summary>
        public const long MAX_CAPACITY_MEMORY = 200000000L;

        /// <summary>
        /// リソース使用中エラー
        /// </summary>
        private const int ErrorAlreadyUsingResource = unchecked((int)0x80110006);

        /// <summary>
        /// 接続失敗エラー
        /// </summary>
        private const int ErrorConnectionFailed = unchecked((int)0x80110005);

        /// <summary>
        /// サンプリング設定エラー
        /// </summary>
        private const int ErrorConfiguringSampling = unchecked((int)0x80111001);

        /// <summary>
        /// サンプリング開始エラー
        /// </summary>
        private const int ErrorInitializeSampling = unchecked((int)0x80111002);

        /// <summary>
        /// 状態確認の間隔（ミリ秒）
        /// </summary>
        private const int StatusPollingInterval = 10;

        /// <summary>
        /// データ収集タスク
        /// </summary>
        private Task task;

        /// <summary>
        /// データ収集タスクのキャンセル
        /// </summary>
        private CancellationTokenSource cancellationToken;

        /// <summary>
        /// メッセージ通知
        /// </summary>
        private FireOnMessages onMessage;

        /// <summary>
        /// Defaults are a 300 ms timeout, a 10 ms collection cycle and broadcast-to-idle on;
        /// Connect overwrites the timeout and broadcast flag, and StartCollectingData sets the
        /// cycle. The action is wrapped in the private delegate and later invoked on the collection
        /// task's thread by OnMessages.
        /// </summary>
        public BasestationFeature(Action<CaoManagedProvMessage> onMessageAction)
        {
            Timeout = 300;
            DataCollectionCycleTime = 10;
            IsBroadcastToIdle = true;
            WirelessNodeFeatureManager = new Dictionary<uint, WirelessNodeFeature>();
            this.cancellationToken = new CancellationTokenSource();
            this.onMessage = new FireOnMessages(onMessageAction);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BasestationFeature()
        {
            // dispose process
            this.Disconnect();
            // dispose task
            if (this.cancellationToken != null)
            {
                this.cancellationToken.Dispose();
                this.cancellationToken = null;
            }
        }

        /// <summary>
        /// Null until ConnectBaseStation runs and again after Disconnect. The getters below
        /// dereference it, so calling one before Connect surfaces as an ApplicationException
        /// wrapping the NullReferenceException.
        /// </summary>
        public BaseStation MSCLBaseStation { get; private set; }

        /// <summary>
        /// Built over MSCLBaseStation at the end of ConnectBaseStation. GetNetworkCapacity,
        /// SyncStartSampling and EntrySyncSampling use it without a null check, while
        /// LeaveSyncSampling checks for null first.
        /// </summary>
        public SyncSamplingNetwork MSCLSampling { get; private set; }

        /// <summary>
        /// Keyed by node address. Every read and write in this class happens under
        /// wirelessListLockObject, and TryAddWirelessNode replaces the whole instance, so a
        /// reference must not be kept outside that lock.
        /// </summary>
        public Dictionary<uint, WirelessNodeFeature> WirelessNodeFeatureManager { get; private set; }

        /// <summary>
        /// Milliseconds for the mutex wait in Connect and for the polling loops; the same value
        /// also goes to the BaseStation constructor and to getData.
        /// </summary>
        public uint Timeout { get; private set; }

        /// <summary>
        /// Minimum length of one collection pass in milliseconds; CollectData sleeps away whatever
        /// part of the cycle the pass did not use.
        /// </summary>
        public long DataCollectionCycleTime { get; private set; }

        /// <summary>
        /// When true, ConnectBaseStation broadcasts idle to the nodes right after a successful
        /// ping.
        /// </summary>
        public bool IsBroadcastToIdle { get; private set; }

        /// <summary>
        /// 接続モードデリゲート
        /// </summary>
        /// <param name="message"></param>
        private delegate void FireOnMessages(CaoManagedProvMessage message);

        /// <summary>
        /// ベースステーション管理用
        /// </summary>
        private static Dictionary<string, Mutex> g_baseStationManager = new Dictionary<string, Mutex>();

        /// <summary>
        /// lockオブジェクト
        /// </summary>
        private static object g_baseStationManagerLockObj = new object();

        /// <summary>
        /// messageイベント lockオブジェクト
        /// </summary>
        private static object g_messageLockObj = new object();

        /// <summary>
        /// 無線子機通信アクセス許可リスト
        /// </summary>
        private List<uint> accessNodeList = new List<uint>();

        /// <summary>
        /// 無線子機通信アクセス間制限 objectオブジェクト
        /// </summary>
        private object wirelessListLockObject = new object();

        /// <summary>
        /// 接続情報
        /// </summary>
        private string connectString = string.Empty;

        /// <summary>
        /// 接続要求
        /// </summary>
        public bool Connect(ConnectInfo connectInfo, ushort timeout, bool isBroadcast)
        {
            // 接続を初期化する
            this.Disconnect();
            // Stored before the mutex is taken because both the mutex wait and the BaseStation
            // constructor read it.
            this.Timeout = timeout;
            this.IsBroadcastToIdle = isBroadcast;
            bool isConnect = false;
            // 接続情報
            this.connectString = this.CreateConnectString(connectInfo);
            // 排他制御
            Mutex mutex = new Mutex(false, this.connectString);
            // The named mutex is visible to every process, so a station held by another process
            // makes this wait time out after timeout ms and raises ErrorAlreadyUsingResource.
            if (mutex.WaitOne((int)timeout))
            {
                // 多重接続チェック
                lock (g_baseStationManagerLockObj)
                {
                    // A thread that already owns a Mutex can acquire it again, so a second Connect
                    // to the same station from the same thread passes WaitOne; this table, keyed
                    // by connectString, catches that case within the process.
                    if (g_baseStationManager.ContainsKey(this.connectString))
                    {
                        // Gives back the ownership just gained before throwing, so the existing
                        // holder's table entry and mutex stay intact.
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                        Marshal.ThrowExceptionForHR(ErrorAlreadyUsingResource);
                    }
                    else
                    {
                        // The mutex stays owned by this thread and stored here until Disconnect
                        // releases it.
                        g_baseStationManager.Add(this.connectString, mutex);
                    }
                }
            }
            else
            {
                // The wait timed out: only the handle is disposed, since it was never owned.
                mutex.Dispose();
                Marshal.ThrowExceptionForHR(ErrorAlreadyUsingResource);
            }

            // If the transport step throws, the mutex and table entry stay registered; the next
            // Connect or Disconnect releases them through connectString.
            switch (connectInfo.ConnType)
            {
                // TCP/IP接続
                case ConnType.TCP:
                    isConnect = this.ConnectEthernet(connectInfo.EthConnectInfo);
                    break;

                // COM接続
                case ConnType.COM:
                    isConnect = this.ConnectSerial(connectInfo.SerialConnectInfo);
                    break;

                // その他
                default:
                    break;
            }

            // ConnectBaseStation throws when the ping fails, so a value returned from the TCP or
            // COM path is true.
            return isConnect;
        }

        /// <summary>
        /// シリアル接続
        /// </summary>
        /// <param name="serialConnectInfo"></param>
        /// <returns></returns>
        private bool ConnectSerial(SerialConnectInfo serialConnectInfo)
        {
            // 接続
            Connection connection = null;
            // The port must appear among the listed base stations under the name built here, e.g.
            // ComPortNo 3 gives "COM3"; otherwise ErrorConnectionFailed is thrown without opening
            // the port.
            DeviceList deviceLists = Devices.listBaseStations();

            // 接続確認
            if (!deviceLists.ContainsKey(string.Format("COM{0}", serialConnectInfo.ComPortNo)))
            {
                // Not Hit
                deviceLists.Dispose();
                Marshal.ThrowExceptionForHR(ErrorConnectionFailed);
            }

            deviceLists.Dispose();
            // A BaudRate of 0, the SerialConnectInfo default, means no rate was given, so the
            // overload without a rate is used.
            if (serialConnectInfo.BaudRate != 0)
            {
                // ボーレート指定
                connection = Connection.Serial(string.Format("COM{0}", serialConnectInfo.ComPortNo), serialConnectInfo.BaudRate);
            }
            else
            {
                // ボーレートN/A
                connection = Connection.Serial(string.Format("COM{0}", serialConnectInfo.ComPortNo));
            }

            bool isConnect = this.ConnectBaseStation(connection);
            connection.Dispose();
            return isConnect;
        }

        /// <summary>
        /// Ethernet接続
        /// </summary>
        /// <param name="ethConnectInfo"></param>
        /// <returns></returns>
        private bool ConnectEthernet(EthConnectInfo ethConnectInfo)
        {
            Connection connection = Connection.TcpIp(ethConnectInfo.DestIP.ToString(), ethConnectInfo.DestPort);
            bool isConnect = this.ConnectBaseStation(connection);
            connection.Dispose();
            return isConnect;
        }

        /// <summary>
        /// ベースステーションに接続する
        /// </summary>
        /// <param name="connection"></param>
        ///   <returns></returns>
        private bool ConnectBaseStation(Connection connection)
        {
            // ベースステーションに接続する
            this.MSCLBaseStation = new BaseStation(connection, this.Timeout);
            connection.Dispose();

            // ベースステーションのPing
            bool isConnect = this.MSCLBaseStation.ping();
            // On a failed ping ErrorConnectionFailed is thrown, so MSCLSampling is not rebuilt
            // while MSCLBaseStation stays set for Disconnect to dispose.
            if (isConnect)
            {
                // ブロードキャストIDE
                if (this.IsBroadcastToIdle)
                {
                    // Called without waiting: the preceding Disconnect emptied the node
                    // dictionary, so the device states it returns would be an empty list anyway.
                    this.BroadcastSetToIdle();
                }
            }
            else
            {
                // 例外スロー
                Marshal.ThrowExceptionForHR(ErrorConnectionFailed);
            }

            // SyncSampling
            this.MSCLSampling = new SyncSamplingNetwork(this.MSCLBaseStation);
            // The sampling network is created only after the station has answered the ping.
            return isConnect;
        }

        /// <summary>
        /// 切断
        /// </summary>
        public void Disconnect()
        {
            // stop a running task
            this.StopCollectingData();
            // wireless node
            lock (this.wirelessListLockObject)
            {
                // The collection task has already been cancelled and joined above, so no sweep can
                // reach a node while it is being disposed.
                foreach (WirelessNodeFeature feature in this.WirelessNodeFeatureManager.Values)
                {
                    feature.Dispose();
                }

                // Nodes do not survive a disconnect; after reconnecting they must be registered
                // again with TryAddWirelessNode.
                this.WirelessNodeFeatureManager.Clear();
            }

            Mutex mutex = null;

            // Base Station control
            lock (g_baseStationManagerLockObj)
            {
                // 排他制御を開放
                if (g_baseStationManager.TryGetValue(this.connectString, out mutex))
                {
                    // ReleaseMutex works only on the thread that called Connect; from any other
                    // thread, such as the finalizer thread, it throws ApplicationException, which
                    // is ignored so the handle is still disposed and the entry removed.
                    try
                    {
                        mutex.ReleaseMutex();
                    }
                    catch (ApplicationException)
                    {
                        // 接続したスレッド以外からは開放できない
                    }

                    mutex.Dispose();
                    mutex = null;
                    // 管理テーブルから削除
                    g_baseStationManager.Remove(this.connectString);
                    // Reset so a second Disconnect finds no entry and skips this block.
                    this.connectString = string.Empty;
                }
            }

            // ベースステーション切断
            if (this.MSCLBaseStation != null)
            {
                try
                {
                    // Disconnect is sent only to a station that still answers the ping; any
                    // exception from ping or disconnect is ignored so the BaseStation is disposed
                    // in every case.
                    if (this.MSCLBaseStation.ping())
                    {
                        Connection connection = this.MSCLBaseStation.connection();
                        connection.disconnect();
                        connection.Dispose();
                    }
                }
                catch
                {
                }

                this.MSCLBaseStation.Dispose();
                this.MSCLBaseStation = null;
            }
        }

        /// <summary>
        /// ベースステーションシリアルNo情報取得
        /// </summary>
        /// <returns></returns>
        public string GetSerialNo()
        {
            string serialNo = string.Empty;

            try
            {
                serialNo = this.MSCLBaseStation.serial();
            }
            catch (Exception e)
            {
                // Any failure, including a NullReferenceException before Connect, is rethrown as
                // an ApplicationException with the same message and the original as inner
                // exception; the next four getters follow the same pattern.
                throw new ApplicationException(e.Message, e);
            }

            return serialNo;
        }

        /// <summary>
        /// ベースステーション通信モード情報取得
        /// </summary>
        public WirelessTypes.CommProtocol GetCommProtocol()
        {
            // This initial value is never returned: the call either overwrites it or throws.
            WirelessTypes.CommProtocol commProtocol = WirelessTypes.CommProtocol.commProtocol_lxrs;
            try
            {
                commProtocol = this.MSCLBaseStation.communicationProtocol();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message, e);
            }

            return commProtocol;
        }

        /// <summary>
        /// ベースステーションネットワーク名情報取得
        /// </summary>
        /// <returns></returns>
        public string GetCloudName()
        {
            string cloudName = string.Empty;

            try
            {
                cloudName = this.MSCLBaseStation.name();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message, e);
            }

            return cloudName;
        }

        /// <summary>
        /// ベースステーションファームウェア情報取得
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareVersion()
        {
            string firmwareVersion = string.Empty;

            try
            {
                mscl.Version version = this.MSCLBaseStation.firmwareVersion();
                firmwareVersion = version.ToString();
                // The Version object is disposed once its text form has been taken.
                version.Dispose();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message, e);
            }

            return firmwareVersion;
        }

        /// <summary>
        /// ベースステーションの機種情報を取得
        /// </summary>
        /// <returns></returns>
        public WirelessModels.BaseModel GetModel()
        {
            // Placeholder only: the assignment below either replaces it or throws.
            WirelessModels.BaseModel model = WirelessModels.BaseModel.base_wsdaBase_101_analog;

            try
            {
                model = this.MSCLBaseStation.model();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message, e);
            }

            return model;
        }

        /// <summary>
        /// ネットワークの帯域使用量を取得
        /// </summary>
        /// <returns></returns>
        public float GetNetworkCapacity()
        {
            // refresh is called before every read of percentBandwidth, as SyncStartSampling and
            // EntrySyncSampling also do; SyncStartSampling treats values above 100 as overloaded.
            this.MSCLSampling.refresh();
            return this.MSCLSampling.percentBandwidth();
        }

        /// <summary>
        /// ベースステーションにブロードキャストアイドル
        /// </summary>
        /// <returns></returns>
        public List<DeviceState> BroadcastSetToIdle(bool isSync = false)
        {
            SetToIdleStatus setToIdleStatus = this.MSCLBaseStation.broadcastSetToIdle();
            // The returned status object is disposed at once; completion is judged from the nodes'
            // last states instead.
            setToIdleStatus.Dispose();
            // Without isSync the current states are returned immediately, whatever they are.
            if (!isSync)
            {
                return this.GetDeviceStates();
            }

            bool isStatus = true;
            List<DeviceState> deviceStateList = new List<DeviceState>();

            long timeout = this.Timeout;
            Stopwatch tempWatch = new Stopwatch();
            tempWatch.Start();
            // Polls every 10 ms until each registered node's last status is idle or Timeout ms
            // have passed; with no nodes the list is empty and the first pass ends the loop. With
            // Timeout 300 this gives roughly 30 polls at most.
            while (true)
            {
                isStatus = true;
                deviceStateList = this.GetDeviceStates();
                foreach (DeviceState iterator in deviceStateList)
                {
                    if (iterator != DeviceState.deviceState_idle)
                    {
                        isStatus = false;
                    }
                }

                if (isStatus)
                {
                    break;
                }

                // Strict comparison, so the loop may run one poll past Timeout; the last snapshot
                // is returned either way, and callers detect a timeout by finding non-idle entries
                // in it.
                if (tempWatch.ElapsedMilliseconds > timeout)
                {
                    break;
                }

                Thread.Sleep(StatusPollingInterval);
            }

            return deviceStateList;
        }

        /// <summary>
        /// SyncSampling開始
        /// </summary>
        /// <returns></returns>
        public List<DeviceState> SyncStartSampling()
        {
            this.MSCLSampling.refresh();
            // Checked before anything is applied, e.g. 104.5 raises ErrorInitializeSampling while
            // exactly 100 is accepted.
            if (this.MSCLSampling.percentBandwidth() > 100)
            {
                // サンプリング開始時点で帯域が１００をオーバーしていたら Start Sampling Error
                Marshal.ThrowExceptionForHR(ErrorInitializeSampling);
            }

            // applyConfiguration must run before startSampling; a network that is not ok() raises
            // ErrorConfiguringSampling and nothing is started.
            if (this.MSCLSampling.ok())
            {
                this.MSCLSampling.applyConfiguration();
                this.MSCLSampling.startSampling();
            }
            else
            {
                // SyncSampling configing Error
                Marshal.ThrowExceptionForHR(ErrorConfiguringSampling);
            }

            bool isStatus = true;
            List<DeviceState> deviceStateList = new List<DeviceState>();
            long timeout = this.Timeout;
            Stopwatch tempWatch = new Stopwatch();
            tempWatch.Start();
            // Same polling scheme as BroadcastSetToIdle, but waiting for every node to report
            // deviceState_sampling.
            while (true)
            {
                isStatus = true;
                deviceStateList = this.GetDeviceStates();

                foreach (DeviceState iterator in deviceStateList)
                {
                    if (iterator != DeviceState.deviceState_sampling)
                    {
                        isStatus = false;
                    }
                }

                if (isStatus)
                {
                    break;
                }

                if (tempWatch.ElapsedMilliseconds > timeout)
                {
                    break;
                }

                Thread.Sleep(StatusPollingInterval);
            }

            return deviceStateList;
        }

        /// <summary>
        /// SyncSampling新規参入処理
        /// </summary>
        /// <param name="addressNo"></param>
        /// <returns></returns>
        public bool EntrySyncSampling(uint addressNo, out bool isApplyConfig)
        {
            bool isExist = false;
            isApplyConfig = false;
            WirelessNodeConfig nodeConfig = new WirelessNodeConfig();
            try
            {
                // Every entering node is set to transmit-only collection in synchronous sampling
                // mode.
                nodeConfig.dataCollectionMethod(WirelessTypes.DataCollectionMethod.collectionMethod_transmitOnly);
                nodeConfig.samplingMode(WirelessTypes.SamplingMode.samplingMode_sync);
                WirelessNodeFeature feature;
                lock (this.wirelessListLockObject)
                {
                    // An unregistered address returns false without touching the node or the
                    // network.
                    if (this.WirelessNodeFeatureManager.TryGetValue(addressNo, out feature))
                    {
                        if (feature.GetEntry() == true)
                        {
                            // A node already entered is removed first so addNode does not add it
                            // twice; LeaveSyncSampling takes the same lock again, which C# lock
                            // allows on the same thread.
                            this.LeaveSyncSampling(addressNo);
                        }

                        feature.MSCLNode.applyConfig(nodeConfig);
                        // Set right after the configuration is written to the node, before the
                        // node joins the network.
                        isApplyConfig = true;
                        this.MSCLSampling.addNode(feature.MSCLNode);
                        this.MSCLSampling.refresh();
                        isExist = true;
                    }
                }
            }
            catch (Exception e)
            {
                isExist = false;
                // nodeConfig is disposed on the failure path here and on the normal path below.
                nodeConfig.Dispose();
                throw new NotImplementedException(e.Message, e);
            }

            nodeConfig.Dispose();
            return isExist;
        }

        /// <summary>
        /// SyncSampling離脱処理
        /// </summary>
        /// <param name="addressNo"></param>
        public void LeaveSyncSampling(uint addressNo)
        {
            // The null check lets this run before Connect has built the sampling network.
            if (this.MSCLSampling != null)
            {
                lock (this.wirelessListLockObject)
                {
                    if (this.WirelessNodeFeatureManager.ContainsKey(addressNo))
                    {
                        // Only addresses registered in this instance are removed from the network;
                        // any other address is ignored.
                        this.MSCLSampling.removeNode(addressNo);
                    }
                }
            }
        }

        /// <summary>
        /// 送信先AddressNo 追加
        /// </summary>
        /// <param name="addressNo"></param>
        public bool TryAddWirelessNode(uint addressNo, WirelessNodeFeature wirelessNodeFeature)
        {
            lock (this.wirelessListLockObject)
            {
                // A duplicate address returns false and keeps the existing entry.
                if (!this.WirelessNodeFeatureManager.ContainsKey(addressNo))
                {
                    this.WirelessNodeFeatureManager.Add(addressNo, wirelessNodeFeature);

                    // The query is lazy and reads the dictionary only when the foreach below
                    // enumerates it, e.g. adding 5 to {3, 9} fills the new dictionary in the order
                    // 3, 5, 9.
                    var sortedDict = from entry in this.WirelessNodeFeatureManager orderby entry.Key ascending select entry;
                    Dictionary<uint, WirelessNodeFeature> newWirelessNodeFeatureManager = new Dictionary<uint, WirelessNodeFeature>();
                    foreach (var iterator in sortedDict)
                    {
                        newWirelessNodeFeatureManager.Add(iterator.Key, iterator.Value);
                    }

                    // Must stay after the foreach: clearing first would leave the lazy query with
                    // nothing to copy.
                    this.WirelessNodeFeatureManager.Clear();
                    this.WirelessNodeFeatureManager = newWirelessNodeFeatureManager;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// AddressNo 削除
        /// </summary>
        /// <param name="addressNo"></param>
        public void RemoveWirelessNode(uint addressNo)
        {
            // Only the entry is dropped; the node is not disposed or removed from MSCLSampling,
            // and a missing address is ignored.
            lock (this.wirelessListLockObject)
            {
                if (this.WirelessNodeFeatureManager.ContainsKey(addressNo))
                {
                    this.WirelessNodeFeatureManager.Remove(addressNo);
                }
            }
        }

        /// <summary>
        /// 現在登録されている無線子機のDeviceStateを取得
        /// </summary>
        /// <returns></returns>
        private List<DeviceState> GetDeviceStates()
        {
            // States are copied under the lock so the polling loops never enumerate the dictionary
            // while another thread changes it.
            List<DeviceState> deviceStateList = new List<DeviceState>();
            lock (this.wirelessListLockObject)
            {
                foreach (WirelessNodeFeature feature in this.WirelessNodeFeatureManager.Values)
                {
                    deviceStateList.Add(feature.GetLastStatus());
                }
            }

            return deviceStateList;
        }

        public void StartCollectingData(long cycleTime)
        {
            // The token comes from the current source, which StopCollectingData replaces after
            // cancelling, so each start gets an uncancelled token.
            this.DataCollectionCycleTime = cycleTime;

            // 無線子機からのデータを収集するタスク
            CancellationToken cancelToken = this.cancellationToken.Token;
            // CollectData runs on a thread-pool thread and reaches this instance through the
            // parameter.
            this.task = Task.Factory.StartNew(() => CollectData(this, cancelToken));
        }

        public void StopCollectingData()
        {
            if (this.task != null)
            {
                // Cancel followed by Wait blocks until the loop notices the request, which can
                // take one getData call plus one cycle sleep; Wait rethrows as AggregateException
                // if the task failed.
                this.cancellationToken.Cancel();
                this.task.Wait();
                this.task.Dispose();
                this.task = null;
                this.cancellationToken.Dispose();
                // A fresh source is needed because a cancelled one cannot be reset.
                this.cancellationToken = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// 入力を管理するタスク
        /// </summary>
        /// <param name="basestationFeature"></param>
        /// <param name="cancelToken"></param>
        private static void CollectData(BasestationFeature basestationFeature, CancellationToken cancelToken)
        {
            while (true)
            {
                // タスク終了の指示があれば終了する
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                Stopwatch bufferSpanTempWatch = new Stopwatch();
                bufferSpanTempWatch.Start();

                // ベースステーションからデータを収集する
                DataSweeps buffer;
                try
                {
                    // getData waits up to Timeout for sweeps; any exception counts as no data, and
                    // the loop sleeps one full cycle before retrying.
                    buffer = basestationFeature.MSCLBaseStation.getData(basestationFeature.Timeout);
                }
                catch (Exception)
                {
                    // 正常動作にてTimeout Exceptionが発生することがあるので周期を待って継続
                    Thread.Sleep((int)basestationFeature.DataCollectionCycleTime);
                    continue;
                }

                // #24 スレッドごと複数インスタンスで使用しているMSCLのリソースリーク対応
                long capacity = Environment.WorkingSet;
                // Messages are sent only in passes where the working set exceeds 200,000,000
                // bytes. The static lock serializes them across every instance in the process.
                if (capacity > MAX_CAPACITY_MEMORY)
                {
                    lock (g_messageLockObj)
                    {
                        OnMessages(basestationFeature, buffer);
                    }
                }

                // Checked again after the possibly long getData so a stop request does not wait
                // for this buffer to be distributed.
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                // 受信データを精査
                foreach (DataSweep iterator in buffer)
                {
                    uint addressNo = iterator.nodeAddress();
                    string timeStamp = iterator.timestamp().ToString();
                    ChannelData ch = iterator.data();

                    // 有効な参入済み無線子機に格納する
                    WirelessNodeFeature feature;
                    lock (basestationFeature.wirelessListLockObject)
                    {
                        // Sweeps from addresses that are not registered are dropped.
                        if (basestationFeature.WirelessNodeFeatureManager.TryGetValue(addressNo, out feature))
                        {
                            feature.SetChannelData(timeStamp, ch);
                        }
                    }
                }

                buffer.Dispose();

                bufferSpanTempWatch.Stop();
                // Example: with a 10 ms cycle, a pass of 4 ms sleeps 6 ms, while a pass of 15 ms
                // gives -5 and only Sleep(0), so the cycle is a minimum period and late passes are
                // not made up.
                long span = basestationFeature.DataCollectionCycleTime - bufferSpanTempWatch.ElapsedMilliseconds;
                if (span >= 0)
                {
                    Thread.Sleep((int)span);
                }
                else
                {
                    Thread.Sleep(0);
                }
            }
        }

        /// <summary>
        /// DataSweepにてどのアドレスからのデータを含んでいたかカウントする
        /// </summary>
        /// <param name="dataSweeps"></param>
        /// <returns></returns>
        private static Dictionary<uint, int> GetChannelDataCount(DataSweeps dataSweeps)
        {
            // Counts sweeps per address, e.g. sweeps from nodes 10, 10 and 12 give {10: 2, 12: 1}.
            Dictionary<uint, int> outputCount = new Dictionary<uint, int>();

            foreach (DataSweep iterator in dataSweeps)
            {
                var addressNo = iterator.nodeAddress();
                if (outputCount.ContainsKey(addressNo))
                {
                    outputCount[addressNo]++;
                }
                else
                {
                    outputCount.Add(addressNo, 1);
                }
            }

            return outputCount;
        }

        /// <summary>
        /// 受信データを無線子機・チャンネルごとにメッセージ通知する
        /// </summary>
        /// <param name="basestationFeature"></param>
        /// <param name="dataSweeps"></param>
        private static void OnMessages(BasestationFeature basestationFeature, DataSweeps dataSweeps)
        {
            Dictionary<uint, int> channelDataCount = GetChannelDataCount(dataSweeps);
            lock (basestationFeature.wirelessListLockObject)
            {
                foreach (uint addressNo in channelDataCount.Keys)
                {
                    WirelessNodeFeature feature;
                    // Addresses in the buffer that are not registered send nothing.
                    if (basestationFeature.WirelessNodeFeatureManager.TryGetValue(addressNo, out feature))
                    {
                        int count = 0;
                        channelDataCount.TryGetValue(addressNo, out count);
                        foreach (ChannelDataInfo channelDataInfo in feature.ChannelDataManager.Values)
                        {
                            // Each message carries {node address, channel number, data extracted
                            // for count sweeps}, with one message per channel of the node.
                            object[] messageData = new object[3];
                            messageData[0] = feature.AddressNo;
                            messageData[1] = channelDataInfo.ChannelNumber;
                            messageData[2] = channelDataInfo.ExtractingCollectData(count);
                            // The callback runs while both g_messageLockObj and
                            // wirelessListLockObject are held, so a callback that waits on another
                            // thread needing either lock would deadlock.
                            basestationFeature.onMessage(new CaoManagedProvMessage(0, messageData, DateTime.Now));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 排他制御用の接続情報を作成する
        /// </summary>
        /// <param name="connectInfo"></param>
        /// <returns></returns>
        private string CreateConnectString(ConnectInfo connectInfo)
        {
            switch (connectInfo.ConnType)
            {
                // TCP/IP接続
                case ConnType.TCP:
                    // Only the IP forms the key, so two stations on the same IP but different
                    // ports count as one resource; COM gives names like "COM3".
                    return connectInfo.EthConnectInfo.DestIP.ToString();

                // COM接続
                case ConnType.COM:
                    return string.Format("COM{0}", connectInfo.SerialConnectInfo.ComPortNo);

                // その他
                default:
                    return null;
            }
        }
    }
}
