using System;
using System.Diagnostics;
using System.IO;

namespace OrbitReader40.Install.Tests
{
    /// <summary>
    /// A fresh temporary folder made the current directory, standing for C:\ as Mono reads the installer's
    /// Windows paths (names with backslashes in the current folder), with the stand-in DriverUtility.exe.
    /// </summary>
    public sealed class InstallerLayout : IDisposable
    {
        public const string DriverFolder = "C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\OrbitReader40";
        public const string Shortcut = "C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\uninstaller.exe.lnk";
        public const string AddCall = "/type b /action a /d OrbitReader40 /n OR40 /l OrbitReader40 /p USB /default";
        public const string RemoveCall = "/type b /action r /l OrbitReader40";
        /// <summary>
        /// Both current-user key maps share one user folder, while OtherUserKeyMap prefixes "other"
        /// so that it names a different user, whose file uninstall must leave alone.
        /// </summary>
        public static readonly string[] CurrentUserKeyMaps = { KeyMap(Environment.UserName, "enu"), KeyMap(Environment.UserName, "VoiceProfiles") };
        public static readonly string OtherUserKeyMap = KeyMap("other" + Environment.UserName, "enu");

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory
        /// before it is changed, which lets Dispose go back to it.
        /// </summary>
        private readonly string _previousDirectory = Directory.GetCurrentDirectory();
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public InstallerLayout(bool is64Bit = true, bool withDriverUtility = true, bool installed = true)
        {
            Directory.CreateDirectory(_root);
            Directory.SetCurrentDirectory(_root);
            // Only this folder separates the default 64-bit layout from the 32-bit one.
            if (is64Bit)
                Directory.CreateDirectory("C:\\Program Files (x86)\\");
            if (withDriverUtility)
            {
                // Mono checks the literal name, then runs the file at the nested path: both must be runnable.
                string nested = "C:/Program Files/Freedom Scientific/Utilities/DriverUtility.exe";
                Directory.CreateDirectory(Path.GetDirectoryName(nested));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverUtility.exe"), nested);
                // WaitForExit lets chmod finish before the nested file is copied to its
                // literal-name twin.
                Process.Start("chmod", "+x \"" + nested + "\"").WaitForExit();
                File.Copy(nested, "C:\\Program Files\\Freedom Scientific\\Utilities\\DriverUtility.exe");
            }
            if (!installed)
                return;
            Directory.CreateDirectory(DriverFolder);
            File.WriteAllText(Path.Combine(DriverFolder, "OrbitReader40.dll"), "driver");
            File.WriteAllText(Shortcut, "shortcut");
            foreach (string keyMap in CurrentUserKeyMaps)
                File.WriteAllText(keyMap, "key map");
            File.WriteAllText(OtherUserKeyMap, "key map");
        }

        private static string KeyMap(string user, string folder)
        {
            return "C:\\Users\\" + user + "\\AppData\\Roaming\\Freedom Scientific\\JAWS\\18.0\\Settings\\" + folder + "\\Default.jkm";
        }

        public string[] DriverUtilityCalls
        {
            // A missing log means DriverUtility.exe never ran, which reads as an empty array
            // rather than an error. The relative name resolves in the current directory, which is
            // _root.
            get { return File.Exists("DriverUtility.log") ? File.ReadAllLines("DriverUtility.log") : new string[0]; }
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousDirectory);
            // The current directory was moved out of _root on the line above, so the recursive
            // delete does not remove the folder the process stands in.
            Directory.Delete(_root, true);
        }
    }
}
