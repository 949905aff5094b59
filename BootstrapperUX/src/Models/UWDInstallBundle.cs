/*
 * Drives a WiX Burn bootstrapper session as a bindable model. The constructor copies the launch
 * action and display mode from the command and subscribes handlers to the engine's detect, plan,
 * apply, execute, cache, error and shutdown events. LoadConfiguration must then build paths, the
 * bundle definition, package data, settings and custom Burn variables. Detection sets per-package
 * _Install and _Installed numeric variables and checks related bundles. Planning writes
 * per-package command-line variables, PlanComplete starts Apply, and ApplyComplete writes or
 * deletes registry values, records reboot needs, then waits for the reboot decision or shuts the
 * dispatcher down. Result, ReturnCode, ResultMessage and State form the shared outcome each stage
 * reads and overwrites, and a Blocked result keeps DetectComplete and PlanComplete from moving on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using CommonUtils;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Prism.Mvvm;
using InfHelper;
using System.Runtime.InteropServices;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Setters that feed the UI raise change notifications through Prism's BindableBase. Getters
    /// that read Burn variables query the engine on every call, so their values follow whatever the
    /// engine holds at that moment.
    /// </summary>
    public class UWDInstallBundle : BindableBase
    {
        /// <summary>
        /// Source of Engine, Command and every event subscription; assigned once in the constructor
        /// and never replaced.
        /// </summary>
        private UWDBootstrapper m_bootstrapper;
        /// <summary>
        /// Built in LoadConfiguration; it supplies the Bundle object, whose Packages dictionary is
        /// keyed by package id.
        /// </summary>
        private BootstrapperApplicationData m_bootstrapperApplicationData;
        private UWDBundleSettings m_bundleSettings;
        /// <summary>
        /// Created only for Torritix installations, and ApplyComplete reads its registry keys only
        /// under the same condition, so it is null otherwise.
        /// </summary>
        private MupSettings m_mupSettings;

        private UWDBundleDefinition m_bundleDefinition;

        /// <summary>
        /// Cached bundle version; null until the Version getter first reads WixBundleVersion or a
        /// caller assigns it.
        /// </summary>
        private System.Version m_version;
        /// <summary>
        /// Null means not yet loaded; the ProductName getter retries the lookup on every get while
        /// it stays null.
        /// </summary>
        private string m_productName = null;

        /// <summary>
        /// Managed signature for the CustomizeInstall export of the pre-install hook DLL. It has no
        /// UnmanagedFunctionPointer attribute, so marshalling uses the platform's default calling
        /// convention. EvaluateLaunchConditions reads only the return value and
        /// bContinueInstallation; the command and property strings the hook returns are discarded.
        /// </summary>
        private delegate uint PreInstallHook(out bool bContinueInstallation, out StringBuilder szNativeMSICommands, out bool bReplaceNativeMSICommands,
            out StringBuilder szAddLocal, out bool bReplaceAddLocal,
            out StringBuilder szCustomProperties, out bool bReplaceCustomProperties);

        /// <summary>
        /// Set by LoadConfiguration. Most handlers index Bundle.Packages with the engine's package
        /// id, so it must exist before detection starts.
        /// </summary>
        public Bundle Bundle { get; set; }

        public UWDBootstrapper Bootstrapper
        {
            get { return m_bootstrapper; }
        }

        /// <summary>
        /// Engine, Command and the variable-backed properties below all go through m_bootstrapper,
        /// so they work as soon as the constructor has run.
        /// </summary>
        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine Engine
        {
            get { return m_bootstrapper.Engine; }
        }

        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Command Command
        {
            get { return m_bootstrapper.Command; }
        }

        /// <summary>
        /// Every Full check in the handlers goes through this getter, so an Unknown mode behaves as
        /// full UI throughout.
        /// </summary>
        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display Display
        {
            get
            {
                // Without a known display mode, run with the full UI
                if (m_display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Unknown)
                    return Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full;
                else
                {
                    return m_display;
                }
            }
        }

        /// <summary>
        /// Any positive WixBundleInstalled value counts as installed.
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                return Engine.NumericVariables["WixBundleInstalled"] > 0;
            }
        }

        /// <summary>
        /// Contains is checked first, so a bundle that never defines the variable reads as false;
        /// only the exact value 1 counts.
        /// </summary>
        public bool IsTorritixInstallation
        {
            get
            {
                return Engine.NumericVariables.Contains("TorritixInstallation") && Engine.NumericVariables["TorritixInstallation"] == 1;
            }
        }

        /// <summary>
        /// Unlike IsTorritixInstallation, this indexes the variable with no Contains check; only 1
        /// counts as elevated.
        /// </summary>
        public bool IsBundleElevated
        {
            get
            {
                return Engine.NumericVariables["WixBundleElevated"] == 1;
            }
        }

        /// <summary>
        /// Controls both the uninstall line of the help text and whether PlanPackage writes
        /// uninstall commands for INF packages; only the value 1 enables it.
        /// </summary>
        public bool INFUninstallEnabled
        {
            get
            {
                return Engine.NumericVariables["INFUninstallEnabled"] == 1;
            }
        }

        /// <summary>
        /// Launch action copied from the command in the constructor; DetectComplete replaces
        /// Unknown with Install.
        /// </summary>
        private Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction m_action;
        /// <summary>
        /// Starts as None; DetectRelatedBundle overwrites it with the related bundle's operation.
        /// </summary>
        private Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation m_upgradeAction;
        /// <summary>
        /// Raw display mode from the command, read through Display, which maps Unknown to Full.
        /// </summary>
        private Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display m_display;

        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction InstallAction
        {
            get
            {
                return m_action;
            }
            set
            {
                m_action = value;
            }
        }

        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation UpgradeAction
        {
            get
            {
                return m_upgradeAction;
            }
            set
            {
                // The field already equals value when SetProperty runs, so SetProperty sees no
                // change and raises nothing; the explicit RaisePropertyChanged is what notifies
                // bound views. ResultMessage, State, CurrentPackage and CurrentProgress follow the
                // same pattern.
                m_upgradeAction = value;
                SetProperty(ref m_upgradeAction, value);
                RaisePropertyChanged("UpgradeAction");
            }
        }

        /// <summary>
        /// Parsed command-line switches; FCode and the ignorereboot check in
        /// EvaluateLaunchConditions query them.
        /// </summary>
        private CommandLineOptions m_options;
        private UWDInstallBundlePaths m_bundlePaths;

        /// <summary>
        /// Replaced each time LoadConfiguration runs. StartupPath, BundleCachePath, SettingsPath
        /// and MupPath feed extension lookup, package command lines and the hook DLL path.
        /// </summary>
        public UWDInstallBundlePaths BundlePaths
        {
            get { return m_bundlePaths; }
            set
            {
                m_bundlePaths = value;
            }
        }

        /// <summary>
        /// Read from the engine on every call rather than cached.
        /// </summary>
        public string BundleId
        {
            get { return Engine.StringVariables["WixBundleProviderKey"]; }
        }

        public string ProductName
        {
            get
            {
                // Loaded lazily from the localization table. If the lookup throws, the error is
                // logged, the field stays null and the next get tries again.
                if (m_productName == null)
                {
                    try
                    { 
                    m_productName = GetLocalizedString("IDS_Bundle_Title");
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }

                return m_productName;
            }
            set
            {
                m_productName = value;
            }
        }

        private InstallBundleResult m_result;
        private InstallBundleState m_state;
        private string m_resultMessage;
        private string m_currentPackage;
        private int m_currentProgress;

        public System.Version Version
        {
            get
            {
                // Cached after the first read, so assigning Version later overrides
                // WixBundleVersion in DetectRelatedBundle comparisons and in the registry value
                // ApplyComplete writes.
                if (null == m_version)
                {
                    m_version = Engine.VersionVariables["WixBundleVersion"];
                }

                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        private ReturnCode m_returnCode;
        /// <summary>
        /// Exit code of the bundle; every change is logged. Most handlers overwrite it, but
        /// DetectComplete replaces only SUCCESS, so a specific code from a launch check, such as
        /// LOW_BATTERY_LEVEL, survives a failed detection.
        /// </summary>
        public ReturnCode ReturnCode
        {
            get { return m_returnCode; }
            set {
                Log.Message("Setting ReturnCode to " + value);
                m_returnCode = value;
            }
        }

        /// <summary>
        /// Outcome shared across stages. DetectComplete and PlanComplete refuse to continue when it
        /// is Blocked, and ExecuteProgress cancels when it is Cancelled. Unlike State, setting it
        /// raises no change notification.
        /// </summary>
        public InstallBundleResult Result
        {
            get
            {
                return m_result;
            }
            set
            {
                m_result = value;
            }
        }

        public string ResultMessage
        {
            get { return m_resultMessage; }
            set
            {

                m_resultMessage = value;
                SetProperty(ref m_resultMessage, value);
                RaisePropertyChanged("ResultMessage");
            }
        }

        /// <summary>
        /// Lifecycle stage shown to the UI: Initializing, then Idle in full UI, then Planning,
        /// Applying and Finalize, with Canceling when a cancel is picked up during execution.
        /// </summary>
        public InstallBundleState State
        {
            get
            {
                return m_state;
            }
            set
            {
                m_state = value;
                SetProperty(ref m_state, value);
                RaisePropertyChanged("State");
            }
        }

        public string CurrentPackage
        {
            get { return m_currentPackage; }
            set
            {
                m_currentPackage = value;
                SetProperty(ref m_currentPackage, value);
                RaisePropertyChanged("CurrentPackage");
            }
        }

        /// <summary>
        /// Overall execute percentage, copied from each ExecuteProgress event.
        /// </summary>
        public int CurrentProgress
        {
            get { return m_currentProgress; }
            set
            {
                m_currentProgress = value;
                SetProperty(ref m_currentProgress, value);
                RaisePropertyChanged("CurrentProgress");
            }
        }

        /// <summary>
        /// Set through the setter by ApplyComplete and ExecutePackageComplete, and directly by
        /// OnBurnEvent_RestartRequired.
        /// </summary>
        private bool m_rebootRequired = false;
        public bool RebootRequired
        {
            get
            {
                // A true field wins. Otherwise a positive RebootPending engine variable also
                // counts without being stored, so with RebootPending at 1 and the field false,
                // every call logs again and returns true.
                if (m_rebootRequired)
                    return m_rebootRequired;
                if (Engine.NumericVariables.Contains("RebootPending") && Engine.NumericVariables["RebootPending"] > 0)
                {
                    Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                                "RebootRequired: Engine contains a RebootPending value of " + Engine.NumericVariables["RebootPending"]);
                    return true;
                }
                return false;
            }
            set
            {
                Log.Message("RebootRequired: Setting to " + value + ".");
                m_rebootRequired = value;
            }
        }

        private bool m_rebootAccepted = false;
        /// <summary>
        /// Unsignalled until RebootAccepted is assigned; ApplyComplete waits on it in full UI when
        /// a reboot is needed. It is never reset, so one assignment releases every later wait.
        /// </summary>
        private ManualResetEvent m_rebootAcceptedEvent;

        public bool RebootAccepted
        {
            get
            {
                return m_rebootAccepted;
            }
            set
            {
                // The choice is stored before the event is signalled, so the thread released in
                // ApplyComplete reads the new value.
                m_rebootAccepted = value;
                m_rebootAcceptedEvent.Set();
            }
        }

        /// <summary>
        /// Supplies SelectableFeatures, InstallationModes, CustomBurnVariables and BlockExtensions,
        /// which the handlers index by package id or by mode name.
        /// </summary>
        public UWDBundleDefinition BundleDefinition
        {
            get { return m_bundleDefinition; }
            set { m_bundleDefinition = value; }
        }

        /// <summary>
        /// Its InstallationMode selects which list in BundleDefinition.InstallationModes detection
        /// and the block-extension check use.
        /// </summary>
        public UWDBundleSettings BundleSettings
        {
            get { return m_bundleSettings; }
            set { m_bundleSettings = value; }
        }

        public MupSettings MupSettings
        {
            get { return m_mupSettings; }
            set { m_mupSettings = value; }
        }

        /// <summary>
        /// True when the fcode switch is present; EvaluateLaunchConditions then skips the
        /// pre-install hook DLL.
        /// </summary>
        public Boolean FCode
        {
            get { return m_options.GetSwitch("fcode"); }
        }

        /// <summary>
        /// Starts true; DetectRelatedBundle sets it false only when the bundle runs through an
        /// upgrade relation.
        /// </summary>
        public Boolean UninstallPackages
        {
            get; set;
        } = true;

        /// <summary>
        /// Only wires state and events. LoadConfiguration must finish before detection, because the
        /// detect handlers read Bundle, BundleDefinition and BundleSettings.
        /// </summary>
        public UWDInstallBundle(UWDBootstrapper bootstrapper, CommandLineOptions options)
        {
            m_bootstrapper = bootstrapper;
            m_options = options;

            m_action = m_bootstrapper.Command.Action;
            m_upgradeAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.None;
            m_display = Command.Display;
            m_state = InstallBundleState.Initializing;
            m_result = InstallBundleResult.Unknown;
            // Created here so RebootAccepted can be assigned at any time, even before
            // ApplyComplete waits on it.
            m_rebootAcceptedEvent = new ManualResetEvent(false);

            Log.Message("InstallAction = " + m_action);

            // Every handler logs its event arguments. Those that do more work are the detect, plan
            // and apply stages, execute progress and package completion, errors and restart.
            m_bootstrapper.DetectBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectBeginEventArgs>(this.OnBurnEvent_DetectBegin);
            m_bootstrapper.DetectComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectCompleteEventArgs>(this.OnBurnEvent_DetectComplete);
            m_bootstrapper.DetectPackageBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageBeginEventArgs>(this.OnBurnEvent_DetectPackageBegin);
            m_bootstrapper.DetectPackageComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs>(this.OnBurnEvent_DetectPackageComplete);
            m_bootstrapper.DetectRelatedBundle += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedBundleEventArgs>(this.OnBurnEvent_DetectRelatedBundle);
            m_bootstrapper.DetectUpdate += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateEventArgs>(this.OnBurnEvent_DetectUpdate);
            m_bootstrapper.DetectUpdateBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateBeginEventArgs>(this.OnBurnEvent_DetectUpdateBegin);
            m_bootstrapper.DetectUpdateComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateCompleteEventArgs>(this.OnBurnEvent_DetectUpdateComplete);
            m_bootstrapper.DetectPriorBundle += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPriorBundleEventArgs>(this.OnBurnEvent_DetectPriorBundle);

            m_bootstrapper.ResolveSource += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResolveSourceEventArgs>(this.OnBurnEvent_ResolveSource);

            m_bootstrapper.PlanBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanBeginEventArgs>(this.OnBurnEvent_PlanBegin);
            m_bootstrapper.PlanComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs>(this.OnBurnEvent_PlanComplete);
            m_bootstrapper.PlanRelatedBundle += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanRelatedBundleEventArgs>(this.OnBurnEvent_PlanRelatedBundle);
            m_bootstrapper.PlanPackageBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageBeginEventArgs>(this.OnBurnEvent_PlanPackageBegin);
            m_bootstrapper.PlanPackageComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageCompleteEventArgs>(this.OnBurnEvent_PlanPackageComplete);

            m_bootstrapper.ApplyBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyBeginEventArgs>(this.OnBurnEvent_ApplyBegin);
            m_bootstrapper.ApplyComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs>(this.OnBurnEvent_ApplyComplete);
            m_bootstrapper.ExecuteBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteBeginEventArgs>(this.OnBurnEvent_ExecuteBegin);
            m_bootstrapper.ExecuteComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteCompleteEventArgs>(this.OnBurnEvent_ExecuteComplete);
            m_bootstrapper.ExecutePackageBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecutePackageBeginEventArgs>(this.OnBurnEvent_ExecutePackageBegin);
            m_bootstrapper.ExecutePackageComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecutePackageCompleteEventArgs>(this.OnBurnEvent_ExecutePackageComplete);
            m_bootstrapper.ExecuteProgress += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteProgressEventArgs>(this.OnBurnEvent_ExecuteProgress);
            m_bootstrapper.ExecuteFilesInUse += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteFilesInUseEventArgs>(this.OnBurnEvent_ExecuteFilesInUse);

            m_bootstrapper.Error += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs>(this.OnBurnEvent_Error);
            m_bootstrapper.Elevate += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ElevateEventArgs>(this.OnBurnEvent_Elevate);
            m_bootstrapper.SystemShutdown += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.SystemShutdownEventArgs>(this.OnBurnEvent_SystemShutdown);
            m_bootstrapper.Shutdown += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ShutdownEventArgs>(this.OnBurnEvent_Shutdown);
            m_bootstrapper.RestartRequired += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RestartRequiredEventArgs>(this.OnBurnEvent_RestartRequired);

            m_bootstrapper.CachePackageBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CachePackageBeginEventArgs>(this.OnBurnEvent_CachePackageBegin);
            m_bootstrapper.CachePackageComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CachePackageCompleteEventArgs>(this.OnBurnEvent_CachePackageComplete);
            m_bootstrapper.CacheVerifyBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CacheVerifyBeginEventArgs>(this.OnBurnEvent_CacheVerifyBegin);
            m_bootstrapper.CacheVerifyComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CacheVerifyCompleteEventArgs>(this.OnBurnEvent_CacheVerifyComplete);
        }

        /// <summary>
        /// Order matters: the paths feed the definition, the definition feeds the custom variables
        /// and the extension payloads, and Bundle must exist before AddExtensionsToBundle walks its
        /// packages. A failed settings or MUP parse does not stop the method; it records Blocked
        /// and ERROR and carries on. Any exception records Blocked, ERROR and the generic
        /// Error_1603 message.
        /// </summary>
        public void LoadConfiguration()
        {
            try
            {
                m_bundlePaths = new UWDInstallBundlePaths(this);
                m_bundleDefinition = new UWDBundleDefinition(m_bundlePaths.DefinitionPath, m_bundlePaths.ModulePath);
                Log.Message("Current locale: " + WxlLocalization.Locale);

                // Set before BootstrapperApplicationData is built, so anything resolved later sees
                // the custom variables.
                SetCustomBurnVariables();

                m_bootstrapperApplicationData = new BootstrapperApplicationData(this);
                this.Bundle = m_bootstrapperApplicationData.Bundle;
                AddExtensionsToBundle();

                this.BundleSettings = new UWDBundleSettings(this);
                // A parse failure is recorded, not thrown; DetectComplete then sees the Blocked
                // result and fails the run.
                if (!BundleSettings.ParseBundleSettings(BundlePaths.SettingsPath))
                {
                    Result = InstallBundleResult.Blocked;
                    ReturnCode = ReturnCode.ERROR;
                }

                // MUP settings are parsed only for Torritix installations, matching the only place
                // ApplyComplete reads them.
                if (IsTorritixInstallation)
                {
                    this.MupSettings = new MupSettings(this);
                    if (!MupSettings.ParseMup(BundlePaths.MupPath))
                    {
                        Result = InstallBundleResult.Blocked;
                        ReturnCode = ReturnCode.ERROR;
                    }

                }

                // Pushed last, so the engine variable carries the title read through ProductName.
                Engine.StringVariables["ProductName"] = ProductName;

            }
            catch (Exception e)
            {
                Log.Error(e);
                ResultMessage = GetLocalizedString("Error_1603");
                Result = InstallBundleResult.Blocked;
                ReturnCode = ReturnCode.ERROR;
            }
        }

        /// <summary>
        /// Adds one payload for each file listed in each extension's feature. The INF is looked for
        /// next to the bundle first, then in the bundle cache. A file found in neither place still
        /// gets a payload, with a null InfPath; PlanPackage, DetectPackageBegin and the
        /// block-extension check all treat a null InfPath as absent.
        /// </summary>
        private void AddExtensionsToBundle()
        {
            // Get extension packages from bootstrapper.Bundle
            // check if its payloads are present on disk
            // if present, create new InfPackagePayload and add to their payloads 

            var extensionPackages = 
                Bundle.Packages.
                Where(x => x.Value is InfExtensionPackage).
                Select(x => x.Value);

            foreach (InfExtensionPackage package in extensionPackages)
            {

                foreach (string fileName in BundleDefinition.SelectableFeatures[package.Id].Files)
                {
                    InfExtensionPayload payload = new InfExtensionPayload();
                    payload.Package = package.Id;
                    payload.Name = fileName;

                    // Example: ext.inf with StartupPath C:\Setup resolves to C:\Setup\ext.inf; the
                    // cache path is tried only if that file is missing.
                    string infPath = Path.Combine(BundlePaths.StartupPath, fileName);
                    if (!File.Exists(infPath))
                    {
                        // Check the cache
                        infPath = Path.Combine(BundlePaths.BundleCachePath, fileName);
                        if (!File.Exists(infPath))
                        {
                            Log.Warning("Could not locate INF: " + fileName);
                            infPath = null;
                        }
                    }
                    payload.InfPath = infPath;

                    package.Payloads.Add(payload);
                }

            }
        }

        /// <summary>
        /// No null check here; the overload below treats a null result as a missing id.
        /// </summary>
        public string GetLocalizedString(string id)
        {
            return WxlLocalization.GetString(id);
        }


        /// <summary>
        /// Each pass examines only the first '[' in the string. If it opens a [[name]] placeholder
        /// with a known name, every copy of that placeholder is replaced and the loop runs again.
        /// Example: "Blocked:[[Extensions]]" with Extensions="\na.inf" becomes "Blocked:\na.inf",
        /// and the next pass finds no '[' and stops. An unknown name replaces the whole result with
        /// the Error_1603 text and ends the loop. A single '[' ahead of the placeholders also ends
        /// it, leaving them unresolved.
        /// </summary>
        public string GetLocalizedString(string id, Dictionary<string, string> parameters)
        {
            // Replace [[parameters]] in the localization string

            string localizedString = WxlLocalization.GetString(id);
            if (localizedString == null)
            {
                Log.Error("Could not find localization string: " + id);
                return null;
            }

            bool resolved;
            int i;
            do
            {
                resolved = false;

                i = localizedString.IndexOf('[');
                if (i >= 0 && localizedString[i + 1] == '[')
                {
                    // j is the first ']' after the opening pair; the text is a placeholder only if
                    // a second ']' follows it.
                    int j = localizedString.IndexOf(']', i);
                    if (j > i && localizedString[j + 1] == ']')
                    {
                        // The name lies between the opening pair and the first closing bracket:
                        // for "[[Extensions]]" at i=0, j=12, so Substring(2, 10) gives
                        // "Extensions" and Substring(0, 14) is the whole placeholder.
                        string param = localizedString.Substring(i + 2, j - (i + 2));
                        if (parameters.ContainsKey(param))
                        {
                            localizedString = localizedString.Replace(localizedString.Substring(i, j + 2 - i), parameters[param]);
                            resolved = true;
                        }
                        else
                        {
                            Log.Error("Parameter \"" + param + "\" from the localized string \"" + id + "\" doesn't exist in parameters list: [" +
                                string.Join(", ", parameters.Keys) + "]");
                            // resolved stays false on this path, so the loop ends with the generic
                            // error text.
                            localizedString = GetLocalizedString("Error_1603");
                        }
                    }
                }
            } while (resolved);

            return localizedString;
        }

        public System.Windows.Forms.FlowDirection GetLocalizationFlowDirection()
        {
            return WxlLocalization.FlowDirection;
        }

        /// <summary>
        /// Starts Burn planning for the current InstallAction. PlanBegin, PlanPackageBegin/Complete
        /// and PlanComplete follow, and PlanComplete calls Apply on success.
        /// </summary>
        public void Plan()
        {
            Log.Message("Apply - PlanAction=" + InstallAction.ToString());
            Engine.Plan(InstallAction);
        }

        /// <summary>
        /// Writes each custom variable as a string, in definition order. Localized values are
        /// looked up by id and then expanded with ResolveBurnVariables, so a [Name] reference can
        /// use a variable set earlier in the same list. A variable defined later in the list and
        /// not already in the engine expands to empty text.
        /// </summary>
        void SetCustomBurnVariables()
        {
            foreach (CustomBurnVariable variable in BundleDefinition.CustomBurnVariables)
            {
                if (variable.Localization)
                {
                    Engine.StringVariables[variable.Name] = ResolveBurnVariables(GetLocalizedString(variable.Value));
                }
                else
                {
                    Engine.StringVariables[variable.Name] = variable.Value;
                }
            }
        }

        /// <summary>
        /// Turns a Cancelled Result into Burn's Cancel reply; any other result lets execution
        /// continue.
        /// </summary>
        Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result CheckCancelled()
        {
            if (Result == InstallBundleResult.Cancelled)
            {
                // Cancel installation.
                return Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
            }
            else
            {
                // Continue installation.
                return Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Ok;
            }
        }

        /// <summary>
        /// A MinBatteryLevel of 0 or less disables the check. Otherwise the level must be strictly
        /// above the minimum: with a minimum of 20, a level of 21 passes and 20 fails.
        /// </summary>
        public bool IsSufficientBattery(int batteryLevel)
        {
            if (m_bundleSettings.MinBatteryLevel > 0 && batteryLevel <= m_bundleSettings.MinBatteryLevel)
                return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the four version parts from Environment.OSVersion so the result compares
        /// directly with BundleSettings.MinSupportedOsVersion.
        /// </summary>
        public System.Version GetOSVersion()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            int major = osInfo.Version.Major;
            int minor = osInfo.Version.Minor;
            int build = osInfo.Version.Build;
            int revision = osInfo.Version.Revision;

            return new System.Version(major, minor, build, revision);
        }

        /// <summary>
        /// Each pass finds the first '['. Unless it opens a [[ pair, every copy of that [name] is
        /// replaced with the engine's string, numeric or version variable, checked in that order,
        /// or with nothing when none matches. Example: with ProductName "Tool" and no VersionMajor
        /// variable, "[ProductName] v[VersionMajor]" becomes "Tool v[VersionMajor]", then "Tool v".
        /// A leading [[ pair, or a '[' with no later ']', ends the loop and leaves the rest
        /// untouched.
        /// </summary>
        public string ResolveBurnVariables(string resolveString)
        {
            // Replace [variable] in the string
            bool resolved;
            int i;
            do
            {
                resolved = false;

                i = resolveString.IndexOf('[');
                if (i >= 0 && resolveString[i + 1] != '[')
                {
                    int j = resolveString.IndexOf(']', i);
                    if (j > i)
                    {
                        // Example: for "[A]", i=0 and j=2, so Substring(1, 1) gives "A" and
                        // Substring(0, 3) is the text that gets replaced.
                        string param = resolveString.Substring(i + 1, j - (i + 1));
                        if (Engine.StringVariables.Contains(param))
                        {
                            resolveString = resolveString.Replace(resolveString.Substring(i, j - i + 1), Engine.StringVariables[param]);
                        }
                        else if (Engine.NumericVariables.Contains(param))
                        {
                            resolveString = resolveString.Replace(resolveString.Substring(i, j - i + 1), Engine.NumericVariables[param].ToString());
                        }
                        else if (Engine.VersionVariables.Contains(param))
                        {
                            resolveString = resolveString.Replace(resolveString.Substring(i, j - i + 1), Engine.VersionVariables[param].ToString());
                        }
                        else
                        {
                            resolveString = resolveString.Replace(resolveString.Substring(i, j - i + 1), "");
                        }
                        resolved = true;
                    }
                }
            } while (resolved);

            return resolveString;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: battery, pending reboot, then,
        /// except for uninstall, OS version, the pre-install hook DLL, processor platform, blocked
        /// extensions and unsupported adapters. Each failure sets ReturnCode, a localized
        /// ResultMessage and a Blocked Result, then returns false. Uninstall runs only the battery
        /// and reboot checks.
        /// </summary>
        public bool EvaluateLaunchConditions()
        {
            // Check battery level
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus != System.Windows.Forms.PowerLineStatus.Online)
            {
                // The battery check applies only when the machine is not on AC power.
                // BatteryLifePercent is a fraction from 0 to 1, so 0.45 becomes 45 before the
                // comparison.
                int batteryLevelPercent = (int)(System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent * 100);
                if (!IsSufficientBattery(batteryLevelPercent))
                {
                    ReturnCode = ReturnCode.LOW_BATTERY_LEVEL;
                    ResultMessage = GetLocalizedString("IDS_INTEL_INSUFFICIENTBATTERYLVL_ERROR");
                    Log.Error(String.Format("Forcing ReturnCode to {0} due to low battery level", ReturnCode));
                    Result = InstallBundleResult.Blocked;
                    return false;
                }
            }

            // Check pending reboot
            if (!(m_options.GetSwitch("ignorereboot")) && RebootRequired)
            {
                // The ignorereboot switch skips this check. RebootRequired counts both a recorded
                // reboot and a positive RebootPending variable.
                ReturnCode = ReturnCode.PENDING_REBOOT;
                ResultMessage = GetLocalizedString("Error_350");// Pending reboot
                Log.Error(String.Format("Forcing ReturnCode to {0} due to required reboot", ReturnCode));
                Result = InstallBundleResult.Blocked;
                return false;
            }

            // Uninstall skips every remaining check, so a removal can run on an OS, platform or
            // adapter set that would block installation.
            if (InstallAction != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
            {
                // Check min supported OS version
                if (GetOSVersion() < BundleSettings.MinSupportedOsVersion)
                {
                    // The message goes through ResolveBurnVariables, so any [Name] references in
                    // it are replaced with engine values.
                    ReturnCode = ReturnCode.UNSUPPORTED_OS;
                    ResultMessage = ResolveBurnVariables(GetLocalizedString("IDS_NeedWin10PlusOS"));
                    Log.Error(String.Format("Forcing ReturnCode to {0} due to unsupported OS", ReturnCode));
                    Result = InstallBundleResult.Blocked;
                    return false;
                }

                // Pre install hook DLL if exists
                if (IsTorritixInstallation && !FCode)
                {
                    // Runs only for Torritix installs without the fcode switch, when the settings
                    // name a DLL and the bundle is not yet installed. Any of these blocks the
                    // install with OEM_BLOCK: a missing file, a failed load, a missing
                    // CustomizeInstall export, a non-zero return or a false continue flag.
                    var dllPath = m_bundleSettings.PreInstallHookDLL;
                    if (dllPath != null && dllPath.Length > 0 && !IsInstalled)
                    {
                        dllPath = dllPath.Trim();
                        Boolean bPreInstallHookDLLAllowInstall = false;
                        // Path.Combine returns the second part alone when it is rooted, so an
                        // absolute path in the settings is used as written.
                        dllPath = Path.Combine(m_bundlePaths.StartupPath, dllPath);
                        if (File.Exists(dllPath))
                        {
                            IntPtr hLibrary = UnmanagedMethod.LoadLibrary(dllPath);
                            if (hLibrary != IntPtr.Zero)
                            {
                                IntPtr proc = UnmanagedMethod.GetProcAddress(hLibrary, "CustomizeInstall");
                                if (proc != IntPtr.Zero)
                                {
                                    // Binds the exported function to the delegate; only the return
                                    // value and bContinueInstallation decide the outcome.
                                    var preInstallHook = (PreInstallHook)Marshal.GetDelegateForFunctionPointer(proc, typeof(PreInstallHook));
                                    uint retValue = preInstallHook(out Boolean bContinueInstallation, out StringBuilder szNativeMSICommands, out Boolean bReplaceNativeMSICommands,
                                        out StringBuilder szAddLocal, out Boolean bReplaceAddLocal,
                                        out StringBuilder szCustomProperties, out Boolean bReplaceCustomProperties);
                                    if (retValue == 0 && bContinueInstallation)
                                    {
                                        bPreInstallHookDLLAllowInstall = true;
                                    }
                                }
                                // Runs after the hook returns, or when the export is missing, so
                                // every successfully loaded library is freed.
                                UnmanagedMethod.FreeLibrary(hLibrary);
                            }
                        }
                        if (!bPreInstallHookDLLAllowInstall)
                        {
                            ReturnCode = ReturnCode.OEM_BLOCK;
                            ResultMessage = GetLocalizedString("Error_1625");
                            Log.Error(String.Format("Forcing ReturnCode to {0} due to OEM DLL block.", ReturnCode));
                            Result = InstallBundleResult.Blocked;
                            return false;
                        }
                    }
                }

                // Check min supported platform
                var platform = Engine.NumericVariables["ProcessorArchitecture"];

                // A ProcessorArchitecture value of 9 maps to x64 and 0 to x86. Any other value
                // leaves platformString null and blocks with UNSUPPORTED_PLATFORM.
                string platformString = null;
                switch(platform)
                {
                    case 9:
                        platformString = "x64";
                        break;
                    case 0:
                        platformString = "x86";
                        break;
                }

                if (platformString == null)
                {
                    ReturnCode = ReturnCode.UNSUPPORTED_PLATFORM;
                    ResultMessage = GetLocalizedString("IDS_INTEL_NOT_SUPPORTED");
                    Log.Error(String.Format("Forcing ReturnCode to {0} due to unsupported platform", ReturnCode));
                    Result = InstallBundleResult.Blocked;
                    return false;
                }

                // Check block extensions
                if (!BundleSettings.SkipBlockExtensions)
                {
                    // Only check the selected extension features
                    string extensions = string.Empty;
                    // Only extension packages in the current installation mode are checked, and
                    // only payloads whose INF was found on disk. Each blocked file name is added
                    // on its own line, so two blocked files give "\na.inf\nb.inf", which is passed
                    // as the Extensions parameter of Error_107.
                    foreach (var pkg in Bundle.Packages)
                    {
                        if(pkg.Value is InfExtensionPackage && BundleDefinition.InstallationModes[BundleSettings.InstallationMode].Contains(pkg.Key))
                        {
                            foreach (var payload in pkg.Value.Payloads)
                            {
                                if ((payload is InfExtensionPayload) && ((payload as InfExtensionPayload).InfPath != null))
                                {
                                    if (!CheckInfExtensionId((payload as InfExtensionPayload).InfPath))
                                        extensions += "\n" + payload.Name;
                                }
                            }
                        }
                    }
                    if(extensions != string.Empty)
                    {
                        var messageParameters = new Dictionary<string, string>();
                        messageParameters.Add("Extensions", extensions);
                        ResultMessage = GetLocalizedString("Error_107", messageParameters);
                        Log.Error(String.Format("Forcing ReturnCode to {0} due to blocked extensions: {1}", ReturnCode, extensions));
                        Result = InstallBundleResult.Blocked;
                        ReturnCode = ReturnCode.BLOCKED_EXTENSION;
                        return false;
                    }
                }

                // Check block unsupported adapters
                foreach(var adapter in BundleSettings.UnsupportedAdapters)
                {
                    // If any adapter on the unsupported list is present, the install is blocked
                    // with UNSUPPORTED_ADAPTER.
                    if (PnPDevice.Instance.IsPnPDeviceExists(adapter)) // If unsupported adapter if found
                    {
                        ReturnCode = ReturnCode.UNSUPPORTED_ADAPTER;
                        ResultMessage = GetLocalizedString("IDS_INTEL_NOT_SUPPORTED");
                        Log.Error(String.Format("Forcing ReturnCode to {0} due to unsupported adapter", ReturnCode));
                        Result = InstallBundleResult.Blocked;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Three help lines are always included; the uninstall line is added only when
        /// INFUninstallEnabled is 1 and has no trailing newline.
        /// </summary>
        private string GetHelpMessage()
        {
            StringBuilder message = new StringBuilder();

            message.Append(GetLocalizedString("IDS_HelpText_Silent") + "\n");
            message.Append(GetLocalizedString("IDS_HelpText_Log") + "\n");
            message.Append(GetLocalizedString("IDS_HelpText_Repair") + "\n");

            if (INFUninstallEnabled)
            {
                message.Append(GetLocalizedString("IDS_HelpText_Uninstall"));
            }

            return message.ToString();
        }

        /// <summary>
        /// Reads the first ExtensionId key in the INF and keeps the text up to and including its
        /// last '}', so a value like "{X}  ; note" is compared as "{X}". Returns false only when
        /// that id is in BundleDefinition.BlockExtensions; an INF without the key passes.
        /// </summary>
        private Boolean CheckInfExtensionId(string inf)
        {
            String extensionId = null;
            Boolean ret = true;

            var node = new InfUtil().ParseFile(inf)
                            .FindKeyById("ExtensionId");

            if (node != null && node.Any())
            {
                var value = node.ElementAt(0);
                extensionId = value.PrimitiveValue;
                extensionId = extensionId.Substring(0, extensionId.LastIndexOf('}') + 1);
                if (BundleDefinition.BlockExtensions.Contains(extensionId))
                {
                    ret = false;
                    Log.Error("ExtensionId " + extensionId + " is blocked, not installing " + inf);
                }
            }
            return ret;
        }

        /// <summary>
        /// For INF component and extension packages, builds the shared arguments and stores
        /// install, repair and, where allowed, uninstall commands in engine string variables named
        /// &lt;packageId&gt;_InstallCommand and so on. The log argument keeps the bracketed
        /// WixBundleLog_&lt;packageId&gt; reference unresolved. The requested state is returned
        /// unchanged, except that an extension with no usable files gets None. Exceptions for
        /// mismatched payload types or a component without files propagate to
        /// OnBurnEvent_PlanPackageBegin.
        /// </summary>
        private Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState PlanPackage(string packageId, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState requestState)
        {
            const string PRE_INSTALL_PACKAGE = "Pre_Install";

            Log.Message(String.Format("PlanPackage({0}, {1})", packageId, requestState));

            Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState requestedState = requestState;
            Package package = Bundle.Packages[packageId];

            if ((package is InfComponentPackage) || (package is InfExtensionPackage))
            {
                string commandLineCommon = string.Empty;
                StringBuilder commandFiles = new StringBuilder();

                commandLineCommon += "-l \"[WixBundleLog_" + packageId + "]\" -s \"" + BundlePaths.StartupPath + "\" -f ";

                var pkgFeature = m_bundleDefinition.SelectableFeatures[packageId];
                foreach(Payload payload in package.Payloads)
                {
                    if(payload is InfComponentPayload)
                    {
                        // Packages and payloads must be of the same type
                        if (!(package is InfComponentPackage))
                            throw new Exception("Error, package is not InfComponentPackage");

                        if (pkgFeature.Files.Contains(payload.Name))
                        {
                            // Only files listed for the package's feature are passed; each name is
                            // quoted and followed by a space.
                            commandFiles.Append("\"" + payload.Name + "\" ");
                        }
                    }
                    else if (payload is InfExtensionPayload)
                    {
                        // Packages and payloads must be of the same type
                        if (!(package is InfExtensionPackage))
                            throw new Exception("Error, package is not InfExtensionPackage");

                        if (pkgFeature.Files.Contains(payload.Name))
                        {
                            // Extension INFs that AddExtensionsToBundle could not find are left
                            // out.
                            if ((payload as InfExtensionPayload).InfPath != null)
                                commandFiles.Append("\"" + payload.Name + "\" ");
                        }
                    }
                }

                // An extension whose INFs were all missing is planned as None instead of failing;
                // a component with no files is an error.
                if (commandFiles.Length == 0)
                {
                    if (package is InfExtensionPackage)
                    {
                        Log.Message("No file was appended for extension, don't plan anything");
                        return Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; // This is an extension with no file payloads
                    }
                    else
                        throw new Exception("No file was appended");
                }

                // Drops the trailing space and wraps the whole list in another pair of quotes:
                // files a.inf and b.inf end up as -f ""a.inf" "b.inf"".
                string cmdproperty = commandFiles.ToString().Remove(commandFiles.Length - 1);
                commandLineCommon += "\"" + cmdproperty + "\"";

                // The three commands share the same argument tail and differ only in the leading
                // -i, -r or -u.
                Engine.StringVariables[packageId + "_InstallCommand"] = "-i " + commandLineCommon;
                Engine.StringVariables[packageId + "_RepairCommand"] = "-r " + commandLineCommon;

                // Extensions packages may have payloads with nothing to install, this happens when an extension is blocked
                if (!(package is InfPackage) || INFUninstallEnabled) // Don't set uninstall command for non-permanent packages
                {
                    // Written only when INFUninstallEnabled is 1 or the package is not an
                    // InfPackage; otherwise this method writes no uninstall command.
                    Engine.StringVariables[packageId + "_UninstallCommand"] = "-u " + commandLineCommon;
                }
            }
            else if (packageId == PRE_INSTALL_PACKAGE)
            {
                // Non-InfPackages are launched by the bootstrapper itself
                Engine.StringVariables[packageId + "_InstallCommand"] = "-preinstall -s \"" + BundlePaths.SettingsPath + "\" -b \"" + Engine.StringVariables["WixBundleOriginalSource"] + "\" -c \"" + m_bundlePaths.BundleCachePath + "\" -l \"[WixBundleLog_Pre_Install]\"";
                
                // The pre-install command passes the settings path, the original bundle source,
                // the cache path and its own log reference; Torritix installs add the MUP path.
                if (IsTorritixInstallation)
                    Engine.StringVariables[packageId + "_InstallCommand"] += " -m \"" + BundlePaths.MupPath + "\"";
            }

            return requestedState;
        }

        void OnBurnEvent_DetectBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectBegin: Installed={0}, PackageCount={1}, Result={2}", e.Installed, e.PackageCount, e.Result));
        }

        /// <summary>
        /// In full UI, shows the window on the UI thread and goes Idle, or for Help finishes at
        /// once with the help text. After a successful, unblocked detection, an Unknown action
        /// becomes Install and silent runs plan immediately; full UI does not plan here. Any other
        /// outcome finalizes as Failed, ERROR replaces only a SUCCESS return code, and silent runs
        /// stop the dispatcher.
        /// </summary>
        void OnBurnEvent_DetectComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectComplete: Status={0}", e.Status));

            if (Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                m_bootstrapper.RunOnUIThread(() => { Bootstrapper.InstallerUIWindow.Show(); });
                State = InstallBundleState.Idle;
                if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Help)
                {
                    ResultMessage = GetHelpMessage();
                    Result = InstallBundleResult.Help;
                    State = InstallBundleState.Finalize;
                }
            }

            if (e.Status == 0 && Result != InstallBundleResult.Blocked)
            {
                // Example: a launch that gives no action arrives as Unknown and is treated as
                // Install from here on.
                if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Unknown)
                    InstallAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install;

                if(Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                    Plan();
            }
            else
            {
                State = InstallBundleState.Finalize;
                Result = InstallBundleResult.Failed;
                // Keeps a more specific code, such as UNSUPPORTED_OS from a launch check, when the
                // failure was a block.
                if (ReturnCode == ReturnCode.SUCCESS)
                    ReturnCode = ReturnCode.ERROR;
                Log.Error("Unable to detect bundle packages");
                if (Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                    UWDBootstrapper.Dispatcher.InvokeShutdown();
            }
        }

        /// <summary>
        /// During repair or uninstall, sets &lt;packageId&gt;_Installed to 1 for every package, and
        /// for INF packages sets &lt;packageId&gt;_Install to 1 or 0 by installation mode. A
        /// component gets 1 exactly when the current mode lists it. An extension gets 1 only when
        /// the mode lists it and at least one of its INFs was found; an extension outside the mode
        /// during repair has _Installed set back to 0. Other package types get no _Install value
        /// here.
        /// </summary>
        void OnBurnEvent_DetectPackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectPackageBegin: PackageId={0}, Result={1}", e.PackageId, e.Result));

            if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair
                || InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
            {
                Engine.NumericVariables[e.PackageId + "_Installed"] = 1;
            }

            Package package = Bundle.Packages[e.PackageId];
            if ((package is InfComponentPackage) || (package is InfExtensionPackage))
            {
                if (package is InfExtensionPackage)
                {
                    Engine.NumericVariables[e.PackageId + "_Install"] = 0;

                    if (BundleDefinition.InstallationModes[BundleSettings.InstallationMode].Contains(e.PackageId))
                    {
                        // Only for extensions without files, check if payloads exist
                        foreach (var payload in package.Payloads)
                        {
                            if (payload is InfExtensionPayload && (payload as InfExtensionPayload).InfPath != null)
                            {
                                Engine.NumericVariables[e.PackageId + "_Install"] = 1;
                                Log.Warning("Warning! Installation mode \"" + BundleSettings.InstallationMode + "\" skipped the Extension \"" + package.DisplayName + "\" because the file is not in the folder \"Extensions\"");
                                return;
                            }
                        }

                    }
                    else if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair)
                    {
                        Engine.NumericVariables[e.PackageId + "_Installed"] = 0;
                        return;
                    }
                }
                else 
                { 
                    if (BundleDefinition.InstallationModes[BundleSettings.InstallationMode].Contains(e.PackageId))
                    {
                        Engine.NumericVariables[e.PackageId + "_Install"] = 1;
                        return;
                    }
                    else
                    {
                        Engine.NumericVariables[e.PackageId + "_Install"] = 0;
                    }
                }
            }
        }

        void OnBurnEvent_DetectPackageComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectPackageComplete: PackageId={0}, State={1}, Status={2}", e.PackageId, e.State, e.Status));
        }

        /// <summary>
        /// If this bundle was launched through a relation, only an upgrade relation changes
        /// anything, turning UninstallPackages off, and no version check runs. Otherwise, except
        /// for uninstall, a downgrade operation, a newer related version, or one with the same
        /// major, minor and build blocks the install; the newer case gets its own code.
        /// UpgradeAction records the operation whenever no relation is set, even when blocked.
        /// </summary>
        void OnBurnEvent_DetectRelatedBundle(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedBundleEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectRelatedBundle: BundleTag={0}, Operation={1}, PerMachine={2}, ProductCode={3}, RelationType={4}, Result={5}, Version={6}", e.BundleTag, e.Operation, e.PerMachine, e.ProductCode, e.RelationType, e.Result, e.Version));

            if (Command.Relation != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelationType.None)
            {
                if (Command.Relation == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelationType.Upgrade)
                {
                    UninstallPackages = false;
                }
                return;
            }

            // Sets the upgrade action for the related bundle
            System.Version version = e.Version;
            if (InstallAction != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall) 
            { 
                if (e.Operation == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.Downgrade 
                    || version > Version 
                    || (version.Major == Version.Major && version.Minor == Version.Minor && version.Build == Version.Build))
                {
                    if(version > Version)
                    {
                        ReturnCode = ReturnCode.NEWER_PRODUCT_FOUND;
                        ResultMessage = GetLocalizedString("IDS_INTEL_NEWER_PRODUCT_INSTALLED");
                        Log.Error(String.Format("Forcing ReturnCode to {0} due to newer product found installed", ReturnCode));
                    }
                    else
                    {
                        ReturnCode = ReturnCode.UNSUPPORTED_PRODUCT_UPGRADE;
                        ResultMessage = ResolveBurnVariables(GetLocalizedString("IDS_INTEL_NOT_SUPPORTED_UPGRADE"));
                        Log.Error(String.Format("Forcing ReturnCode to {0} due to unsupported product upgrade found", ReturnCode));
                    }

                    Result = InstallBundleResult.Blocked;
                }
            }
            // Recorded even when the install is blocked, and raised to listeners through the
            // setter.
            UpgradeAction = e.Operation;
        }

        void OnBurnEvent_DetectPriorBundle(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPriorBundleEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectPriorBundle: BundleId={0}, Result={1}", e.BundleId, e.Result));
        }

        void OnBurnEvent_DetectUpdate(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectUpdate: Content={0}, ContentType={1}, Result={2}, Size={3}, Summary={4}, Title={5}, UpdateLocation={6}, Version={7}", e.Content, e.ContentType, e.Result, e.Size, e.Summary, e.Title, e.UpdateLocation, e.Version));
        }

        void OnBurnEvent_DetectUpdateBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectUpdateBegin: Result={0}, UpdateLocation={1}", e.Result, e.UpdateLocation));
        }

        void OnBurnEvent_DetectUpdateComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectUpdateCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_DetectUpdateComplete: Status={0}, UpdateLocation={1}", e.Status, e.UpdateLocation));
        }

        void OnBurnEvent_ResolveSource(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResolveSourceEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ResolveSource: DownloadSource={0}, LocalSource={1}, PackageOrContainerId={2}, PayloadId={3}, Result={4}", e.DownloadSource, e.LocalSource, e.PackageOrContainerId, e.PayloadId, e.Result));
        }

        /// <summary>
        /// Moves the UI state to Planning.
        /// </summary>
        void OnBurnEvent_PlanBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_PlanBegin: PackageCount={0}, Result={1}", e.PackageCount, e.Result));

            State = InstallBundleState.Planning;
        }

        /// <summary>
        /// A successful, unblocked plan for Install, Repair or Uninstall starts Apply with no
        /// parent window handle. A Help run only shuts down in silent mode. Every other outcome,
        /// including a blocked plan, finalizes as Failed with ERROR, replacing any earlier return
        /// code, and shuts down in silent mode. Full UI stays open to show the result.
        /// </summary>
        void OnBurnEvent_PlanComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_PlanComplete: Status={0}", e.Status));

            if (e.Status == 0 && Result != InstallBundleResult.Blocked)
            {
                if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install
                     || InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair
                     || InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                {
                    Engine.Apply(IntPtr.Zero);
                    return;
                }
            }

            // Nothing to plan or help, bail out the application
            if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Help)
            {
                if (Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                    UWDBootstrapper.Dispatcher.InvokeShutdown();
            }
            else
            {
                ReturnCode = ReturnCode.ERROR;
                Result = InstallBundleResult.Failed;
                State = InstallBundleState.Finalize;
                if (Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                    UWDBootstrapper.Dispatcher.InvokeShutdown();
            }
        }

        /// <summary>
        /// With no relation on the command line, every related bundle is requested Absent; when
        /// this bundle was launched through a relation, the engine's requested state is kept.
        /// </summary>
        void OnBurnEvent_PlanRelatedBundle(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanRelatedBundleEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_PlanRelatedBundle: BundleId={0}, Result={1}, State={2}", e.BundleId, e.Result, e.State));

            if (Command.Relation != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelationType.None)
            {
                // Don't plan the related bundle if running as an update or downgrade
                return;
            }

            // Don't plan the related bundle if its already installed
            e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.Absent;
        }

        /// <summary>
        /// Exceptions from PlanPackage, such as a payload type mismatch or a component with no
        /// files, become a Blocked result, the ERROR code, the Error_1603 message and an Error
        /// reply to the engine.
        /// </summary>
        void OnBurnEvent_PlanPackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageBeginEventArgs e)
        {
            try
            {
                Log.Message(String.Format("OnBurnEvent_PlanPackageBegin: PackageId={0}, Result={1}, State={2}", e.PackageId, e.Result, e.State));

                Package package = Bundle.Packages[e.PackageId];

                // Matching is by substring, so any package id containing NetFx, anywhere and with
                // that exact casing, is skipped.
                if (e.PackageId.Contains("NetFx"))
                {
                    e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; // Framework packages are never planned
                    return;
                }

                e.State = PlanPackage(e.PackageId, e.State);
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                ResultMessage = GetLocalizedString("Error_1603");
                Result = InstallBundleResult.Blocked;
                ReturnCode = ReturnCode.ERROR;
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Error;
            }
        }

        /// <summary>
        /// Stores the chosen action on the package's PlanAction, one package at a time as planning
        /// reports it.
        /// </summary>
        void OnBurnEvent_PlanPackageComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_PlanPackageComplete: Execute={0}, PackageId={1}, Requested={2}, Rollback={3}, State={4}, Status={5}", e.Execute, e.PackageId, e.Requested, e.Rollback, e.State, e.Status));

            Package package = Bundle.Packages[e.PackageId];

            // A present package requested absent during install is run with the uninstall action
            if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install && e.State == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present
                 && e.Requested == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.Absent)
            {
                package.PlanAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall;
            }
            else
                package.PlanAction = InstallAction;
        }

        void OnBurnEvent_ApplyBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ApplyBegin: Result={0}", e.Result));

            State = InstallBundleState.Applying;
        }

        /// <summary>
        /// Merges the engine's and this model's reboot signals into REBOOT_REQUIRED, then sets
        /// Success or Failed from the status. A successful Torritix run also writes or deletes its
        /// MUP registry entries, and an exception there turns the result into Failed. Later
        /// failures override the reboot code with ERROR. In full UI with a reboot needed, the
        /// handler waits for RebootAccepted and asks the engine to restart if it is true; silent
        /// runs stop the dispatcher without restarting.
        /// </summary>
        void OnBurnEvent_ApplyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ApplyComplete: Restart={0}, Result={1}, Status={2}", e.Restart, e.Result, e.Status));

            // RebootRequired also counts RebootPending and any restart event seen earlier; the
            // setter call below pins the field to true.
            if (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart.RestartRequired == e.Restart || RebootRequired)
            {
                Log.Message("Forcing ResultCode to 3010 due to reboot needed");
                RebootRequired = true;
                ReturnCode = ReturnCode.REBOOT_REQUIRED;
            }

            if (e.Status == 0) // Installation success
            {
                Result = InstallBundleResult.Success;

                if (IsTorritixInstallation)
                {
                    try
                    {
                        // Each MUP entry names two full registry value paths under
                        // HKEY_LOCAL_MACHINE. The first entry lacking that prefix ends the loop,
                        // so the entries after it are not processed either.
                        foreach (var mupRegistryKey in MupSettings.MupRegistryKeys)
                        {
                            if (!mupRegistryKey.Name.Contains("HKEY_LOCAL_MACHINE"))
                            {
                                Log.Error("Registry key 'Name' (\"" + mupRegistryKey.Name + "\" doesn't contain HKEY_LOCAL_MACHINE");
                                break;
                            }

                            if (!mupRegistryKey.DisplayName.Contains("HKEY_LOCAL_MACHINE"))
                            {
                                Log.Error("Registry key 'DisplayName' (\"" + mupRegistryKey.DisplayName + "\" doesn't contain HKEY_LOCAL_MACHINE");
                                break;
                            }

                            mupRegistryKey.Name = mupRegistryKey.Name.TrimEnd('\\');
                            mupRegistryKey.DisplayName = mupRegistryKey.DisplayName.TrimEnd('\\');

                            // Example: Name HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\App\Version\ is
                            // trimmed to end at Version, giving key path SOFTWARE\Vendor\App and
                            // value name Version.
                            string name_path = Path.GetDirectoryName(mupRegistryKey.Name.Replace("HKEY_LOCAL_MACHINE\\",""));
                            string name_value = Path.GetFileName(mupRegistryKey.Name);
                            string displayName_path = Path.GetDirectoryName(mupRegistryKey.DisplayName.Replace("HKEY_LOCAL_MACHINE\\",""));
                            string displayName_value = Path.GetFileName(mupRegistryKey.DisplayName);

                            if (InstallAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                            {
                                // Uninstall deletes only the key holding the Name value and leaves
                                // the DisplayName key alone; a failure is logged, not fatal.
                                if(!InvokeRegistry.RegistryDeleteKey(name_path))
                                {
                                    Log.Error("Failed to delete registry key: \"" + name_path + "\"");
                                }
                            }
                            else
                            {
                                // Install and repair write the bundle version and display name; a
                                // failed write is logged and does not change Result.
                                if (!InvokeRegistry.RegistryWriteValue(name_path, name_value, Version.ToString()))
                                {
                                    Log.Error("Failed to add registry value \"" + name_value + "=" + Version.ToString() + "\" in key \"" + name_path + "\"");
                                }
                                if (!InvokeRegistry.RegistryWriteValue(displayName_path, displayName_value, Bundle.DisplayName))
                                {
                                    Log.Error("Failed to add registry value \"" + displayName_value + "=" + Bundle.DisplayName + "\" in key \"" + displayName_path + "\"");
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                        Result = InstallBundleResult.Failed;
                        ResultMessage = GetLocalizedString("Error_1603");
                        ReturnCode = ReturnCode.ERROR;
                    }
                }
            }
            else
            {
                Result = InstallBundleResult.Failed;
                ResultMessage = GetLocalizedString("Error_1603");
                ReturnCode = ReturnCode.ERROR;
            }
            // Finalize is set before the reboot wait below, so the state change is raised while
            // this handler is blocked.
            State = InstallBundleState.Finalize;
            
            if(Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                if (RebootRequired)
                {
                    // The handler does not return until RebootAccepted has been assigned; only a
                    // true value asks the engine to restart.
                    m_rebootAcceptedEvent.WaitOne();
                    if (RebootAccepted)
                    {
                        e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Restart;
                    }
                }
            }
            else
                UWDBootstrapper.Dispatcher.InvokeShutdown();
        }

        void OnBurnEvent_ExecuteBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecuteBegin: PackageCount={0}, Result={1}", e.PackageCount, e.Result));
        }

        void OnBurnEvent_ExecuteComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecuteComplete: Status={0}", e.Status));
        }

        void OnBurnEvent_ExecutePackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecutePackageBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecutePackageBegin: PackageId={0}, Result={1}, ShouldExecute={2}", e.PackageId, e.Result, e.ShouldExecute));

            CurrentPackage = Bundle.Packages[e.PackageId].Id;
        }

        /// <summary>
        /// A package exit status equal to REBOOT_REQUIRED's numeric value marks a reboot even when
        /// the engine reports none; ApplyComplete turns that into the return code.
        /// </summary>
        void OnBurnEvent_ExecutePackageComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecutePackageCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecutePackageComplete: PackageId={0}, Restart={1}, Result={2}, Status={3}", e.PackageId, e.Restart, e.Result, e.Status));

            if ((int)ReturnCode.REBOOT_REQUIRED == e.Status)
            {
                RebootRequired = true;
            }
        }

        /// <summary>
        /// Cancellation is polled here: once Result is Cancelled, the next progress event replies
        /// Cancel and the state becomes Canceling.
        /// </summary>
        void OnBurnEvent_ExecuteProgress(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteProgressEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecuteProgress: OverallPercentage={0}, PackageId={1}, ProgressPercentage={2}, Result={3}", e.OverallPercentage, e.PackageId, e.ProgressPercentage, e.Result));

            CurrentProgress = e.OverallPercentage;

            // Give the user a chance to cancel.
            e.Result = CheckCancelled();
            if (e.Result == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel)
            {
                State = InstallBundleState.Canceling;
            }
        }

        void OnBurnEvent_ExecuteFilesInUse(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteFilesInUseEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_ExecuteFilesInUse: Files={0}, PackageId={1}, Result={2}", String.Join(", ", e.Files), e.PackageId, e.Result));
        }

        /// <summary>
        /// Every engine error counts as fatal to the outcome: generic message, Failed and ERROR,
        /// whatever the error type, and e.Result is left as the engine supplied it.
        /// </summary>
        void OnBurnEvent_Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            Log.Error(String.Format("OnBurnEvent_Error: Data={0}, ErrorCode={1}, ErrorMessage={2}, ErrorType={3}, PackageId={4}, Result={5}, UIHint={6}", String.Join(", ", e.Data), e.ErrorCode, e.ErrorMessage, e.ErrorType, e.PackageId, e.Result, e.UIHint));
            ResultMessage = GetLocalizedString("Error_1603");
            Result = InstallBundleResult.Failed;
            ReturnCode = ReturnCode.ERROR;
        }

        /// <summary>
        /// Logs only; e.Result is left as given, so elevation follows the engine's default reply.
        /// </summary>
        void OnBurnEvent_Elevate(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ElevateEventArgs e)
        {
            Log.Message("OnBurnEvent_Elevate");
        }

        void OnBurnEvent_SystemShutdown(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.SystemShutdownEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_SystemShutdown: Reasons={0}, Result={1}", e.Reasons, e.Result));
        }

        void OnBurnEvent_Shutdown(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ShutdownEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_Shutdown: Result={0}", e.Result));
        }

        /// <summary>
        /// Sets the field directly, so the RebootRequired setter's log line is skipped; the field
        /// stays true for the rest of the run unless the setter changes it.
        /// </summary>
        void OnBurnEvent_RestartRequired(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RestartRequiredEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_RestartRequired: Restart={0}", e.Restart));

            m_rebootRequired = true;
        }

        /// <summary>
        /// The cache handlers only log; CurrentProgress follows execute progress alone.
        /// </summary>
        void OnBurnEvent_CachePackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CachePackageBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_CachePackageBegin: CachePayloads={0}, PackageCacheSize={1}, PackageId={2}, Result={3}", e.CachePayloads, e.PackageCacheSize, e.PackageId, e.Result));
        }

        void OnBurnEvent_CachePackageComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CachePackageCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_CachePackageComplete: PackageId={0}, Result={1}, Status={2}", e.PackageId, e.Result, e.Status));
        }

        void OnBurnEvent_CacheVerifyBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CacheVerifyBeginEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_CacheVerifyBegin: PackageId={0}, PayloadId={1}, Result={2}", e.PackageId, e.PayloadId, e.Result));
        }

        void OnBurnEvent_CacheVerifyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.CacheVerifyCompleteEventArgs e)
        {
            Log.Message(String.Format("OnBurnEvent_CacheVerifyComplete: PackageId={0}, PayloadId={1}, Result={2}, Status={3}", e.PackageId, e.PayloadId, e.Result, e.Status));
        }
    }
}
