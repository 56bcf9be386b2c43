/*
 * Ties the provider's COM registration to the .NET installer lifecycle. Commit registers the
 * executing assembly as a COM server through CaoManagedProvControllerBase, and Rollback and
 * Uninstall both unregister it.
 */
using System.Reflection;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;
using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ProviderInstaller:Installer
    {
        /// <summary>
        /// Called after the install has completed
        /// </summary>
        public override void Commit(IDictionary stateSaver)
        {
            CaoManagedProvControllerBase.RegisterComServer(Assembly.GetExecutingAssembly());
        }

        public override void Rollback(IDictionary savedState)
        {
            CaoManagedProvControllerBase.UnregisterComServer(Assembly.GetExecutingAssembly());
        }

        public override void Uninstall(IDictionary savedState)
        {
            CaoManagedProvControllerBase.UnregisterComServer(Assembly.GetExecutingAssembly());
        }
    }
}
