using System;
using System.Collections;
using Microsoft.Win32;
using BHO_HelloWorld;
using Xunit;

public class InstallTests
{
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
        for (DateTime t = before.AddSeconds(-1); t <= after.AddSeconds(1); t = t.AddSeconds(1))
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
