/*
 * Stands in as the file-level object of this provider, where almost every member throws
 * NotImplementedException. The only working members are get_VariableNames, which always reports an
 * empty list, and the two factory methods. The factories hand out new, uninitialized
 * CaoManagedProvFile and CaoManagedProvVariable instances. The dispose hooks have nothing to
 * release because the class holds no fields. FinalInitialize throws, so whatever initialization
 * path calls it fails at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// Stays hidden from COM; clients reach it only through the managed provider base.
    /// </summary>
    [Serializable()]
    [ComVisibleAttribute(false)]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        #region コントローラ

        #region システムメソッド
        /// <summary>
        /// Throws unconditionally, so a file object cannot finish initialization and none of its
        /// members hold usable state.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Empty because the class owns no managed or unmanaged resources.
        /// </summary>
        protected override void DisposeManagedObjects()
        { }

        protected override void DisposeUnmanagedObjects()
        { }

        #endregion
        #endregion

        #region CAOオブジェクト

        #region プロパティ

        /// <summary>
        /// This and the other file properties and operations below all throw, so callers must be
        /// ready for NotImplementedException on any of them.
        /// </summary>
        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Copy(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object DateCreated
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastAccessed
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastModified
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

        public override void Move(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Path
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Run(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Size
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Type
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object Value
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

        public override object get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns an empty string array rather than null, so callers that enumerate names get zero
        /// entries instead of an exception.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();
            return list.ToArray();
        }

        /// <summary>
        /// Ignores name and option and returns a bare instance; its own FinalInitialize will still
        /// throw.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        /// <summary>
        /// The returned variable only accepts a controller or extension parent in its
        /// FinalInitialize; with any other parent, such as this file, that method throws
        /// NotImplementedException.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion

        #endregion

    }
}
