using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace BellNotifier
{
    [RunInstaller(true)]
    public class InstallerHelper : Installer
    {
        /// <summary>
        /// MainForm compares ServiceUrl against this placeholder to detect an install that never
        /// received a URL.
        /// </summary>
        public const string SERVICE_PLACEHOLDER = "{SERVICE_URL}";
        public const string LOCATION_PLACEHOLDER = "{LOCATION_ID}";

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            string srv = Context.Parameters["UrlValue"];
            string locationId = Context.Parameters["LocationId"];

            // Without both values the placeholders stay, so MainForm reports the missing
            // configuration instead of polling nowhere or failing to parse the location.
            if (string.IsNullOrEmpty(srv) || string.IsNullOrEmpty(locationId))
            {
                return;
            }

            // The installer's assemblypath parameter is the installed exe, so this targets its
            // config file. The placeholders must match the Settings defaults exactly, or nothing
            // is substituted.
            string configPath = Context.Parameters["assemblypath"] + ".config";
            string content = File.ReadAllText(configPath);

            content = content.Replace(SERVICE_PLACEHOLDER, srv);
            content = content.Replace(LOCATION_PLACEHOLDER, locationId);
            File.WriteAllText(configPath, content);
        }
    }
}
