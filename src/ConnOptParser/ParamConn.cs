using System;


namespace ConnOptParser
{
	/// <summary>
	/// Parser can use parameter data container.
	/// </summary>
	public class ParamConn
	{
		#region コンストラクタ

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ParamConn() { }

		#endregion


		#region プロパティ

		/// <summary>
		/// [get/set]Connection type.
		/// </summary>
		public ConnType Type { get; set; }

		#endregion


		#region メソッド

		/// <summary>
		/// Copy<P></P>
		/// <para>メンバーごとのコピーを返す</para>
		/// </summary>
		public virtual ParamConn Clone()
		{
			// Shallow copy. Value members are duplicated, but reference-type members added by
			// subclasses are shared with the original.
			return (ParamConn)this.MemberwiseClone();
		}

		#endregion
	}
}
