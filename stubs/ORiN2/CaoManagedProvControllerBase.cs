// Stand-in for the ORiN2 SDK (DENSO), which no registry serves: the base of a provider's controller, with the CAO
// engine's side of it and the COM registration that regasm does, written to the per-user registry (emulated by Mono).
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CAOPROVLib;
using Microsoft.Win32;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// Base of a provider's controller object.
    /// </summary>
    public abstract class CaoManagedProvControllerBase : CaoManagedProvBase
    {
        private const string CLASSES_KEY = @"Software\Classes\";

        /// <summary>
        /// The controller's OnMessage event (CAOPROVLib._ICaoProvControllerEvents), which the host subscribes to.
        /// </summary>
        public event _ICaoProvControllerEvents_OnMessageEventHandler OnMessage;

        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object get_CommandNames(string bstrOption);

        public abstract object get_ExtensionNames(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_RobotNames(string bstrOption);

        public abstract object get_TaskNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract void FinalConnect(string bstrName, string bstrOption);

        protected abstract void FinalDisconnect();

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);

        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);

        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);

        public void Connect(string bstrName, string bstrOption)
        {
            this.FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            this.FinalDisconnect();
        }

        public object Execute(string bstrCommand, object vntParam)
        {
            return this.FinalExecute(bstrCommand, vntParam);
        }

        public CaoManagedProvExtensionBase AddExtension(string bstrName, string bstrOption)
        {
            return this.AddChild(this.CreateExtension(bstrName, bstrOption), bstrName, bstrOption);
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            return this.AddChild(this.CreateVariable(bstrName, bstrOption), bstrName, bstrOption);
        }

        /// <summary>
        /// Raises the OnMessage event with the message.
        /// </summary>
        protected void FireOnMessage(CaoManagedProvMessageBase message, int option)
        {
            _ICaoProvControllerEvents_OnMessageEventHandler handler = this.OnMessage;
            if (handler != null)
            {
                handler(message);
            }
        }

        /// <summary>
        /// Registers the type as the local server of the ProgId: CLSID\{GUID} with LocalServer32 and ProgID, and ProgId\CLSID.
        /// </summary>
        public static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = type.GUID.ToString("B").ToUpper();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CLASSES_KEY + @"CLSID\" + clsid))
            {
                key.SetValue(string.Empty, description);
                using (RegistryKey server = key.CreateSubKey("LocalServer32"))
                {
                    server.SetValue(string.Empty, type.Assembly.Location);
                }
                using (RegistryKey progIdKey = key.CreateSubKey("ProgID"))
                {
                    progIdKey.SetValue(string.Empty, progId);
                }
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CLASSES_KEY + progId + @"\CLSID"))
            {
                key.SetValue(string.Empty, clsid);
            }
        }

        /// <summary>
        /// Removes what RegasmRegisterLocalServer wrote for the type.
        /// </summary>
        public static void RegasmUnregisterLocalServer(Type type)
        {
            string clsidKey = CLASSES_KEY + @"CLSID\" + type.GUID.ToString("B").ToUpper();
            using (RegistryKey progIdKey = Registry.CurrentUser.OpenSubKey(clsidKey + @"\ProgID"))
            {
                if (progIdKey != null)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(CLASSES_KEY + progIdKey.GetValue(string.Empty), false);
                }
            }
            Registry.CurrentUser.DeleteSubKeyTree(clsidKey, false);
        }

        /// <summary>
        /// Calls, as regasm does, the [ComRegisterFunction] methods of the assembly's types.
        /// </summary>
        public static void RegisterComServer(Assembly assembly)
        {
            CallComFunctions(assembly, typeof(ComRegisterFunctionAttribute));
        }

        /// <summary>
        /// Calls, as regasm /u does, the [ComUnregisterFunction] methods of the assembly's types.
        /// </summary>
        public static void UnregisterComServer(Assembly assembly)
        {
            CallComFunctions(assembly, typeof(ComUnregisterFunctionAttribute));
        }

        private static void CallComFunctions(Assembly assembly, Type attribute)
        {
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (method.IsDefined(attribute, false))
                    {
                        method.Invoke(null, new object[] { type });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base of the controller of a provider that runs as a local (out-of-process) COM server.
    /// </summary>
    public abstract class CaoManagedProvOutprocessControllerBase : CaoManagedProvControllerBase
    {
    }
}
