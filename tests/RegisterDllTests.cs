using System;
using System.Collections;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using BHO_HelloWorld;
using Xunit;

public class RegisterDllTests
{
    static readonly string Dll = typeof(RegisterDll).Assembly.Location;

    // Runs a job and reads back the lines the stand-ins log; they are started without waiting.
    static string[] Logged(Action<RegisterDll> job, int lines)
    {
        string log = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("STUBS_LOG", log);
        job(new RegisterDll());
        for (int i = 0; i < 100 && File.ReadAllLines(log).Length < lines; i++)
            Thread.Sleep(100);
        return File.ReadAllLines(log);
    }

    [Fact]
    public void CommitRegistersTheAssemblyAndOpensTheInstallCompletePage()
    {
        string[] lines = Logged(r => r.Commit(new Hashtable()), 2);
        Assert.Contains("regasm.exe /codebase " + Dll, lines);
        Assert.Contains("iexplore.exe http://www.previewaddon.example/installcomplete.aspx", lines);
    }

    [Fact]
    public void UninstallUnregistersTheAssembly()
    {
        Assert.Equal(new[] { "regasm.exe /codebase /u " + Dll }, Logged(r => r.Uninstall(new Hashtable()), 1));
    }

    static object Stored()
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PreviewExt"))
            return key == null ? null : key.GetValue("regkey");
    }

    [Fact]
    public void InstallRecordsTheFirstInstallTimeOnce()
    {
        Registry.CurrentUser.DeleteSubKeyTree("Software\\PreviewExt", false);
        DateTime before = DateTime.Now;
        new RegisterDll().Install(new Hashtable());
        DateTime after = DateTime.Now;
        bool matches = false;
        for (DateTime t = before; t <= after.AddSeconds(1); t = t.AddSeconds(1))
            matches |= RegisterDll.EncodeTo64(t.ToString()).Equals(Stored());
        Assert.True(matches);

        // A reinstall keeps the first-install time.
        Registry.CurrentUser.CreateSubKey("Software\\PreviewExt").SetValue("regkey", "first");
        new RegisterDll().Install(new Hashtable());
        Assert.Equal("first", Stored());

        // The key there without the value gets one.
        Registry.CurrentUser.CreateSubKey("Software\\PreviewExt").DeleteValue("regkey");
        new RegisterDll().Install(new Hashtable());
        Assert.NotNull(Stored());
    }
}
