// The shortest host that does for OrbitReader40Setup.dll what InstallUtil /u does on Windows,
// since Mono's installutil /u calls Install, not Uninstall.
using System.Configuration.Install;
using OrbitReader40.Install;

namespace OrbitReader40.Install.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            InstallerCustomActions installer = new InstallerCustomActions();
            // Arguments given as /name=value become the context's parameters.
            installer.Context = new InstallContext(null, args);
            // Uninstall gets no saved state.
            installer.Uninstall(null);
        }
    }
}
