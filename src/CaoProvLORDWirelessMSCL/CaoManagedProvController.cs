/*
 * Exposes a wireless base station as an ORiN2 CAO controller that runs out of process and is
 * reached through COM. On connect, the option string is parsed for connection, timeout,
 * collection-cycle and idle-broadcast settings. A BasestationFeature is then created, connected
 * and told to start collecting data; disconnect stops collection, disconnects and drops it. The
 * feature reports messages back through FireOnMessageEx, which forwards them to COM event sinks.
 * Commands are dispatched by name to the feature and their per-device states returned as ushort
 * arrays, while system variables are listed from a fixed map and served by accessor objects built
 * in GetAccesser.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ORiN2.ManagedCaoProvBase;

using ORiN2.CAO.Provider.Utility;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// The ProgId here is the same string passed to RegasmRegisterLocalServer in RegisterFunction,
    /// so change both together.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [GuidAttribute("5f8f0450-7c67-4073-a95b-35b59537a898")]
    [ProgId("CaoProv.LORD.WirelessMSCL")]
    [ComSourceInterfaces(typeof(CAOPROVLib._ICaoProvControllerEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    public class CaoManagedProvController : CaoManagedProvOutprocessControllerBase
    {
        /// <summary>
        /// BaseStationに接続する際に必要なパラメーターを指定する際に使うオプション指定子
        /// </summary>
        private const string PARAM_CONN = "Conn";
        /// <summary>
        /// Keys looked up in the connect option string by the Parse*Option methods; each is
        /// optional and gets a default there when absent.
        /// </summary>
        private const string PARAM_TIMEOUT = "Timeout";
        private const string PARAM_DATA_COLLECT_CYCLE = "DataCollectionCycle";
        private const string PARAM_IS_BROADCAST_SETTOIDLE = "IsBroadcastSetToIdle";


        /// <summary>
        /// コマンドを実行する際に指定するコマンド名
        /// </summary>
        private const string COMMANDNAME_BROADCAST_SETTOIDLE = "BroadcastSettoIdle";
        /// <summary>
        /// FinalExecute matches command names against these after upper-casing both sides, so
        /// callers may use any letter case.
        /// </summary>
        private const string COMMANDNAME_SYNC_STARTSAMPLING = "SyncStartSampling";

        /// <summary>
        /// プロバイダ変数として定義した変数の名前一覧
        /// </summary>
        private const string VARIABLE_NAME_VERSION = "@VERSION";
        /// <summary>
        /// Each name here must appear both in InitializeSystemVariableMap, which feeds
        /// get_VariableNames, and in the GetAccesser switch, or a listed variable will have no
        /// accessor.
        /// </summary>
        private const string VARIABLE_NAME_MAKER_NAME = "@MAKER_NAME";
        private const string VARIABLE_NAME_NETWORKCAPACITY = "@NETWORKCAPACITY";
        private const string VARIABLE_NAME_COMMPROTOCOL = "@COMMPROTOCOL";
        private const string VARIABLE_NAME_SERIALNO = "@SERIALNO";
        private const string VARIABLE_NAME_CLOUD_NAME = "@CLOUD_NAME";
        private const string VARIABLE_NAME_FIRMWARE_VERSION = "@FIRMWARE_VERSION";
        private const string VARIABLE_NAME_MODEL = "@MODEL";

        /// <summary>
        /// エラー時に返すHRESULT値
        /// </summary>
        private const int E_INVALID_TIMEOUT = unchecked((int)0x80110002);
        /// <summary>
        /// These values have the top bit set, so unchecked is needed to fit them into an int;
        /// Marshal.GetExceptionForHR turns each into the exception the COM caller receives with
        /// that HRESULT.
        /// </summary>
        private const int E_INVALID_COLLECTION_CYCLE = unchecked((int)0x80110003);
        private const int E_INVALID_BROADCAST_OPTION = unchecked((int)0x80110004);
        private const int E_CONNECT_FAILED = unchecked((int)0x80110005);
        private const int E_INVALID_COMMAND = unchecked((int)0x80111003);
        private const int E_INVALID_VARIABLE = unchecked((int)0x80111011);

        /// <summary>
        /// システム変数と対応するアクセッサのマップ
        /// </summary>
        private Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;

        /// <summary>
        /// ユーザー変数（BaseStation上で定義された変数）と対応するアクセッサのマップ
        /// </summary>
        private Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;

        /// <summary>
        /// ベースステーション機能インスタンスを取得するプロパティ。
        /// </summary>
        public BasestationFeature BaseStationFeature { get; private set; }


        public CaoManagedProvController()
        {
            //---マップの初期化
            systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
            // The system variable map is filled at construction, so variable names can be listed
            // before any connection is made.
            this.InitializeSystemVariableMap();

            userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
        }


        /// <summary>
        /// CaoProviderの登録関数
        /// DLLの登録時に呼ばれる
        /// </summary>
        /// <param name="type">型情報</param>
        [ComRegisterFunction]
        static internal void RegisterFunction(Type type)
        {
            // Registers the class as a local COM server under this ProgId with a readable
            // description.
            RegasmRegisterLocalServer(type, "CaoProv.LORD.WirelessMSCL", "LORD WirelessMSCL CAO Provider");
        }


        /// <summary>
        /// CaoProviderの登録解除関数
        /// DLLの登録解除時に呼ばれる
        /// </summary>
        /// <param name="type">型情報</param>
        [ComUnregisterFunction]
        static internal void UnregisterFunction(Type type)
        {
            CaoManagedProvControllerBase.RegasmUnregisterLocalServer(type);
        }

        /// <summary>
        /// 型とその名前をペアにしてシステムアクセッサのマップに登録するメソッド
        /// </summary>
        /// <param name="type">オブジェクト型</param>
        /// <param name="name">システム変数名</param>
        private void AddSystemVariable(ParentObjectType type, string name)
        {
            // The same object is stored as key and value; the indexer overwrites an entry whose
            // name matches case-insensitively (see SystemVariableInfo.Equals) instead of throwing
            // on a duplicate.
            var key = new SystemVariableInfo(type, name);
            this.systemVariableMap[key] = key;
        }


        /// <summary>
        /// システム変数のマップを初期化するメソッド
        /// </summary>
        private void InitializeSystemVariableMap()
        {

            // All eight variables are attached to the Controller, which is the only parent
            // get_VariableNames lists.
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_VERSION);//CAO provider version
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_MAKER_NAME);//CAO provider maker name
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_NETWORKCAPACITY); //Gets the network capacity of the BaseStation. 
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_COMMPROTOCOL); //Gets the comm protocol of the connected MicroStrain device.
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_SERIALNO); //Gets the serial number of base station or node
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_CLOUD_NAME); //Gets the cloudname of base station or node.
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_FIRMWARE_VERSION); //Gets the firmware version of base station or node.
            AddSystemVariable(ParentObjectType.Controller, VARIABLE_NAME_MODEL); //Gets the model of base station or node.
        }

       

        /// <summary>
        /// 接続のオーバーライドメソッド
        /// </summary>
        /// 
        protected override void FinalConnect(string bstrName, string bstrOption)
        {

            //--------接続に必要なパラメーターを文字列から取得
            ConnectInfo connInf = new ConnectInfo();
            // Every option is parsed before BasestationFeature is created, so a bad Timeout,
            // DataCollectionCycle or IsBroadcastSetToIdle value throws before any connection is
            // attempted.
            connInf.ParseConnectOption(bstrOption);
            //--------Timeou値をパースする
            ushort timeout = this.ParseTimeoutOption(bstrOption);

            //--------データ収集周期値をパースする
            long dataCollectionCycle = this.ParseCollectionCycleOption(bstrOption);

            //--------BraodcastSetToIdleコマンドの呼び出し有無をパースする
            bool isBroadcastSetToIdle = this.ParseBroadcastSetToIdleOption(bstrOption);

            //--------接続処理を呼び出す
            this.BaseStationFeature = new BasestationFeature(this.FireOnMessageEx);

            // The feature was given FireOnMessageEx as its message callback; a false result from
            // Connect is turned into E_CONNECT_FAILED below.
            bool ret = this.BaseStationFeature.Connect(connInf, timeout, isBroadcastSetToIdle);

            // Collection starts only after a successful connect, using the cycle in milliseconds
            // parsed from the options (default 10).
            if (ret)
            {
                //データ収集処理を開始
                this.BaseStationFeature.StartCollectingData(dataCollectionCycle);
            }
            else
            {
                throw Marshal.GetExceptionForHR(E_CONNECT_FAILED);
            }
        }


        /// <summary>
        /// 切断のオーバーライドメソッド
        /// 継承元のCaoManagedProvControllerBaseクラスでは呼び出すコードを明示する必要がないように自動生成されないので
        /// 開発者が必ず記述しなければならない
        /// </summary>
        protected override void FinalDisconnect()
        {
            // The null check lets disconnect run when no feature exists, and clearing the property
            // afterwards makes a second call do nothing.
            if (this.BaseStationFeature != null)
            {
                // Data collection is stopped before the link is disconnected.
                this.BaseStationFeature.StopCollectingData();
                this.BaseStationFeature.Disconnect();
                
                this.BaseStationFeature = null;
            }
            
        }


        /// <summary>
        /// マネージドオブジェクト用デリゲート
        /// 自動生成されるメソッド
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }


        /// <summary>
        /// アンマネージドオブジェクト用デリゲート
        /// 自動生成されるメソッド
        /// </summary>
        protected override void DisposeUnmanagedObjects()
        {
        }

        
        /// <summary>
        /// Controller属性を定義するプロパティ
        /// </summary>
        public override int Attribute
        {
            get
            {
                
                // The controller reports no attribute flags.
                return 0;
            }
        }


        /// <summary>
        /// コマンドの実行を行うオーパーライドメソッド
        /// 自動生成されないため、開発者が必ず記述しなければならない。
        /// </summary>
        /// <param name="command">コマンドの名前</param>
        /// <param name="data">引数</param>
        /// <returns></returns>
        protected override object FinalExecute(string command, object data)
        {

            // A null command would throw at ToUpper before any match is tried; otherwise
            // "syncstartsampling" and "SYNCSTARTSAMPLING" both select SyncStartSampling.
            string cmd = command.ToUpper();

            if (cmd.Equals(CaoManagedProvController.COMMANDNAME_BROADCAST_SETTOIDLE.ToUpper()))
            {
                return this.BroadcastSetToIdle();
            }
            if (cmd.Equals(CaoManagedProvController.COMMANDNAME_SYNC_STARTSAMPLING.ToUpper()))
            {
                return this.SyncStartSampling();
            }

            // Any name other than the two commands yields E_INVALID_COMMAND.
            throw Marshal.GetExceptionForHR(E_INVALID_COMMAND);

        }

        public override string Help
        {
            get
            {

                return "";
            }
        }

        public override object get_CommandNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_ExtensionNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_RobotNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_TaskNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_VariableNames(string bstrOption)
        {
            // Only Controller-parented entries are collected, returned as a string array in the
            // dictionary's enumeration order; with the current map that is all eight names.
            List<string> list = new List<string>();
            foreach (SystemVariableInfo variableInfo in this.systemVariableMap.Keys)
            {
                if (variableInfo.ParentObject == ParentObjectType.Controller)
                {
                    list.Add(variableInfo.Name);
                }
            }
            return list.ToArray();
        }



        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {

            // Each Create* method ignores its name and option and returns a fresh object on every
            // call.
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {

            return new CaoManagedProvFile();
        }

        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();

        }

        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {

            return new CaoManagedProvTask();
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

        /// <summary>
        /// タイムアウトパラメーターの値を取得するメソッド
        /// optionStringの記載フォーマットがおかしいとき、値が不正なときは
        /// COMExceptionが返される
        /// </summary>
        /// <param name="optionString">文字列オプション</param>
        /// <returns>取得した値が返される</returns>
        private ushort ParseTimeoutOption(string optionString)
        {

            var parser = new OptionStringParser(optionString);
            // Without a Timeout key the default 300 is returned; a present value must parse as
            // ushort and be at least 1, so 0, 70000 (over 65535) or non-numeric text all raise
            // E_INVALID_TIMEOUT.
            ushort timeoutInt = 300; //デフォルト値
            if (parser.ContainsKey(PARAM_TIMEOUT))
            {
                if (!ushort.TryParse(parser[PARAM_TIMEOUT], out timeoutInt))
                {
                    throw Marshal.GetExceptionForHR(E_INVALID_TIMEOUT);
                }
                else if (timeoutInt < 1)
                {
                    throw Marshal.GetExceptionForHR(E_INVALID_TIMEOUT);
                }
            }
            
                return timeoutInt;
        }


        /// <summary>
        /// データ収集周期パラメーターの値を取得するメソッド
        /// optionStringの記載フォーマットがおかしいとき、値が不正なときは
        /// COMExceptionが返される
        /// </summary>
        /// <param name="optionString">文字列オプション</param>
        /// <returns>取得した値が返される</returns>
        private long ParseCollectionCycleOption(string optionString)
        {

            var parser = new OptionStringParser(optionString);
            // Default 10 when the key is absent; a present value must parse as long and lie in 1
            // to 30000, so 30001 or -5 raises E_INVALID_COLLECTION_CYCLE.
            long dataCollectionCycleInt = 10;
            if (parser.ContainsKey(CaoManagedProvController.PARAM_DATA_COLLECT_CYCLE))
            {
                if (long.TryParse(parser[CaoManagedProvController.PARAM_DATA_COLLECT_CYCLE], out dataCollectionCycleInt))
                {
                    if (dataCollectionCycleInt > 30 * 1000 || dataCollectionCycleInt < 1) //最大30,000ミリ秒, 最低1ミリ秒
                    {
                        throw Marshal.GetExceptionForHR(E_INVALID_COLLECTION_CYCLE);
                    }
                }
                else
                {
                    throw Marshal.GetExceptionForHR(E_INVALID_COLLECTION_CYCLE);
                }
            }
            return dataCollectionCycleInt;
            
        }

        /// <summary>
        /// Produces the flag FinalConnect passes to Connect, true when the key is absent. The text
        /// is tried first as a bool, so "true" or "False" work in any case, then as an int where
        /// only 0 and 1 are accepted; 2 or "yes" raise E_INVALID_BROADCAST_OPTION.
        /// </summary>
        private bool ParseBroadcastSetToIdleOption(string optionString)
        {

            var parser = new OptionStringParser(optionString);
            bool retValue = true;
            int retInt = 1;
            if (parser.ContainsKey(CaoManagedProvController.PARAM_IS_BROADCAST_SETTOIDLE))
            {
                if (bool.TryParse(parser[CaoManagedProvController.PARAM_IS_BROADCAST_SETTOIDLE], out retValue))
                {
                    return retValue;
                }
                if (int.TryParse(parser[CaoManagedProvController.PARAM_IS_BROADCAST_SETTOIDLE], out retInt))
                {
                    if (retInt == 0)
                    {
                        retValue = false;
                    }
                    else if (retInt == 1)
                    {
                        retValue = true;
                    }
                    else
                    {
                        throw Marshal.GetExceptionForHR(E_INVALID_BROADCAST_OPTION);
                    }
                }
                else
                {
                    throw Marshal.GetExceptionForHR(E_INVALID_BROADCAST_OPTION);
                }
            }

            return retValue;

        }

        
        /// <summary>
        /// BraodcastSetToIdleコマンドを呼出すメソッド
        /// </summary>
        /// <returns></returns>
        private object BroadcastSetToIdle()
        {
            var retVals = new List<UInt16>();
            // The true argument is passed straight to the feature; an empty result returns null to
            // the caller instead of an empty array, otherwise each device state is cast to UInt16
            // in list order.
            var deviceStates = this.BaseStationFeature.BroadcastSetToIdle(true);

            if (deviceStates.Count == 0)
            {
                return null;
            }
            for (int i = 0; i < deviceStates.Count; i++)
            {
                retVals.Add((UInt16)deviceStates[i]);
            }

            return retVals.ToArray();

        }

        /// <summary>
        /// SyncStartSamplingコマンドを呼出すメソッド
        /// </summary>
        /// <returns></returns>
        private object SyncStartSampling()
        {
            List<ushort> retVals = new List<ushort>();
            // Same shape as BroadcastSetToIdle: null for no devices, otherwise one ushort per
            // returned device state in list order.
            var deviceStates = this.BaseStationFeature.SyncStartSampling();
            if (deviceStates.Count == 0)
            {
                return null;
            }
            for (int i = 0; i < deviceStates.Count; i++)
            {
                retVals.Add((ushort)deviceStates[i]);
            }
            return retVals.ToArray();//array(ushort)
        }

        /// <summary>
        /// システム変数のマップを取得するメソッド
        /// </summary>
        /// <returns>システム変数のマップ</returns>
        public Dictionary<SystemVariableInfo, SystemVariableInfo> GetSystemVariableMap()
        {
            // Returns the live dictionary, not a copy, so changes made by callers alter what
            // get_VariableNames lists.
            return this.systemVariableMap;
        }

        /// <summary>
        /// アクセッサを取得するメソッド
        /// </summary>
        /// <param name="variableName">変数名</param>
        /// <returns>アクセッサ</returns>
        public AbstractAccesser GetAccesser(string variableName)
        {
            // The switch compares names exactly, so it is case-sensitive even though the map
            // treats names case-insensitively: "@version" throws E_INVALID_VARIABLE here. Each
            // call returns a new accessor instance.
            switch (variableName)
            {

                case VARIABLE_NAME_MAKER_NAME:
                    return new MakerNameAccesser();

                case VARIABLE_NAME_VERSION:
                    return new ProviderVersionAccesser();

                case VARIABLE_NAME_NETWORKCAPACITY:
                    return new NetworkCapacityAccesser();

                case VARIABLE_NAME_COMMPROTOCOL:
                    return new BaseStationCommProtocolAccesser();

                case VARIABLE_NAME_SERIALNO:
                    return new BaseStationSerialNoAccesser();

                case VARIABLE_NAME_CLOUD_NAME:
                    return new BaseStationCloudNameAccesser();

                case VARIABLE_NAME_FIRMWARE_VERSION:
                    return new BaseStationFirmwareVersionAccesser();

                case VARIABLE_NAME_MODEL:
                    return new BaseStationModelAccesser();


                default: //一つもヒットしなかった場合 
                    throw Marshal.GetExceptionForHR(E_INVALID_VARIABLE);
            }


        }
        /// <summary>
        /// Forwards a message from the base station feature to COM event sinks and then disposes
        /// it; any exception is swallowed so it never propagates back into the feature's callback.
        /// </summary>
        public void FireOnMessageEx(CaoManagedProvMessage message)
        {
            try
            {
                base.FireOnMessage(message, 65536);
                message.Dispose();
            }
            catch
            {
            }
        }


    }
}
