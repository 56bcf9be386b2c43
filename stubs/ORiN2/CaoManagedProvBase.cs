// Stand-in for the ORiN2 SDK (DENSO), which no registry serves: the base classes of a managed CAO provider.
// The CAO engine, which drives a provider over COM, is not here; the few public calls below (Connect, Disconnect,
// Execute, AddExtension, AddVariable, Dispose) are the engine's side, by which a host such as the example drives it.
using System;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// Common base of the CAO provider objects.
    /// </summary>
    public abstract class CaoManagedProvBase : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// The object that created this one; null for a controller.
        /// </summary>
        public CaoManagedProvBase Parent { get; private set; }

        /// <summary>
        /// Releases the object, as the engine does when its client releases it: runs the Dispose* overrides once.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.DisposeManagedObjects();
                this.DisposeUnmanagedObjects();
            }
        }

        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        /// <summary>
        /// Hands a child that the provider created to the engine: sets its parent and runs its FinalInitialize.
        /// </summary>
        protected T AddChild<T>(T child, string bstrName, string bstrOption) where T : CaoManagedProvBase
        {
            child.Parent = this;
            child.FinalInitialize(bstrName, bstrOption, this);
            return child;
        }
    }

    /// <summary>
    /// Base of a provider's extension object.
    /// </summary>
    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);

        public object Execute(string bstrCommand, object vntParam)
        {
            return this.FinalExecute(bstrCommand, vntParam);
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            return this.AddChild(this.CreateVariable(bstrName, bstrOption), bstrName, bstrOption);
        }
    }

    /// <summary>
    /// Base of a provider's variable object.
    /// </summary>
    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract int Microsecond { get; }

        public abstract object Value { get; set; }
    }

    /// <summary>
    /// Base of a provider's command object.
    /// </summary>
    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object Parameters { get; set; }

        public abstract int State { get; }

        public abstract int Timeout { get; set; }

        public abstract void Cancel();

        public abstract object Execute(int lOption);
    }

    /// <summary>
    /// Base of a provider's message object.
    /// </summary>
    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract object DateTime { get; }

        public abstract string Description { get; }

        public abstract string Destination { get; }

        public abstract int Number { get; }

        public abstract string Source { get; }

        public abstract object Value { get; }

        public abstract void Clear();

        public abstract void Reply(object vntData);
    }

    /// <summary>
    /// Base of a provider's file object.
    /// </summary>
    public abstract class CaoManagedProvFileBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract object DateCreated { get; }

        public abstract object DateLastAccessed { get; }

        public abstract object DateLastModified { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract string Path { get; }

        public abstract int Size { get; }

        public abstract string Type { get; }

        public abstract object Value { get; set; }

        public abstract void Copy(string bstrName, string bstrOption);

        public abstract void Delete(string bstrOption);

        public abstract void Move(string bstrName, string bstrOption);

        public abstract string Run(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    /// <summary>
    /// Base of a provider's robot object.
    /// </summary>
    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);

        public abstract void Change(string bstrName);

        public abstract void Chuck(string bstrOption);

        public abstract void Drive(int lNo, float fMov, string bstrOpt);

        public abstract void GoHome();

        public abstract void Halt(string bstrOption);

        public abstract void Hold(string bstrOption);

        public abstract void Move(int lComp, object vntPose, string bstrOpt);

        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);

        public abstract void Speed(int lAxis, float fSpeed);

        public abstract void Unchuck(string bstrOption);

        public abstract void Unhold(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    /// <summary>
    /// Base of a provider's task object.
    /// </summary>
    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string FileName { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract void Delete(string bstrOption);

        public abstract void Start(int lMode, string bstrOption);

        public abstract void Stop(int lMode, string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }
}
