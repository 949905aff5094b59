using System.ComponentModel.Composition;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// The view model use to control the product state for an installed product
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModifyViewModel : BindableBase
    {
        /// <summary>
        /// Provides a reference back to the window view model
        /// </summary>
        private InstallerUIWindowViewModel m_installerUIWindowViewModel;

        /// <summary>
        /// Used to show or hide the uninstall button
        /// </summary>
        private Visibility m_uninstallButtonVisibility;

        /// <summary>
        /// Used to show or hide the repair button.
        /// </summary>
        private Visibility m_repairButtonVisibility;

        /// <summary>
        /// Gets a reference to the parent window view model object
        /// </summary>
        public InstallerUIWindowViewModel InstallerUIWindowViewModel
        {
            get { return m_installerUIWindowViewModel; }
        }

        /// <summary>
        /// Gets or sets whether the uninstall button is shown. It is hidden rather than collapsed,
        /// so the button keeps its space in the layout.
        /// </summary>
        public Visibility UninstallButtonVisibility
        {
            get
            {
                return m_uninstallButtonVisibility;
            }

            set
            {
                SetProperty(ref m_uninstallButtonVisibility, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the repair button is shown.
        /// </summary>
        public Visibility RepairButtonVisibility
        {
            get
            {
                return m_repairButtonVisibility;
            }

            set
            {
                SetProperty(ref m_repairButtonVisibility, value);
            }
        }

        /// <summary>
        /// Gets the instance of the command which uninstalls the application
        /// </summary>
        public DelegateCommand UninstallCommand { get; private set; }

        /// <summary>
        /// Gets the instance of the command which repairs the application
        /// </summary>
        public DelegateCommand RepairCommand { get; private set; }

        /// <summary>
        /// Gets the command that upgrades. It runs the normal install path with the model's current
        /// action.
        /// </summary>
        public DelegateCommand UpgradeCommand { get; private set; }

        /// <summary>
        /// Gets the instance of the command which cancels the uninstallation
        /// or repair process
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of ModifyViewModel.cs
        /// </summary>
        /// <param name="installerUIWindowViewModel">The window view model</param>
        [ImportingConstructor]
        public ModifyViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            m_installerUIWindowViewModel = installerUIWindowViewModel;
            UninstallCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Uninstall);
            RepairCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Repair);
            UpgradeCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Install);
            CancelCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Cancel);

            // Removal is offered only when the model allows INF uninstall.
            if (m_installerUIWindowViewModel.Model.INFUninstallEnabled)
            {
                UninstallButtonVisibility = Visibility.Visible;
            }
            else 
            {
                UninstallButtonVisibility = Visibility.Hidden;
            }

            // Repair is always offered.
            RepairButtonVisibility = Visibility.Visible;

        }
    }
}
