/*
 * Hosts the WiX Burn bootstrapper application. Run parses the command line, builds the
 * UWDInstallBundle model and loads its configuration. It stops early with an error popup when the
 * model is blocked or when it cannot take a per-bundle named mutex. Otherwise it composes the
 * installer window through a MEF container that exports this object, the engine and
 * IInteractionService, starts package detection and pumps the WPF dispatcher until the window
 * closes. ShutdownSequence is the common exit: it picks the exit code, ends dispatcher frames,
 * calls Engine.Quit and releases the mutex, while the IInteractionService members let other code
 * post work to the window's UI thread.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using BootstrapperUX.Interfaces;
using BootstrapperUX.Models;
using BootstrapperUX.Views;
using CommonUtils;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(BootstrapperUX.UWDBootstrapper))]

namespace BootstrapperUX
{
    /// <summary>
    /// Boostrapper Application Main Entry here and is called from the ROOT Embedded Bundle Executable
    /// </summary>
    public class UWDBootstrapper : BootstrapperApplication, IInteractionService
    {
        /// <summary>
        /// Base of the mutex name; the Global\ prefix puts the mutex in the machine-wide kernel
        /// namespace, so instances running in other sessions see the same lock.
        /// </summary>
        private const string UWDBOOTSTRAPPER_LOCK_NAME = @"Global\UWD_BOOTSTRAPPER_COEX_LOCK";
        /// <summary>
        /// Created by GetSingletonMutex; ReleaseSingletonMutex releases, disposes and clears it at
        /// shutdown.
        /// </summary>
        private Mutex m_singletonInstallLock;
        private UWDInstallBundle m_model;
        private Window m_installerUIWindow;
        /// <summary>
        /// Native handle captured in Run through EnsureHandle; it stays IntPtr.Zero until then.
        /// </summary>
        private IntPtr m_installerUIWindowHandle;

        public const string CMD_DEBUG = "debug";
        public const string CMD_FCODE = "fcode";
        public const string CMD_IGNORE_REBOOT = "ignorereboot";
        public const string CMD_ENCRYPT = "encrypt";
        public const string CMD_OUTPUT = "output";

        public UWDInstallBundle Model
        {
            get { return this.m_model; }
        }

        public Window InstallerUIWindow
        {
            get { return this.m_installerUIWindow; }
        }

        /// <summary>
        /// Set in Run just before Dispatcher.Run, so the window's Closed handler calls
        /// InvokeShutdown on the same dispatcher that Run is blocked in.
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; }

        protected override void Run()
        {
            try
            {
                try
                {
                    Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Entry point of WiX - Run method");

                    // Set this instance of Engine in Logging callback class so that we can get hooking to the OnLog Event
                    Log.SetBurnEngine(this.Engine);

                    // The container is disposed only after the dispatcher loop and
                    // ShutdownSequence have finished, so the composed window and view models live
                    // for the whole session.
                    using (CompositionContainer container = this.SetupCompositionContainer())
                    {
                        // Process Command Line
                        CommandLineOptions cmds = new CommandLineOptions();
                        // Each key is mapped to the switch text that may appear on the bundle
                        // command line.
                        cmds.AddSwitch(CMD_DEBUG, "-dbg");
                        cmds.AddSwitch(CMD_FCODE, "-fcode");
                        cmds.AddSwitch(CMD_IGNORE_REBOOT, "-ignorereboot");
                        // Parsed before the model is built, because UWDInstallBundle receives the
                        // options in its constructor.
                        cmds.Parse(this.Command.GetCommandLineArgs());

                        // Create Model
                        this.m_model = new UWDInstallBundle(this, cmds);  
                        
                        // Load Configuration file
                        m_model.LoadConfiguration();

                        // A blocked result from configuration ends the run before any mutex is
                        // requested, so ShutdownSequence has no lock to release on this path.
                        if (this.m_model.Result == InstallBundleResult.Blocked)
                        {
                            ShowErrorMessage();

                            ShutdownSequence();
                            return;
                        }

                        // The name combines bundle name, version and bundle id, so only another
                        // instance of the same bundle and version is refused.
                        if (!GetSingletonMutex(generateUniqueMutexName(this.Engine.StringVariables["WixBundleName"], this.m_model.Version.ToString(), this.m_model.BundleId)))
                        {
                            Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "Unable to secure Bootstrapper mutex");
                            this.Model.ReturnCode = ReturnCode.INSTALLER_ALREADY_RUNNING;
                            this.Model.ResultMessage = this.Model.GetLocalizedString("Error_1618");
                            ShowErrorMessage();
                            // Quits with INSTALLER_ALREADY_RUNNING; at this point no mutex is held
                            // and no dispatcher loop has started.
                            Engine.Quit((int)this.Model.ReturnCode);
                            return;
                        }

                        // Gather data
                        if (this.m_model.State == InstallBundleState.Initializing)
                        {
                            // Launch conditions are evaluated only while the model is still in its
                            // Initializing state.
                            this.m_model.EvaluateLaunchConditions();
                        }

                        // Load InstallerUI window
                        this.m_installerUIWindow = container.GetExportedValue<Window>("InstallerUIWindow");
                        // EnsureHandle creates the native window without showing it, so
                        // GetMainWindowHandle returns a valid handle before the window appears.
                        this.m_installerUIWindowHandle = new WindowInteropHelper(this.m_installerUIWindow).EnsureHandle();

                        // check result
                        if (this.m_model != null && this.m_model.Result != InstallBundleResult.Blocked)
                        {
                            // Start detection of the bundle's packages
                            this.Engine.Detect();

                            // Run Dispatcher
                            Dispatcher = Dispatcher.CurrentDispatcher;
                            // Blocks this thread until the dispatcher is shut down, which
                            // InstallerUIWindow's Closed handler does through InvokeShutdown.
                            Dispatcher.Run();
                        }
                        else
                        {
                            // Reached when launch condition evaluation left the model blocked; the
                            // popup is shown and the dispatcher loop is never entered.
                            ShowErrorMessage();
                        }

                        // Runs after the dispatcher loop ends or after the error popup, taking the
                        // exit code from the model.
                        ShutdownSequence();
                    }
                }
                catch (ReflectionTypeLoadException rtle)
                {
                    // MEF composition can throw this when types in the catalog fail to load; each
                    // loader message, plus the fusion binding log of any file-not-found error, is
                    // gathered into one logged text.
                    StringBuilder sb = new StringBuilder();
                    foreach (Exception exSub in rtle.LoaderExceptions)
                    {
                        sb.AppendLine(exSub.Message);
                        FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                        if (exFileNotFound != null && !string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                        sb.AppendLine();
                    }
                    string errorMessage = sb.ToString();

                    Log.Error(errorMessage);
                    ShowErrorMessage();
                    // Passes ERROR explicitly, so it overrides whatever code the model holds.
                    ShutdownSequence(ReturnCode.ERROR);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // A non-success code on the model means a failure with a message was recorded,
                    // so the popup is shown; otherwise the run ends silently with ERROR.
                    if (this.m_model != null && this.m_model.ReturnCode != ReturnCode.SUCCESS)
                    {
                        ShowErrorMessage();
                        ShutdownSequence(this.m_model.ReturnCode);
                    }
                    else
                    {
                        ShutdownSequence(ReturnCode.ERROR);
                    }
                }
            }
            catch (Exception CatchException)
            {
                // Last-resort handler: failures inside the inner catch blocks, including
                // ShutdownSequence, are logged if possible and never escape Run.
                try
                {
                    Log.Error("Program threw an exception in catch");
                    Log.Error(CatchException);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Shows a modal popup with the model's ResultMessage, falling back to the localized
        /// Error_1603 string when that is null or empty; without a model nothing is shown.
        /// </summary>
        public void ShowErrorMessage()
        {
            if (this.m_model != null)
            {
                string resultMessage = this.m_model.ResultMessage;
                if (String.IsNullOrEmpty(resultMessage))
                {
                    resultMessage = this.m_model.GetLocalizedString("Error_1603");
                }
                
                NotificationPopupView popupView = new NotificationPopupView(Model,
                                                                            resultMessage, 
                                                                            NotificationImages.Exclamation, 
                                                                            NotificationButtons.OK);
                // ShowDialog blocks the caller until the user presses OK.
                popupView.ShowDialog();
            } 
        }

        /// <summary>
        /// Exit code priority: an explicit exitCode wins, then the model's ReturnCode, then SUCCESS
        /// when no model exists; for example, ShutdownSequence(ReturnCode.ERROR) quits with ERROR
        /// even if the model holds SUCCESS.
        /// </summary>
        public void ShutdownSequence(ReturnCode? exitCode = null)
        {
            ReturnCode resultCode = ReturnCode.SUCCESS;

            if (this.m_model != null)
            {
                resultCode = this.m_model.ReturnCode;
            }

            // Exit UI dispatcher thread, if present
            Dispatcher.ExitAllFrames();

            if (exitCode != null)
                resultCode = (ReturnCode)exitCode;

            // gracefully exit managed code 
            Engine.Quit((int)resultCode);

            // ReleaseMutex must run on the thread that acquired the lock, which is the Run thread
            // here; it comes after Engine.Quit.
            ReleaseSingletonMutex();
        }

        /// <summary>
        /// Reports whether the Windows identity of the current process token belongs to the
        /// built-in Administrators role.
        /// </summary>
        public static bool IsAdmin()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        
        private CompositionContainer SetupCompositionContainer()
        {
            // Only the exports of this assembly are discovered by the container.
            var catalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
            CompositionContainer container = new CompositionContainer(catalog);
            
            // Export all necessary services
            AttributedModelServices.ComposeExportedValue(container, this);
            // Registering this object, the engine and the IInteractionService contract lets
            // importing constructors, such as InstallerUIWindow(viewModel, engine), receive them.
            AttributedModelServices.ComposeExportedValue(container, this.Engine);
            AttributedModelServices.ComposeExportedValue<IInteractionService>(container, this);

            return container;
        }

        #region IInteractionService Members
        public void CloseUIAndExit()
        {
            // Close is posted asynchronously to the window's own thread, so a caller on an engine
            // thread returns at once; closing then ends the dispatcher loop through the window's
            // Closed handler.
            m_installerUIWindow.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.m_installerUIWindow.Close();
                })
            );
        }

        public void RunOnUIThread(Action body)
        {
            // Queues body on the window's dispatcher without waiting for it to run.
            m_installerUIWindow.Dispatcher.BeginInvoke(body);
        }

        public IntPtr GetMainWindowHandle()
        {
            return m_installerUIWindowHandle;
        }
        #endregion

        /// <summary>
        /// Appends the upper-cased product (spaces and slashes turned to underscores), the version
        /// (dots turned to underscores) and the bundle id; for example, "My App/X", "1.2.3" and
        /// bundle id B give Global\UWD_BOOTSTRAPPER_COEX_LOCK_MY_APP_X_1_2_3_B. If product or
        /// version is null, only the base name is returned.
        /// </summary>
        private string generateUniqueMutexName(string product, string version, string bundleId)
        {
            string retVal = UWDBOOTSTRAPPER_LOCK_NAME;

            if (product != null && version != null)
            {
                // Sanitize these inputs (replace ' ' and '/' with '_'
                product = product.Trim().ToUpper().Replace(' ', '_').Replace('/', '_');
                version = version.Trim().Replace('.', '_');

                retVal += "_" + product + "_" + version + "_" + bundleId;
            }
            return retVal;
        }

        /// <summary>
        /// Attempts to acquire a single instance lock
        /// </summary>
        /// <returns></returns>
        private bool GetSingletonMutex(string mutexName, uint numAttempts = 2)
        {
            // Returns false without trying when a lock object already exists or no name is given.
            bool mutexAcquired = false;

            if ((this.m_singletonInstallLock != null)
                || (mutexName == null))
            {
                return false;
            }

            // Creating without initial ownership opens the existing kernel mutex if another
            // process made it; WaitOne(0) then tests ownership without blocking, up to numAttempts
            // times with no pause in between.
            this.m_singletonInstallLock = new Mutex(false, mutexName);
            for (int attemptCtr = 1; attemptCtr <= numAttempts; attemptCtr++)
            {
                try
                {
                    // Wait an extremenly short amount of time to see if we can own the mutex.
                    mutexAcquired = this.m_singletonInstallLock.WaitOne(0);
                }
                catch (Exception ex)
                {
                    // An abandoned mutex makes WaitOne throw even though this thread now owns it,
                    // so that counts as acquired; another attempt would take it a second time.
                    this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "Exception on lock attempt #" + attemptCtr + ": " + ex.Message);
                    mutexAcquired = ex is AbandonedMutexException;
                }
                if (mutexAcquired == true)
                {
                    break;
                }
            }
            if (mutexAcquired == false)
            {
                // On failure the handle is disposed, so this process keeps no reference to the
                // other instance's mutex.
                this.m_singletonInstallLock.Dispose();
            }
            return mutexAcquired;
        }

        /// <summary>
        /// Releases ownership, disposes the mutex and clears the field; it does nothing when no
        /// lock object exists.
        /// </summary>
        private void ReleaseSingletonMutex()
        {
            if (this.m_singletonInstallLock != null)
            {
                this.m_singletonInstallLock.ReleaseMutex();
                this.m_singletonInstallLock.Dispose();
                this.m_singletonInstallLock = null;
            }
        }

    }
}
