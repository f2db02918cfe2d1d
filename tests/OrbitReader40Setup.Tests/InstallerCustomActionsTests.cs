using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using Xunit;

namespace OrbitReader40.Install.Tests
{
    // The current directory stands for C:\ and belongs to the whole process: these tests run one at a time.
    [Collection("Installer")]
    public class InstallerCustomActionsTests
    {
        // Mono's installutil calls the protected OnBeforeInstall by reflection before Install.
        private static void OnBeforeInstall(Installer installer, IDictionary state)
        {
            try
            {
                // GetMethod finds Installer's own non-public OnBeforeInstall, and Invoke
                // dispatches virtually, so an override in InstallerCustomActions runs.
                typeof(Installer).GetMethod("OnBeforeInstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the hook throws, so rethrowing the inner exception
                // lets Assert.Throws see the InstallException itself.
                throw e.InnerException;
            }
        }

        // The remove call is logged once, and the driver folder and the uninstaller shortcut are gone.
        private static void AssertDriverRemoved(InstallerLayout layout)
        {
            // Comparing the whole array also fails if the remove call was logged twice or
            // alongside an add call.
            Assert.Equal(new[] { InstallerLayout.RemoveCall }, layout.DriverUtilityCalls);
            Assert.False(Directory.Exists(InstallerLayout.DriverFolder));
            Assert.False(File.Exists(InstallerLayout.Shortcut));
        }

        [Fact]
        public void InstallOnA64BitWindowsRegistersTheDriverOnce()
        {
            using (InstallerLayout layout = new InstallerLayout())
            {
                InstallerCustomActions installer = new InstallerCustomActions();
                Hashtable state = new Hashtable();
                // The same state hashtable goes to the hook and to Install, so anything the hook
                // stores in it reaches Install.
                OnBeforeInstall(installer, state);
                installer.Install(state);

                Assert.Equal(new[] { InstallerLayout.AddCall }, layout.DriverUtilityCalls);
            }
        }

        [Fact]
        public void BeforeInstallOnA32BitWindowsRemovesTheDriverAndStopsTheSetup()
        {
            using (InstallerLayout layout = new InstallerLayout(is64Bit: false))
            {
                InstallException e = Assert.Throws<InstallException>(() => OnBeforeInstall(new InstallerCustomActions(), new Hashtable()));

                Assert.Equal("This insaller is for 64 bit OS.", e.Message);
                AssertDriverRemoved(layout);
            }
        }

        [Fact]
        public void RollbackRemovesTheDriver()
        {
            using (InstallerLayout layout = new InstallerLayout())
            {
                new InstallerCustomActions().Rollback(new Hashtable());

                AssertDriverRemoved(layout);
            }
        }

        [Fact]
        public void InstallCompletesWithoutDriverUtility()
        {
            using (InstallerLayout layout = new InstallerLayout(withDriverUtility: false))
            {
                // With no DriverUtility.exe in the layout, Install must not throw, and an empty
                // call list means no log file was written.
                new InstallerCustomActions().Install(new Hashtable());

                Assert.Empty(layout.DriverUtilityCalls);
            }
        }

        [Fact]
        public void UninstallRemovesTheDriverAndTheLoggedOnUsersKeyMaps()
        {
            using (InstallerLayout layout = new InstallerLayout())
            {
                new InstallerCustomActions().Uninstall(null);

                AssertDriverRemoved(layout);
                Assert.All(InstallerLayout.CurrentUserKeyMaps, keyMap => Assert.False(File.Exists(keyMap)));
                Assert.True(File.Exists(InstallerLayout.OtherUserKeyMap));
            }
        }

        [Fact]
        public void UninstallCompletesWhenNothingIsInstalled()
        {
            using (InstallerLayout layout = new InstallerLayout(installed: false))
            {
                new InstallerCustomActions().Uninstall(null);

                // Even with no driver folder, the remove call is still made exactly once.
                Assert.Equal(new[] { InstallerLayout.RemoveCall }, layout.DriverUtilityCalls);
            }
        }
    }
}
