/*
 * This is the command object for the CAO provider, built on the managed command base class. Its
 * initialization and dispose hooks do nothing. Cancel, Execute and every property accessor throw
 * NotImplementedException, so a client that reaches any of them gets an exception rather than a
 * value. The class holds no state of its own.
 */
using System.Runtime.InteropServices;
using System;
using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
	[Serializable]
	[ComVisible( false )]
	public class CaoManagedProvCommand : CaoManagedProvCommandBase
    {
		/// <summary>
		/// The name, option and parent are accepted but not stored, so nothing later in this class
		/// depends on them.
		/// </summary>
		protected override void FinalInitialize(
			string bstrName, string bstrOption, CaoManagedProvBase parent )
		{
        }

		protected override void DisposeManagedObjects()
		{ }

		protected override void DisposeUnmanagedObjects()
		{ }

		public override int Attribute { get { throw new NotImplementedException("The method or operation is not implemented."); } }

		public override void Cancel(){ throw new NotImplementedException("The method or operation is not implemented."); }

		/// <summary>
		/// The option argument is not looked at; the call throws before using it.
		/// </summary>
		public override object Execute( int lOption ){ throw new NotImplementedException("The method or operation is not implemented."); }

		public override string Help { get { throw new NotImplementedException("The method or operation is not implemented."); } }

		public override object ID { get{ throw new NotImplementedException("The method or operation is not implemented."); } set{ throw new NotImplementedException("The method or operation is not implemented."); } }

		public override object Parameters { get { throw new NotImplementedException("The method or operation is not implemented."); } set { throw new NotImplementedException("The method or operation is not implemented."); } }

		public override int State { get { throw new NotImplementedException("The method or operation is not implemented."); } }

		public override int Timeout { get { throw new NotImplementedException("The method or operation is not implemented."); } set { throw new NotImplementedException("The method or operation is not implemented."); } }
	}
}
