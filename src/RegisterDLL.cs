using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Microsoft.Win32;
using System.Configuration.Install;
using System.Security;
using System.Security.Permissions;
using System.Collections;
using System.Diagnostics;

using System.Runtime.InteropServices;

namespace BHO_HelloWorld
{
    /// <summary>
    /// RunInstaller(true) lets the install tooling find and run this class when the assembly is
    /// installed.
    /// </summary>
    [RunInstaller(true)]
    public class RegisterDll : System.Configuration.Install.Installer
    {
        public RegisterDll()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
        }

        // Override the 'Commit' method of the Installer class.
        [SecurityPermission(SecurityAction.Demand)]
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

            // Get the path to regasm.exe.
            string path = System.IO.Path.Combine(RuntimeEnvironment.
                GetRuntimeDirectory(), "regasm.exe");

            // Get the path to the bundled assembly (our plug-in).
            string assemblyPath = this.GetType().Assembly.Location;  

            // Process.Start returns without waiting, so regasm may still be running when Commit
            // returns, and its exit code is never read. /codebase records this file's location so
            // COM loads the library from where it was installed.
            Process.Start(path, "/codebase \"" + assemblyPath + "\"");
            Process.Start("iexplore.exe", "http://www.previewaddon.example/installcomplete.aspx");
        }

        // Override the install method to be sure our regkey
        // exists (created ONLY if we're installing new)
        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            Craigslist.QuickRegistry registry = new Craigslist.QuickRegistry();
            // Any exception in this block leads to the catch, which rewrites the value, so the
            // first-install time is kept only if both calls succeed.
            try
            {
                // Can we get to the key? :)
                registry.OpenKey("HKEY_CURRENT_USER", "Software\\PreviewExt", false);
                
                // Get our regkey
                string regKey = registry.GetValue("regkey").ToString();
            }
            catch
            {
                // We weren't able to, therefore it doesn't exist OR we lack permission
                // 
                // If the permissions are there but the key doesn't exist,
                // we're saying we're a newer installation. 

                // Create the reg key named PreviewExt       
                registry.CreateKey("HKEY_CURRENT_USER", "Software\\PreviewExt");
                // The text follows the current culture and local time.
                registry.SetValue("regkey", EncodeTo64(DateTime.Now.ToString()));
            }
        }

        // Quick method to help us get our encoding done
        public static string EncodeTo64(string toEncode)
        {
            // ASCII turns characters outside 0–127 into '?', so some culture formats won't decode
            // back exactly.
            byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode);
            // Each 3 bytes become 4 characters, so a 19-character time gives 28 characters.
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        // Override the 'Uninstall' method.
        [SecurityPermission(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            // Get the path to regasm.exe.
            string path = System.IO.Path.Combine(RuntimeEnvironment.
                GetRuntimeDirectory(), "regasm.exe");
            // Get the path to the bundled assembly (our plug-in).
            string assemblyPath = this.GetType().Assembly.Location;  

            // /u undoes the Commit registration and needs the same assembly path; wait for it, as
            // the library may be removed once Uninstall returns.
            Process.Start(path, "/codebase /u \"" + assemblyPath + "\" ").WaitForExit();
        }
    } 
}
