using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace BellNotifier
{
    public class InstallerHelperTests
    {
        [Fact]
        public void Install_WritesUrlAndLocationIntoTheExeConfig()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string exe = Path.Combine(folder, "BellNotifier.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BellNotifier.exe.config"), exe + ".config");

            var installer = new InstallerHelper { Context = new InstallContext() };
            installer.Context.Parameters["UrlValue"] = "http://127.0.0.1:8080/Shop/";
            installer.Context.Parameters["assemblypath"] = exe;
            // Without a location both placeholders stay, so the program reports the missing
            // configuration.
            installer.Install(new Hashtable());
            string config = File.ReadAllText(exe + ".config");
            Assert.Contains("<value>{SERVICE_URL}</value>", config);
            Assert.Contains("<value>{LOCATION_ID}</value>", config);

            installer.Context.Parameters["LocationId"] = "7";
            installer.Install(new Hashtable());
            config = File.ReadAllText(exe + ".config");
            Assert.Contains("<value>http://127.0.0.1:8080/Shop/</value>", config);
            Assert.Contains("<value>7</value>", config);
            Directory.Delete(folder, true);
        }
    }
}
