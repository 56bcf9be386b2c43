/*
 * Stands in as the task object of this provider, and nearly every member throws
 * NotImplementedException. Only get_VariableNames works, returning an empty array. CreateVariable
 * hands out a new CaoManagedProvVariable. FinalInitialize throws, so whatever initialization path
 * calls it stops there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// Not exposed to COM directly; the provider base brokers access.
    /// </summary>
    [Serializable()]
    [ComVisibleAttribute(false)]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
    {
        #region タスク

        #region プロパティ
        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }


        public override void Delete(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override void Start(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Always yields an empty string array, never null.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();
            return list.ToArray();
        }

        /// <summary>
        /// Name and option are ignored here; the variable's own FinalInitialize rejects any parent
        /// that is not a controller or extension.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion

        #endregion


        #region 構築
        /// <summary>
        /// Public parameterless constructor, which the provider base can use to create tasks.
        /// </summary>
        public CaoManagedProvTask() { }

        #endregion

        #region システムメソッド
        /// <summary>
        /// Always throws, so task initialization cannot complete.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
        { }

        protected override void DisposeUnmanagedObjects()
        { }
        #endregion
    }
}
