/*
 * This extension object stands for one wireless node under the base-station controller.
 * FinalInitialize parses the AddressNo and optional Sampling options and builds a
 * WirelessNodeFeature on the controller's base station. It then registers that feature by address
 * and enters synchronous sampling; DisposeUnmanagedObjects undoes those steps in reverse order.
 * FinalExecute sends four named commands to the node feature, matching names case-insensitively.
 * GetAccesser maps a variable name to a new AbstractAccesser subclass. The system and user
 * variable maps are filled once in the constructor, and get_VariableNames lists them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using ORiN2.CAO.Provider.Utility;

namespace CaoProvLORDWirelessMSCL
{
	[Serializable]
	[ComVisible( false )]
	public class CaoManagedProvExtension : CaoManagedProvExtensionBase
    {
        #region オプション文についての定数
        /// <summary>
        /// Keys looked up in the extension's option string. AddressNo is required and Sampling is
        /// optional.
        /// </summary>
        private const string PARAM_ADDRESSNO = "AddressNo";
        private const string PARAM_SAMPLING = "Sampling";
        #endregion

        #region コマンド名
        /// <summary>
        /// Command names are compared after ToUpper on both sides, so "ping", "Ping" and "PING" all
        /// select the Ping command.
        /// </summary>
        private const string COMMANDNAME_SETTOIDLE = "SettoIdle";
        private const string COMMANDNAME_PING = "Ping";
        private const string COMMANDNAME_GETACTIVECHANNELS = "GetActiveChannels";
        private const string COMMANDNAME_ENTRYSAMPLING = "EntrySampling";
        #endregion
        #region 変数
        /// <summary>
        /// System variable names start with "@". GetAccesser uses that prefix to tell them apart
        /// from the collect-data user variable.
        /// </summary>
        public const string VARIABLE_NAME_COMMPROTOCOL = "@COMMPROTOCOL";
        public const string VARIABLE_NAME_SERIALNO = "@SERIALNO";
        public const string VARIABLE_NAME_CLOUD_NAME = "@CLOUD_NAME";
        public const string VARIABLE_NAME_FIRMWARE_VERSION = "@FIRMWARE_VERSION";
        public const string VARIABLE_NAME_MODEL = "@MODEL";
        public const string VARIABLE_NAME_SAMPLING = "@SAMPLING";
        public const string VARIABLE_NAME_DIAGNOSTIC_INFO = "@DIAGNOSTIC_INFO";
        public const string VARIABLE_NAME_LASTSTATUS = "@LASTSTATUS";
        public const string VARIABLE_NAME_ENTRY = "@ENTRY";

        /// <summary>
        /// This is the name that get_VariableNames lists. GetAccesser does not require this exact
        /// string: it accepts any name that starts with the COLLECTDATA prefix below.
        /// </summary>
        public const string VARIABLE_NAME_COLLECTDATA = "COLLECTDATA<??>";
        public const string VARIABLE_NAME_COLLECTDATA_IDENTIFIER = "COLLECTDATA";
        #endregion

        /// <summary>
        /// Each entry maps an info object to itself, so the dictionary works as a set of declared
        /// variables.
        /// </summary>
        private Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;
		private Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;
        
        public BasestationFeature BaseStationFeature { get; private set; }
        public WirelessNodeFeature WirelessNodeFeature { get; private set; }
        
        #region ***初期化と終了 func***
		/// <summary>
		/// Both maps are filled at construction, before FinalInitialize and independent of any
		/// option string.
		/// </summary>
		public CaoManagedProvExtension()
		{
			systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
			this.InitializeSystemVariableMap();

			userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
			this.InitializeUserVariableMap();
		}

		protected override void FinalInitialize( string bstrName, string bstrOption, CaoManagedProvBase parent )
        {
            // A missing or non-numeric AddressNo throws a CAO error here, before any node object
            // is created.
            uint addressNo = this.ParseAddressNoOption(bstrOption);
            bool containsSampling = this.ContainsSamplingOption(bstrOption);
            // The rate defaults to 1 Hz and is replaced only when the Sampling key is present, so
            // leaving Sampling out never raises an error.
            mscl.WirelessTypes.WirelessSampleRate wirelessSampleRate = mscl.WirelessTypes.WirelessSampleRate.sampleRate_1Hz;
            if (containsSampling)
            {
                wirelessSampleRate = this.ParseSamplingOption(bstrOption);
            }
            // The parent must be the provider's controller, or the cast throws
            // InvalidCastException. The new node shares that controller's base station and
            // timeout.
            BaseStationFeature = ((CaoManagedProvController)parent).BaseStationFeature;
            WirelessNodeFeature = new WirelessNodeFeature();
            WirelessNodeFeature.Initialize(BaseStationFeature.MSCLBaseStation, addressNo, BaseStationFeature.Timeout, containsSampling, wirelessSampleRate);
            // Registration is keyed by address. A second extension for an address that is already
            // registered raises a device-already-exists error.
            if (!BaseStationFeature.TryAddWirelessNode(addressNo, WirelessNodeFeature))
            {
                Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorDeviceAlreadyExists);
            }
            // Any failure to enter synchronous sampling is caught here, so the extension still
            // opens. The EntrySampling command calls the same step again later and lets its
            // exceptions reach the caller.
            try
            {
                WirelessNodeFeature.EntrySyncSampling(BaseStationFeature);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses indexer assignment, so an equal key already in the map is replaced rather than
        /// causing an exception.
        /// </summary>
        private void AddSystemVariable( ParentObjectType type, string name)
        {
            SystemVariableInfo info = new SystemVariableInfo( type, name );
            this.systemVariableMap[info] = info;
        }

        private void InitializeSystemVariableMap()
        {
            this.AddSystemVariable( ParentObjectType.Extension, VARIABLE_NAME_COMMPROTOCOL );
            this.AddSystemVariable( ParentObjectType.Extension, VARIABLE_NAME_SERIALNO );
            this.AddSystemVariable( ParentObjectType.Extension, VARIABLE_NAME_CLOUD_NAME );
            this.AddSystemVariable( ParentObjectType.Extension, VARIABLE_NAME_FIRMWARE_VERSION );
            this.AddSystemVariable( ParentObjectType.Extension, VARIABLE_NAME_MODEL );
            this.AddSystemVariable(ParentObjectType.Extension, VARIABLE_NAME_SAMPLING);
            this.AddSystemVariable(ParentObjectType.Extension, VARIABLE_NAME_DIAGNOSTIC_INFO);
            this.AddSystemVariable(ParentObjectType.Extension, VARIABLE_NAME_LASTSTATUS);
            this.AddSystemVariable(ParentObjectType.Extension, VARIABLE_NAME_ENTRY);
        }

		private void AddUserVariable(ParentObjectType type, string name)
		{
            UserVariableInfo info = new UserVariableInfo( type, name );
            this.userVariableMap[info] = info;
		}

		private void InitializeUserVariableMap()
		{ this.AddUserVariable( ParentObjectType.Extension, VARIABLE_NAME_COLLECTDATA); }

		protected override void DisposeManagedObjects()
		{ }

		/// <summary>
		/// Reverses FinalInitialize: it leaves sync sampling, removes the address from the base
		/// station, then disposes the node. The null check covers an extension whose option parsing
		/// threw before the node feature was created.
		/// </summary>
		protected override void DisposeUnmanagedObjects()
		{
            if (WirelessNodeFeature != null)
            {
                this.WirelessNodeFeature.LeaveSyncSampling(this.BaseStationFeature);
                BaseStationFeature.RemoveWirelessNode(WirelessNodeFeature.AddressNo);
                WirelessNodeFeature.Dispose();
            }
		}
        #endregion

        #region property
        /// <summary>
		/// CAPIのAttribute関数に対応します。
		/// </summary>
		public override int Attribute
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		/// <summary>
		/// CAPIの Execute関数に対応します。
		/// </summary>
		/// <param name="bstrCommand"></param>
		/// <param name="vntParam"></param>
		/// <returns></returns>
		protected override object FinalExecute( string bstrCommand, object vntParam )
		{
            // Upper-casing the incoming name, together with the upper-cased constants, makes
            // command matching case-insensitive.
            string command = bstrCommand.ToUpper();
            if (command.Equals(COMMANDNAME_SETTOIDLE.ToUpper()))
            {
                return this.SetToIdle();
            }
            else if (command.Equals(COMMANDNAME_PING.ToUpper()))
            {
                return this.Ping();
            }
            else if (command.Equals(COMMANDNAME_GETACTIVECHANNELS.ToUpper()))
            {
                return this.GetActiveChannels();
            }
            else if (command.Equals(COMMANDNAME_ENTRYSAMPLING.ToUpper()))
            {
                return this.EntrySyncSampling();
            }
            else
            {
                // Any name that matches none of the four commands raises an invalid-command CAO
                // error.
                Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidCommand);
				return null;
            }
		}

		/// <summary>
		/// CAPIのHelp関数に対応します。
		/// </summary>
		public override string Help
		{
			get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		/// <summary>
		/// CAPIのID関数に対応します。
		/// </summary>
		public override object ID
		{
			get
			{
				throw new NotImplementedException( "The method or operation is not implemented." );
			}
			set
			{
				throw new NotImplementedException( "The method or operation is not implemented." );
			}
		}

		/// <summary>
		/// CAPIのVariableNames関数に対応します。
		/// </summary>
		/// <param name="bstrOption"></param>
		/// <returns></returns>
		public override object get_VariableNames( string bstrOption )
		{
			// Only Extension-owned names are collected, and the option argument is ignored. With
			// the maps built in the constructor, the result holds the nine "@" system names plus
			// COLLECTDATA<??>.
			List<string> list = new List<string>();
			foreach( SystemVariableInfo info in systemVariableMap.Keys )
			{
				if( info.ParentObject == ParentObjectType.Extension )
					list.Add( info.Name );
			}
			foreach( UserVariableInfo info in userVariableMap.Keys )
			{
				if( info.ParentObject == ParentObjectType.Extension )
					list.Add( info.Name );
			}

			return list.ToArray();
		}

		/// <summary>
		/// Returns the map itself, not a copy, so a caller sees and can change the same entries
		/// this object uses.
		/// </summary>
		public Dictionary<SystemVariableInfo, SystemVariableInfo> GetSystemVariableMap()
		{
			return systemVariableMap;
		}

		public Dictionary<UserVariableInfo, UserVariableInfo> GetUserVariableMap()
		{
			return userVariableMap;
		}

		/// <summary>
		/// CreateVariableのオーバーライド実装
		/// </summary>
		/// <param name="name">変数名</param>
		/// <param name="option">変数オプション</param>
		/// <returns></returns>
		protected override CaoManagedProvVariableBase CreateVariable( string name, string option )
		{
			// The name and option are not passed to the new variable at this point.
			return new CaoManagedProvVariable();
		}
	#endregion
	#region ***Option解析***
        /// <summary>
        /// Returns the parsed node address. A missing key raises required-parameter-not-found, and
        /// a value that is not a uint raises invalid-parameter. For example, "5" gives 5, while
        /// "-1" or "abc" fails uint.TryParse.
        /// </summary>
        private uint ParseAddressNoOption(string optionString)
        {
            OptionStringParser parser = new OptionStringParser(optionString);
            uint addressNo = 0;
            if (parser.ContainsKey(PARAM_ADDRESSNO))
            {
                
                if (!uint.TryParse(parser[PARAM_ADDRESSNO], out addressNo))
                {
                    Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidParameter);
                }
            }
            else
            {
                Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorRequiredParameterNotFound);
            }
            return addressNo;
        }

        private bool ContainsSamplingOption(string optionString)
        {
            OptionStringParser parser = new OptionStringParser(optionString);
            return parser.ContainsKey(PARAM_SAMPLING);
        }

        /// <summary>
        /// Converts the Sampling text to the mscl sample-rate enum by its numeric value. The text
        /// must parse as an int, and that int must be a defined enum member; otherwise an
        /// invalid-sampling-rate error is thrown. Enum.TryParse on a numeric string succeeds even
        /// for undefined numbers, so IsDefined is the check that rejects them.
        /// </summary>
        private mscl.WirelessTypes.WirelessSampleRate ParseSamplingOption(string optionString)
        {
            OptionStringParser parser = new OptionStringParser(optionString);
            mscl.WirelessTypes.WirelessSampleRate wirelessSampleRate = mscl.WirelessTypes.WirelessSampleRate.sampleRate_1Hz;
            if (parser.ContainsKey(PARAM_SAMPLING))
            {
                int rate = 0;
                if (!int.TryParse(parser[PARAM_SAMPLING], out rate))
                {
                    Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidSamplingRate);
                }
                if (!Enum.TryParse(rate.ToString(), out wirelessSampleRate) || !Enum.IsDefined(typeof(mscl.WirelessTypes.WirelessSampleRate), wirelessSampleRate))
                {
                    Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidSamplingRate);
                }
            }
            return wirelessSampleRate;
        }
   #endregion
   #region コマンド系のメソッド
       /// <summary>
       /// The device state the node reports after the call is returned as its numeric code in a
       /// ushort.
       /// </summary>
       private ushort SetToIdle()
       {
            mscl.DeviceState deviceState = this.WirelessNodeFeature.SetToIdle();
           return (ushort)deviceState;
       }
       private bool Ping()
       {
            return this.WirelessNodeFeature.Ping();
       }
       private object GetActiveChannels()
       {
            return WirelessNodeFeature.GetActiveChannels();
       }
       /// <summary>
       /// This is the same entry step that FinalInitialize runs, but here its exceptions reach the
       /// caller and its result is returned.
       /// </summary>
       private object EntrySyncSampling()
       {
            return WirelessNodeFeature.EntrySyncSampling(this.BaseStationFeature);
       }
   #endregion

       /// <summary>
       /// Names that begin with "@" must match a system constant exactly, because the switch is
       /// case-sensitive. Any other name is accepted if it begins with COLLECTDATA, so COLLECTDATA1
       /// and COLLECTDATA&lt;??&gt; both give a ChannelDataAccesser. Unknown names throw
       /// variable-not-found. Each call returns a new accessor that Initialize has not yet been
       /// called on.
       /// </summary>
       public AbstractAccesser GetAccesser(string variableName)
       {
            if (variableName.StartsWith("@"))
            {
				switch(variableName)
			   {
					// システム変数
					case VARIABLE_NAME_COMMPROTOCOL:        return new WirelessNodeCommProtocolAccesser();
					case VARIABLE_NAME_SERIALNO:            return new WirelessNodeSerialNoAccesser();             
					case VARIABLE_NAME_CLOUD_NAME:          return new WirelessNodeCloudNameAccesser();
					case VARIABLE_NAME_FIRMWARE_VERSION:    return new WirelessNodeFirmwareVersionAccesser();
					case VARIABLE_NAME_MODEL:               return new WirelessNodeModelAccesser();
					case VARIABLE_NAME_SAMPLING:            return new WirelessNodeSamplingAccesser();
					case VARIABLE_NAME_LASTSTATUS:          return new WirelessNodeLastStatusAccesser();
					case VARIABLE_NAME_DIAGNOSTIC_INFO:     return new WirelessNodeDiagnosticInfoAccesser();
					case VARIABLE_NAME_ENTRY:               return new EntryAccesser();					
					default:
					{
						throw  Marshal.GetExceptionForHR( ( int )EnumCaoError.CaoErrorVariableNotFound );
					}
			   }				
            }
            else
            {
                if (variableName.StartsWith(VARIABLE_NAME_COLLECTDATA_IDENTIFIER))
                {
                    return new ChannelDataAccesser();
                }
                else
                {
					throw Marshal.GetExceptionForHR((int)EnumCaoError.CaoErrorVariableNotFound );
                }
            }
       }
	}
}
