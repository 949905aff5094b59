/*
 * Drives the installer window. It owns the bundle model and creates the five views through a
 * private MEF container, which hands this same object to each view's view model. It keeps
 * CurrentView and TitleLabel up to date as the wizard moves between screens. Commands in the child
 * view models call back into Cancel, Install, Repair, Uninstall, SwitchCurrentView and CloseWindow
 * here. Changes raised by the model are marshalled to the UI thread and routed by property name
 * into the progress and finalize view models, which is how a run moves from the progress screen to
 * the finalize screen.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BootstrapperUX.Interfaces;
using BootstrapperUX.Models;
using BootstrapperUX.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Model for the primary window.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InstallerUIWindowViewModel : BindableBase
    {
        /// <summary>
        /// Stores a reference to the bootstrapper.
        /// </summary>
        private UWDBootstrapper m_bootstrapper;

        /// <summary>
        /// Provides access to the core.
        /// </summary>
        private Engine m_engine;

        /// <summary>
        /// Stores the current model.
        /// </summary>
        private UWDInstallBundle m_model;

        /// <summary>
        /// Stores the current view.
        /// </summary>
        private UserControl m_currentView;

        /// <summary>
        /// Stores reference to title label.
        /// </summary>
        private string m_titleLabel;

        /// <summary>
        /// Stores reference to interaction service.
        /// </summary>
        [Import]
        private IInteractionService m_interactionService;

        /// <summary>
        /// Gets the bootstrapper model.
        /// </summary>
        public UWDInstallBundle Model
        {
            get { return m_model; }
        }

        /// <summary>
        /// Gets the localized reading language.
        /// </summary>
        public System.Windows.Forms.FlowDirection FlowDirection
        {
            // Recomputed from the model on every read and not cached, and nothing in this class
            // raises a change notification for it; the type is the Windows Forms FlowDirection
            // enum, not the WPF one.
            get { return Model.GetLocalizationFlowDirection(); }
        }

        /// <summary>
        /// Gets or sets the current view being displayed.
        /// </summary>
        public UserControl CurrentView
        {
            get
            {
                return m_currentView;
            }

            // Private so that SwitchCurrentView is the only path that changes the displayed view,
            // which keeps the title in step with it; Prism's SetProperty raises PropertyChanged
            // only when the new reference differs from the stored one.
            private set
            {
                SetProperty(ref m_currentView, value);
            }
        }

        /// <summary>
        /// Gets or sets the title being displayed.
        /// </summary>
        public string TitleLabel
        {
            get
            {
                return m_titleLabel;
            }

            set
            {
                SetProperty(ref m_titleLabel, value);
            }
        }

        /// <summary>
        /// Gets the initial view.
        /// </summary>
        public UserControl WelcomeView { get; set; }

        /// <summary>
        /// Gets the install view.
        /// </summary>
        public UserControl InstallView { get; set; }

        /// <summary>
        /// Gets the progress view.
        /// </summary>
        public UserControl ProgressView { get; set; }

        /// <summary>
        /// Gets the modify view.
        /// </summary>
        public UserControl ModifyView { get; set; }

        /// <summary>
        /// Gets the finalize view.
        /// </summary>
        public UserControl FinalizeView { get; set; }

        /// <summary>
        /// Initializes a new instance of InstallerUIWindowViewModel.cs.
        /// </summary>
        /// <param name="bootstrapper">Provides a reference back to the bootstrapper.</param>
        /// <param name="engine">Provides a reference back to the bootstrapper engine.</param>
        [ImportingConstructor]
        public InstallerUIWindowViewModel(UWDBootstrapper bootstrapper, Engine engine)
        {
            // The model is read from the bootstrapper once and cached here, and Model returns this
            // reference; CloseWindow later reaches the window through Model.Bootstrapper, not
            // through m_bootstrapper.
            m_bootstrapper = bootstrapper;
            m_engine = engine;
            m_model = bootstrapper.Model;

            // The container exists only to build the views and is disposed when the block ends;
            // the view instances already taken from it stay referenced by the properties.
            using (CompositionContainer container = SetupCompositionContainer())
            {
                // Each lookup uses the contract name a view exports itself under, such as
                // "ProgressView". A view's importing constructor receives its view model, and that
                // view model's importing constructor receives this window view model from the
                // container. A name with no matching export makes GetExportedValue throw.
                this.WelcomeView = container.GetExportedValue<UserControl>("WelcomeView");
                this.InstallView = container.GetExportedValue<UserControl>("InstallView");
                this.ProgressView = container.GetExportedValue<UserControl>("ProgressView");
                this.ModifyView = container.GetExportedValue<UserControl>("ModifyView");
                this.FinalizeView = container.GetExportedValue<UserControl>("FinalizeView");

                // m_interactionService is an [Import] field, and MEF sets such fields only after
                // the importing constructor has finished, so the handler depends on that
                // composition having happened by the time the model raises its first change.
                this.Model.PropertyChanged += new PropertyChangedEventHandler(this.Model_PropertyChanged);
                this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_WelcomeTitle");

                // An already installed bundle starts on the modify screen, and any other bundle
                // starts on the welcome screen; both calls also set the matching title.
                if (this.Model.IsInstalled)
                {
                    this.SwitchCurrentView(this.ModifyView);
                }
                else
                {
                    this.SwitchCurrentView(this.WelcomeView);
                }
            }
        }

        /// <summary>
        /// Set up MEF composition container.
        /// </summary>
        /// <returns>The setup composition container.</returns>
        private CompositionContainer SetupCompositionContainer()
        {
            // The catalog holds every attributed part in the executing assembly, so the views and
            // view models are discovered through their Export attributes.
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            // Registers this existing instance as an InstallerUIWindowViewModel export, so the
            // view models' importing constructors can be given this object and call back into it.
            AttributedModelServices.ComposeExportedValue<InstallerUIWindowViewModel>(container, this);
            return container;
        }

        /// <summary>
        /// When properties change we notify the UI thread so the progress bars and status messages display properly.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event args.</param>
        protected void Model_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The model's changes may arrive off the UI thread, so all handling is posted through
            // the interaction service, including view switches and updates to bound view models.
            // The lambda reads the model again when it runs, not the values current when the event
            // fired.
            m_interactionService.RunOnUIThread(() =>
            {
                // Property names not listed below are ignored.
                switch (args.PropertyName)
                {
                    //File watcher on burn will produce modifications to the bundle state and push the process to the finalize screen
                    case nameof(this.Model.State):
                        // On Finalize the view is switched first and the title is set afterwards,
                        // because SwitchCurrentView has no branch for the finalize view model and
                        // would otherwise leave the progress title showing. Canceling only
                        // replaces the progress message and leaves the progress view in place.
                        if (this.Model.State == InstallBundleState.Finalize)
                        {
                            this.SwitchCurrentView(this.FinalizeView);

                            // The title comes from Result and, for success and failure, also from
                            // InstallAction; for example, a successful Repair gets the
                            // install-success title with the repair-success text. Only the success
                            // branch writes InstallResult, so cancelled, failed, blocked and help
                            // results keep whatever InstallResult already held.
                            switch (Model.Result)
                            {
                                case Models.InstallBundleResult.Success:
                                    switch (Model.InstallAction)
                                    {
                                        case LaunchAction.Install:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallSuccessInstallTitle");
                                            ((FinalizeViewModel)this.FinalizeView.DataContext).InstallResult = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallSuccess");
                                            break;
                                        case LaunchAction.Uninstall:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallSuccessUninstallTitle");
                                            ((FinalizeViewModel)this.FinalizeView.DataContext).InstallResult = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeUninstallSuccess");
                                            break;
                                        case LaunchAction.Repair:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallSuccessInstallTitle");
                                            ((FinalizeViewModel)this.FinalizeView.DataContext).InstallResult = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeRepairSuccess");
                                            break;
                                        default:
                                            Log.Error("Invalid InstallAction");
                                            break;
                                    }

                                    break;
                                case Models.InstallBundleResult.Cancelled:
                                    this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeCancelled");
                                    break;
                                case Models.InstallBundleResult.Failed:
                                    switch (Model.InstallAction)
                                    {
                                        case LaunchAction.Install:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallFailedInstallTitle");
                                            break;
                                        case LaunchAction.Uninstall:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallFailedUninstallTitle");
                                            break;
                                        case LaunchAction.Repair:
                                            this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeInstallFailedInstallTitle");
                                            break;
                                        default:
                                            Log.Error("Invalid InstallAction");
                                            break;
                                    }

                                    break;
                                case Models.InstallBundleResult.Blocked:
                                    this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeBlocked");
                                    break;
                                case Models.InstallBundleResult.Help:
                                    this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeHelp");
                                    break;
                                // Any other result is logged and shown with the generic failed
                                // title.
                                default:
                                    Log.Error("Unknown install result: " + Model.Result);
                                    this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_FinalizeFailed");
                                    break;
                            }
                        }
                        else if (this.Model.State == InstallBundleState.Canceling)
                        {
                            ((ProgressViewModel)this.ProgressView.DataContext).ProgressMessage = this.Model.GetLocalizedString("IDS_ProgressVerb_Cancelling");
                        }

                        break;

                    // CurrentPackage holds a package id, which ProgressViewModel looks up in the
                    // bundle's package table to build a verb followed by the package display name.
                    case nameof(this.Model.CurrentPackage):
                        ((ProgressViewModel)this.ProgressView.DataContext).UpdateProgressMessage(this.Model.CurrentPackage);
                        break;
                    // The value is copied unchanged into the progress view model's bound value.
                    case nameof(this.Model.CurrentProgress):
                        ((ProgressViewModel)this.ProgressView.DataContext).ProgressValue = this.Model.CurrentProgress;
                        break;
                    // Assigning InstallResultMessage also sets FinalizeViewModel's two visibility
                    // flags: an empty message hides both, a Help action shows only the result
                    // message, and anything else shows both.
                    case nameof(this.Model.ResultMessage):
                        ((FinalizeViewModel)this.FinalizeView.DataContext).InstallResultMessage = this.Model.ResultMessage;
                        break;
                    case nameof(this.Model.UpgradeAction):
                        // A detected minor update or major upgrade sends the user back to the
                        // welcome screen, even from the modify screen; any other related operation
                        // leaves the view alone.
                        if (this.Model.UpgradeAction == RelatedOperation.MinorUpdate || this.Model.UpgradeAction == RelatedOperation.MajorUpgrade)
                        {
                            this.SwitchCurrentView(this.WelcomeView);
                        }

                        break;
                }
            });
        }

        /// <summary>
        /// Cancel notification.
        /// </summary>
        public void Cancel()
        {
            // In any state other than Idle, such as Canceling or Finalize, the call returns
            // without asking the user anything.
            if (this.Model.State == InstallBundleState.Idle)
            {
                // The prompt text is localized and then passed through ResolveBurnVariables so
                // bundle variables in it are filled in; ShowDialog blocks until the user answers.
                NotificationPopupView notificationView = new NotificationPopupView(
                    this.Model,
                    Model.ResolveBurnVariables(this.Model.GetLocalizedString("IDS_Progress_CancelConfirm")),
                    NotificationImages.Question,
                    NotificationButtons.YesNo);
                notificationView.ShowDialog();

                if (notificationView.NotificationResult == NotificationResults.Yes)
                {
                    // Result, ReturnCode and ResultMessage are all written before the window
                    // closes, so anything reading the model after the close sees a cancelled run;
                    // answering No leaves the model unchanged and the window open.
                    this.Model.Result = Models.InstallBundleResult.Cancelled;
                    this.Model.ReturnCode = ReturnCode.CANCELED;
                    this.Model.ResultMessage = this.Model.GetLocalizedString("Error_1602");
                    this.CloseWindow();
                }
            }
        }

        /// <summary>
        /// Determines if this is an install run or an upgrade/repair/modify
        /// </summary>
        public void Install()
        {
            // Check install state, repair or modify must trigger plan objects
            ((ProgressViewModel)this.ProgressView.DataContext).ProgressTitle = Model.ResolveBurnVariables(this.Model.GetLocalizedString("IDS_Progress_Title_Install"));
            // The progress title is set and the view switched before Plan, so the progress screen
            // is already showing when package and progress changes start arriving. Install leaves
            // InstallAction at whatever value the model already holds.
            this.SwitchCurrentView(this.ProgressView);
            Model.Plan();
        }

        /// <summary>
        /// Determines if this is a repair run
        /// </summary>
        public void Repair()
        {
            ((ProgressViewModel)this.ProgressView.DataContext).ProgressTitle = Model.ResolveBurnVariables(this.Model.GetLocalizedString("IDS_Progress_Title_Repair"));
            this.SwitchCurrentView(this.ProgressView);
            // InstallAction is set before Plan because the progress and finalize handlers choose
            // their texts from it; a successful run then ends with the repair-success text.
            Model.InstallAction = LaunchAction.Repair;
            Model.Plan();
        }

        /// <summary>
        /// Determines if this is a uninstall run
        /// </summary>
        public void Uninstall()
        {
            ((ProgressViewModel)this.ProgressView.DataContext).ProgressTitle = Model.ResolveBurnVariables(this.Model.GetLocalizedString("IDS_Progress_Title_Uninstall"));
            this.SwitchCurrentView(this.ProgressView);
            // Set before Plan for the same reason as in Repair, so each package's progress message
            // uses the uninstall verb.
            Model.InstallAction = LaunchAction.Uninstall;
            Model.Plan();
        }

        /// <summary>
        /// Changes the current display view of the bundle window
        /// </summary>
        /// <param name="view">The display view to be shown</param>
        public void SwitchCurrentView(UserControl view)
        {
            // The title follows the type of view model in the view's DataContext. A finalize view,
            // or any other type, leaves TitleLabel as it was, and a null view throws before
            // anything changes.
            if (view.DataContext is WelcomeViewModel)
            {
                this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_WelcomeTitle");
            }
            else if (view.DataContext is InstallViewModel)
            {
                this.TitleLabel = this.Model.GetLocalizedString("IDS_BootStrapper_EulaDocLink");
            }
            else if (view.DataContext is ProgressViewModel)
            {
                this.TitleLabel = this.Model.GetLocalizedString("IDS_Progress_Title");
            }
            else if (view.DataContext is ModifyViewModel)
            {
                this.TitleLabel = this.Model.ProductName;
            }

            this.CurrentView = view;
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        public void CloseWindow()
        {
            // Cancel and FinalizeViewModel.Finish both end here, closing the window held by the
            // model's bootstrapper.
            this.Model.Bootstrapper.InstallerUIWindow.Close();
        }
    }
}
