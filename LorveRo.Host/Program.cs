using System;
using System.IO;
using System.Windows.Forms;
using LorveRo.Host.Common;
using Microsoft.Owin.Hosting;

namespace LorveRo.Host
{
    public static class Program
    {
        public const string BaseAddress = "http://localhost:8765/";

        /// <summary>
        /// Starts the signing service on BaseAddress and keeps the process alive for the dialogs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            using (StartHost())
            {
                Application.Run();
            }
        }

        /// <summary>
        /// Copies the default signature template and timestamp settings where they are missing,
        /// then starts the Web API host.
        /// </summary>
        public static IDisposable StartHost()
        {
            CopyDefaultConfig(ConfigFile.fTemplate, "Template");
            CopyDefaultConfig(ConfigFile.fTSA, "TSA");
            return WebApp.Start<Startup>(BaseAddress);
        }

        private static void CopyDefaultConfig(string configFile, string folder)
        {
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string target = Path.Combine(appdataPath, configFile.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(target))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", folder, Path.GetFileName(target)), target);
            }
        }
    }
}
