/*
 * Registers an OrbitReader40 braille driver with an external driver utility during install, and
 * removes that registration and its files on rollback and uninstall. Before installing, the
 * absence of the x86 program files folder is taken to mean the system is not 64-bit; the same
 * cleanup as rollback then runs, and the install is aborted. Failures to start or run the utility
 * are swallowed, so the folder and shortcut cleanup that follows always gets its turn. Uninstall
 * also asks WMI for the logged-on user and deletes two settings files from that user's roaming
 * profile. CustomParameters reads two named values from the install context or from saved state,
 * and TopMostMessageBox shows messages above other windows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management; 


namespace OrbitReader40.Install
{
    /// <summary>
    /// This class is used to manage parameters passed to the custom action.
    /// </summary>
    /// <remarks>
    /// This class is primarily used in case these parameters need to be "saved" somehow.
    /// </remarks>
    public class CustomParameters
    {
        /// <summary>
        /// Key names shared by the context lookup, the saved-state lookup and the state-saver
        /// helper, so all three read and write the same entries.
        /// </summary>
        public class Keys
        {
            public const string MyCustomParameter = "MyCustomParameter";
            public const string MyOtherCustomParameter = "MyOtherCustomParameter";
        }

        public string MyCustomParameter
        {
            get { return _myCustomParameter; }
        }
        private string _myCustomParameter = null;

        public string MyOtherCustomParameter
        {
            get { return _myOtherCustomParameter; }
        }
        private string _myOtherCustomParameter = null;

        /// <summary>
        /// Reads both values from the installer's parameters; a parameter that was not passed comes
        /// back as null from that dictionary, so the property stays null.
        /// </summary>
        public CustomParameters(InstallContext installContext)
        {
            _myCustomParameter = installContext.Parameters[Keys.MyCustomParameter];
            _myOtherCustomParameter = installContext.Parameters[Keys.MyOtherCustomParameter];
        }

        /// <summary>
        /// Reads from a saved-state dictionary. A missing key leaves the field null, while a
        /// present value that is not a string makes the cast throw.
        /// </summary>
        public CustomParameters(IDictionary savedState)
        {
            if (savedState.Contains(Keys.MyCustomParameter))
                _myCustomParameter = (string)savedState[Keys.MyCustomParameter];
            
            if (savedState.Contains(Keys.MyOtherCustomParameter))
                _myOtherCustomParameter = (string)savedState[Keys.MyOtherCustomParameter];
        }
    }

    /// <summary>
    /// This class contains the custom actions to perform when OrbitReader40 is installed.
    /// </summary>
    [RunInstaller(true)]
    public partial class InstallerCustomActions : Installer
    {
        /// <summary>
        /// Constructor, doesn't really do much.
        /// </summary>
        public InstallerCustomActions()
        {
            InitializeComponent();
        }

		// Override the 'OnBeforeInstall' method
		protected override void OnBeforeInstall( IDictionary savedState )
        {
            // The base handling runs first, before the 64-bit check can throw.
            base.OnBeforeInstall( savedState );

            // The existence of this folder is the only 64-bit test; when it is missing, the block
            // below cleans up and aborts.
            DirectoryInfo dir64 = new DirectoryInfo("C:\\Program Files (x86)\\");

            if (!dir64.Exists) {
            
                // Runs the driver utility with the same removal arguments used by Rollback and
                // Uninstall, hidden and without shell execute.
                ProcessStartInfo driverCP = new ProcessStartInfo();
                driverCP.CreateNoWindow = false;
                driverCP.UseShellExecute = false;
                driverCP.FileName = "C:\\Program Files\\Freedom Scientific\\Utilities\\DriverUtility.exe";
                driverCP.WindowStyle = ProcessWindowStyle.Hidden;
                driverCP.Arguments = "/type b /action r /l OrbitReader40 ";

                // Any exception from starting or waiting on the utility, such as a missing
                // executable, is swallowed so the deletions below still run.
                try
                {
                    using (Process exeProcess = Process.Start(driverCP))
                    {
                        exeProcess.WaitForExit();
                    }
                }
                catch
                {
                }

                // The recursive delete removes the driver folder with all its contents; it is
                // skipped when the folder is absent.
                DirectoryInfo d = new DirectoryInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\OrbitReader40");
                if (d.Exists)
                {
                    d.Delete(true);
                }


                FileInfo file = new FileInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\uninstaller.exe.lnk");
                if (file.Exists)
                {
                    file.Delete();
                }

                // Throwing InstallException stops the installation, and its message is the one
                // reported.
                throw new InstallException("This insaller is for 64 bit OS.");
            }

		}

		/// <summary>
		/// Undoes Install with the same three removal steps used before install and on uninstall,
		/// then lets the base class roll back.
		/// </summary>
		public override void Rollback( IDictionary savedState )
		{

            ProcessStartInfo driverCP = new ProcessStartInfo();
            driverCP.CreateNoWindow = false;
            driverCP.UseShellExecute = false;
            driverCP.FileName = "C:\\Program Files\\Freedom Scientific\\Utilities\\DriverUtility.exe";
            driverCP.WindowStyle = ProcessWindowStyle.Hidden;
            driverCP.Arguments = "/type b /action r /l OrbitReader40 ";

            try
            {
                using (Process exeProcess = Process.Start(driverCP))
                {
                    exeProcess.WaitForExit();
                }
            }
            catch
            {
            }

            DirectoryInfo d = new DirectoryInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\OrbitReader40");
            if (d.Exists)
            {
                d.Delete(true);
            }


            FileInfo file = new FileInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\uninstaller.exe.lnk");
            if (file.Exists)
            {
                file.Delete();
            }

			// Let the base class handle the rollback
			base.Rollback( savedState );
		}

        /// <summary>
        /// Unlike the other three utility calls, this one passes the add action with extra options.
        /// The base Install runs only after the utility exits, and it runs even if the utility
        /// failed.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            ProcessStartInfo driverCP = new ProcessStartInfo();
            driverCP.CreateNoWindow = false;
            driverCP.UseShellExecute = false;
            driverCP.FileName = "C:\\Program Files\\Freedom Scientific\\Utilities\\DriverUtility.exe";
            driverCP.WindowStyle = ProcessWindowStyle.Hidden;
            driverCP.Arguments = "/type b /action a /d OrbitReader40 /n OR40 /l OrbitReader40 /p USB /default";

            try
            {
                using (Process exeProcess = Process.Start(driverCP))
                {
                    exeProcess.WaitForExit();
                }
            }
            catch
            {
            }
            base.Install(stateSaver);
        }

        /// <summary>
        /// Replaces existing entries instead of always calling Add, because IDictionary.Add throws
        /// on a duplicate key. Null values are stored as they are.
        /// </summary>
        private void SaveCustomParametersInStateSaverDictionary(IDictionary stateSaver, CustomParameters customParameters)
        {
            // Save (or replace) this parameter in the state saver.
            if (stateSaver.Contains(CustomParameters.Keys.MyCustomParameter))
                stateSaver[CustomParameters.Keys.MyCustomParameter] = customParameters.MyCustomParameter;
            else
                stateSaver.Add(CustomParameters.Keys.MyCustomParameter, customParameters.MyCustomParameter);

            // Save (or replace) this parameter in the state saver.
            if (stateSaver.Contains(CustomParameters.Keys.MyOtherCustomParameter))
                stateSaver[CustomParameters.Keys.MyOtherCustomParameter] = customParameters.MyOtherCustomParameter;
            else
                stateSaver.Add(CustomParameters.Keys.MyOtherCustomParameter, customParameters.MyOtherCustomParameter);
        }

        public override void Uninstall(IDictionary savedState)
        {

            ProcessStartInfo driverCP = new ProcessStartInfo();
            driverCP.CreateNoWindow = false;
            driverCP.UseShellExecute = false;
            driverCP.FileName = "C:\\Program Files\\Freedom Scientific\\Utilities\\DriverUtility.exe";
            driverCP.WindowStyle = ProcessWindowStyle.Hidden;
            driverCP.Arguments = "/type b /action r /l OrbitReader40 ";

            try
            {
                using (Process exeProcess = Process.Start(driverCP))
                {
                    exeProcess.WaitForExit();
                }
            }
            catch
            {
            }

            DirectoryInfo d = new DirectoryInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\OrbitReader40");
            if (d.Exists)
            {
                d.Delete(true);
            }


            FileInfo file = new FileInfo("C:\\Program Files\\Freedom Scientific\\Shared\\Drivers\\Braille\\1.0\\ThirdParty\\uninstaller.exe.lnk");
            if (file.Exists)
            {
                file.Delete();
            }
            // Queries the local WMI namespace for the computer system to learn the interactive
            // user; if several objects come back, the loop keeps the last one's UserName.
            ManagementScope theScope = new ManagementScope("\\\\.\\root\\cimv2") ;
            ObjectQuery theQuery = new ObjectQuery("SELECT * FROM Win32_ComputerSystem")  ;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(theScope, theQuery) ;

            string userName = string.Empty;

            foreach (ManagementObject currentObject in searcher.Get())
            {
                userName = currentObject["UserName"].ToString() ; 
            }

            string pcUserName = userName.Substring(userName.LastIndexOf("\\") + 1) ;
            // Builds the path under that user's profile folder and deletes the settings file only
            // if it exists. The next block does the same for a second location.
            file = new FileInfo("C:\\Users\\" + pcUserName + "\\AppData\\Roaming\\Freedom Scientific\\JAWS\\18.0\\Settings\\enu\\Default.jkm");
            if (file.Exists)
            {
                file.Delete();
            }

            file = new FileInfo("C:\\Users\\" + pcUserName + "\\AppData\\Roaming\\Freedom Scientific\\JAWS\\18.0\\Settings\\VoiceProfiles\\Default.jkm");
            if (file.Exists)
            {
                file.Delete();
            }

            // Let the base class uninstall what needs to be uninstalled.
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Private utility function to print a message to the user.
        /// </summary>
        /// <param name="message">to print.</param>
        private void PrintMessage(string message)
        {
            // Goes through TopMostMessageBox so the message is not hidden behind the installer
            // window.
            TopMostMessageBox.Show(message, "OrbitReader40 Installer", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Private utility function to dump the contents of the installer context.
        /// </summary>
        private void DumpContext()
        {
            // Lists every context parameter as a tab-indented "Key: name = value" line in an
            // ordinary information box.
            StringBuilder message = new StringBuilder();
            message.Append("Contents of Context.Parameters:\r\n");
            foreach (string key in Context.Parameters.Keys)
                message.AppendFormat("\tKey: {0} = {1}\r\n", key, Context.Parameters[key]);
            MessageBox.Show(message.ToString(), "Contents of the Installer context.", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shows a message box owned by a tiny topmost form, which lifts the box above other
        /// windows.
        /// </summary>
        public static class TopMostMessageBox
        {
            public static DialogResult Show(string message)
            {
                return Show(message, string.Empty, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string message, string title)
            {
                return Show(message, title, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
            {
                // A 1x1 form is shown, focused and made topmost before it is passed as the owner
                // of the message box.
                Form topmostForm = new Form();
                topmostForm.Size = new System.Drawing.Size(1, 1);
                topmostForm.StartPosition = FormStartPosition.Manual;
                System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
                topmostForm.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
                topmostForm.Show();  // Ensure that the window shows up.
                topmostForm.Focus();
                topmostForm.BringToFront();
                topmostForm.TopMost = true;
                DialogResult result = MessageBox.Show(topmostForm, message, title, buttons);
                // The owner form is disposed once the box closes, and the user's button choice is
                // returned.
                topmostForm.Dispose();
                return result;
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
           
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose and only if InitializeComponent
            // created them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
