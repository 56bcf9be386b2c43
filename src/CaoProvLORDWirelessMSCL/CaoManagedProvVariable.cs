/*
 * Exposes one named value as a CAO variable by delegating reads and writes to an AbstractAccesser.
 * The accesser comes from the parent during FinalInitialize. A controller parent supplies it along
 * with BaseStationFeature, and an extension parent supplies it along with WirelessNodeFeature. Any
 * other parent is rejected. Value must not be used before initialization succeeds, since it calls
 * through the accesser field.
 */
using System;
using System.Runtime.InteropServices;

using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    [Serializable()]
    [ComVisibleAttribute(false)]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        /// <summary>
        /// Set only in FinalInitialize; stays null if initialization never ran or threw.
        /// </summary>
        private AbstractAccesser accesser;

        /// <summary>
        /// Order matters: the accesser is fetched by name, then given the parent's feature, then
        /// given the option string.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            if (parent is CaoManagedProvController)
            {
                this.accesser = ((CaoManagedProvController)parent).GetAccesser(bstrName);
                this.accesser.Initialize(((CaoManagedProvController)parent).BaseStationFeature);
                this.accesser.SetOptionString(bstrOption);

            }
            else if (parent is CaoManagedProvExtension)
            { 
                accesser = ((CaoManagedProvExtension)parent).GetAccesser(bstrName);
                accesser.Initialize(((CaoManagedProvExtension)parent).WirelessNodeFeature);
                accesser.SetOptionString(bstrOption);
            }
            else
            {
                // Task, robot and file parents reach here and make variable creation fail.
                throw new NotImplementedException();
            }
        }

        protected override void DisposeManagedObjects()
        {

        }

        protected override void DisposeUnmanagedObjects()
        { }


        public override int Attribute
        {
            get { return 0; }
        }

        public override string Help
        {
            get { return ""; }
        }

        public override int Microsecond
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Pure pass-through: reading calls GetValue and writing calls PutValue on the accesser; a
        /// null accesser raises NullReferenceException.
        /// </summary>
        public override object Value
        {
            get
            {
                return this.accesser.GetValue();
            }
            set
            {
                this.accesser.PutValue(value);
            }
        }


        /// <summary>
        /// Maps the runtime type of base.Parent to a ParentObjectType member, testing in a fixed
        /// order. Any other parent type throws InvalidOperationException.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (base.Parent is CaoManagedProvController)
                return ParentObjectType.Controller;
            else if (base.Parent is CaoManagedProvTask)
                return ParentObjectType.Task;
            else if (base.Parent is CaoManagedProvRobot)
                return ParentObjectType.Robot;
            else if (base.Parent is CaoManagedProvExtension)
                return ParentObjectType.Extension;
            else if (base.Parent is CaoManagedProvFile)
                return ParentObjectType.File;
            else
                throw new System.InvalidOperationException();
        }
    }
}
