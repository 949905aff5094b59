using System.ComponentModel.Composition;
using BootstrapperUX.Models;
using Prism.Commands;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Provides an interface for Progress View
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProgressViewModel : BindableBase
    {
        /// <summary>
        /// Provides a reference back to the window view model
        /// </summary>
        private InstallerUIWindowViewModel m_installerUIWindowViewModel;

        /// <summary>
        /// The string to indicate the current operation in progress
        /// </summary>
        private string m_progressTitle;

        /// <summary>
        /// The string to indicate the current message in progress
        /// </summary>
        private string m_progressMessage;

        /// <summary>
        /// The value to use for progress
        /// </summary>
        private int m_progressValue;

        /// <summary>
        /// The count of the number of packages we are installing
        /// </summary>
        private int m_packageCount;

        /// <summary>
        /// Gets the instance of the command which cancels the install
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets or sets the current title
        /// </summary>
        public string ProgressTitle
        {
            get
            {
                return m_progressTitle;
            }

            set
            {
                SetProperty(ref m_progressTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the current message in progress
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                return m_progressMessage;
            }

            set
            {
                SetProperty(ref m_progressMessage, value);
            }
        }

        /// <summary>
        /// Gets or sets the progress value
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return m_progressValue;
            }

            set
            {
                SetProperty(ref m_progressValue, value);
            }
        }

        /// <summary>
        /// Gets a reference to the parent window view model object
        /// </summary>
        public InstallerUIWindowViewModel InstallerUIWindowViewModel
        {
            get { return m_installerUIWindowViewModel; }
        }

        /// <summary>
        /// Initializes a new instance of the ProgressViewModel.cs class
        /// </summary>
        /// <param name="installerUIWindowViewModel">The window view model</param>
        [ImportingConstructor]
        public ProgressViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            m_installerUIWindowViewModel = installerUIWindowViewModel;
            CancelCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Cancel);
            // This counts every package in the bundle, including ones that do not show progress.
            m_packageCount = this.InstallerUIWindowViewModel.Model.Bundle.Packages.Count;
            // The initial message is shown until the first package is reported.
            ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Initializing");
        }

        /// <summary>
        /// Updates the progress message during installation
        /// Called from InstallerUIWindowViewModel
        /// </summary>
        /// <param name="packageId">The package ID of the package being installed</param>
        public void UpdateProgressMessage(string packageId)
        {
            // The id must be present in the bundle, or the indexer throws.
            Package package = this.InstallerUIWindowViewModel.Model.Bundle.Packages[packageId];

            // This package is never named in the progress text, so the previous message stays.
            if (package.DisplayName == "BootstrapperUtilityApp")
            {
                return;
            }

            switch (this.InstallerUIWindowViewModel.Model.InstallAction)
            {
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install:
                    // During an install, a package planned for removal is reported as being
                    // uninstalled.
                    if (package.PlanAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                    {
                        ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Uninstall");
                    }
                    else if (this.InstallerUIWindowViewModel.Model.UpgradeAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.MinorUpdate ||
                             this.InstallerUIWindowViewModel.Model.UpgradeAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.MajorUpgrade)
                    {
                        ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Upgrade");
                    }
                    else
                    {
                        ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Install");
                    }

                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall:
                    ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Uninstall");
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify:
                    ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Modify");
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair:
                    ProgressMessage = this.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ProgressVerb_Repair");
                    break;
            }

            // This runs for every action, including ones with no case above, so the verb can be
            // missing or left over from an earlier package. For example, "Installing" becomes
            // "Installing Product".
            ProgressMessage = ProgressMessage + " " + package.DisplayName;
        }
    }
}
