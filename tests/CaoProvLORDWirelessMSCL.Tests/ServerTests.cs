/*
 * Checks the provider's COM local-server entry point and its installer against the current user's
 * registry. Main is invoked through the assembly entry point while console output is captured, and
 * the test checks that the ProgID and controller class are printed. The installer's Commit and
 * Uninstall are checked by reading the CLSID and ProgID keys under HKEY_CURRENT_USER.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    public class ServerTests
    {
        private const string CLSID_KEY = @"Software\Classes\CLSID\{5F8F0450-7C67-4073-A95B-35B59537A898}";
        /// <summary>
        /// The ProgID's CLSID subkey must hold the same GUID as CLSID_KEY, and that link is
        /// asserted after Commit.
        /// </summary>
        private const string PROGID_KEY = @"Software\Classes\CaoProv.LORD.WirelessMSCL\CLSID";

        [Fact]
        public void Main_RunsTheComServerOfTheController()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                typeof(CaoManagedProvController).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Console output is restored in finally so that an entry point that throws does
                // not leave later output going to the StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("CaoProv.LORD.WirelessMSCL (CaoProvLORDWirelessMSCL.CaoManagedProvController)", output.ToString());
        }

        [Fact]
        public void Installer_RegistersAndRemovesTheLocalServer()
        {
            // This records whether the server was already registered. Because Uninstall deletes
            // the keys, finally re-commits only in that case, so a machine that had no
            // registration is left without one.
            bool registered = Registry.CurrentUser.OpenSubKey(CLSID_KEY) != null;
            ProviderInstaller installer = new ProviderInstaller();
            try
            {
                installer.Commit(new Hashtable());
                Assert.Equal("LORD WirelessMSCL CAO Provider", Registry.CurrentUser.OpenSubKey(CLSID_KEY).GetValue(""));
                // LocalServer32 points at the assembly holding the controller, so COM starts that
                // executable as the server.
                Assert.Equal(typeof(CaoManagedProvController).Assembly.Location, Registry.CurrentUser.OpenSubKey(CLSID_KEY + @"\LocalServer32").GetValue(""));
                Assert.Equal("CaoProv.LORD.WirelessMSCL", Registry.CurrentUser.OpenSubKey(CLSID_KEY + @"\ProgID").GetValue(""));
                Assert.Equal("{5F8F0450-7C67-4073-A95B-35B59537A898}", Registry.CurrentUser.OpenSubKey(PROGID_KEY).GetValue(""));

                installer.Uninstall(new Hashtable());
                Assert.Null(Registry.CurrentUser.OpenSubKey(CLSID_KEY));
                Assert.Null(Registry.CurrentUser.OpenSubKey(PROGID_KEY));
            }
            finally
            {
                if (registered)
                {
                    installer.Commit(new Hashtable());
                }
            }
        }
    }
}
