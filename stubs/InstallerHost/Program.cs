// Stand-in for Windows' installer host (InstallUtil or a setup's custom action), which can't be
// had here: Mono's installutil.exe gives an installer no Context and no parameters. It takes
// InstallUtil's command line, e.g. /UrlValue=http://127.0.0.1:8080/ /LocationId=2 BellNotifier.exe,
// and runs each [RunInstaller(true)] Installer of that exe through Install, then Commit.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallerHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: InstallerHost.exe [/Name=Value ...] path/to/assembly.exe");
                return 1;
            }

            // The assembly comes last, as an absolute path on Linux also starts with '/'. Mono's
            // InstallContext lowercases whole arguments, values too, so the pairs are set here.
            var context = new InstallContext();
            for (int i = 0; i < args.Length - 1; i++)
            {
                string[] pair = args[i].TrimStart('/', '-').Split(new[] { '=' }, 2);
                context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
            }

            string assemblyPath = Path.GetFullPath(args[args.Length - 1]);
            context.Parameters["assemblypath"] = assemblyPath;

            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
            {
                var attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (attribute == null || !attribute.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                {
                    continue;
                }

                var installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                var state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);
                Console.WriteLine(type.FullName + " installed in " + assemblyPath);
            }

            return 0;
        }
    }
}
