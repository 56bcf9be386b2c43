/*
 * This is a message value. Shorter constructors fill in the current local time and empty
 * description, source and destination for any argument left out. The fields are set once in the
 * full constructor and are only read afterwards through the matching properties. Clear and both
 * dispose hooks do nothing, and Reply throws NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
	/// <summary>
	/// CaoManagedMessageクラスの実装クラス
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid( "47b7a5bb-3906-4066-a1ef-351649bb1762" )]
	[ClassInterface( ClassInterfaceType.None )]
	public class CaoManagedProvMessage : CaoManagedProvMessageBase
	{
		private int _number;
		private object _value;
		private DateTime _datetime;
		private string _description;
		private string _source;
		private string _destination;

		#region ••• メッセージの含まれる処理
		/// <summary>
		/// System.DateTime is written in full because this class declares its own DateTime
		/// property. In an expression, that property would otherwise hide the type name.
		/// </summary>
		public CaoManagedProvMessage( int number, object value )
			: this( number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty )
		{
		}

		public CaoManagedProvMessage( int number, object value, DateTime datetime )
			: this( number, value, datetime, string.Empty, string.Empty, string.Empty )
		{
		}

		public CaoManagedProvMessage( int number, object value, DateTime datetime, string description )
			: this( number, value, datetime, description, string.Empty, string.Empty )
		{
		}

		public CaoManagedProvMessage( int number, object value, DateTime datetime, string description, string source )
			: this( number, value, datetime, description, source, string.Empty )
		{
		}

		/// <summary>
		/// Every shorter constructor chains to this one, which is the only place the fields are
		/// assigned.
		/// </summary>
		public CaoManagedProvMessage( int number, object value, DateTime datetime, string description, string source, string destination )
		{
			_number = number;
			_value = value;
			_datetime = datetime;
			_description = description;
			_source = source;
			_destination = destination;
		}

		protected override void DisposeManagedObjects()
		{
		}

		protected override void DisposeUnmanagedObjects()
		{
		}

		public override void Clear()
		{
		}

		/// <summary>
		/// メッセージに返信を行います。
		/// </summary>
		/// <param name="vntData"></param>
		public override void Reply( object vntData )
		{
			throw new System.NotImplementedException( "The method or operation is not implemented." );
		}

		#endregion

		#region ••• メッセージのメンバ pubic property
		/// <summary>
		/// メッセージ発生時刻を表すDateオブジェクトを取得します。
		/// </summary>
		public override object DateTime
		{
			// The stored DateTime is boxed and returned as object, the type the base class
			// declares.
			get { return _datetime; }
		}

		/// <summary>
		/// 任意の説明文を表す文字列を取得します。
		/// </summary>
		public override string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// メッセージの宛先を表す文字列を取得します。
		/// </summary>
		public override string Destination
		{
			get { return _destination; }
		}

		/// <summary>
		/// メッセージ番号を取得します。
		/// </summary>
		public override int Number
		{
			get { return _number; }
		}

		/// <summary>
		/// メッセージの送信元を表す文字列を取得します。
		/// </summary>
		public override string Source
		{
			get { return _source; }
		}

		/// <summary>
		/// メッセージの値を取得します
		/// </summary>
		public override object Value
		{
			get { return _value; }
		}
		#endregion
	}
}
