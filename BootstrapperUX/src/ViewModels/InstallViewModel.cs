using System.ComponentModel.Composition;
using Prism.Commands;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Provides an interface to install the product
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InstallViewModel : BindableBase
    {
        /// <summary>
        /// Provides a reference back to the window view model
        /// </summary>
        private InstallerUIWindowViewModel m_installerUIWindowViewModel;

        /// <summary>
        /// Determines if the EULA has been checked
        /// </summary>
        private bool m_isAgreeChecked;

        /// <summary>
        /// Gets a reference to the parent window view model object
        /// </summary>
        public InstallerUIWindowViewModel InstallerUIWindowViewModel
        {
            get { return m_installerUIWindowViewModel; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the checkbox is checked
        /// </summary>
        public bool IsAgreeChecked
        {
            get
            {
                return m_isAgreeChecked;
            }

            set
            {
                SetProperty(ref m_isAgreeChecked, value);
                // The install button's enabled state depends on this flag, so the command must be
                // told to re-query CanInstall.
                InstallCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the instance of the command which confirms install
        /// </summary>
        public DelegateCommand InstallCommand { get; private set; }

        /// <summary>
        /// Gets the instance of the command which closes without installing
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the instance of the command which moves back to the Welcome View
        /// </summary>
        public DelegateCommand BackCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of InstallViewModel.cs
        /// </summary>
        /// <param name="installerUIWindowViewModel">The window view model</param>
        [ImportingConstructor]
        public InstallViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            m_installerUIWindowViewModel = installerUIWindowViewModel;
            // Install is enabled only after the license agreement has been accepted.
            InstallCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Install, this.CanInstall);
            CancelCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Cancel);
#pragma warning disable SA1108
            // Going back only changes the view, so the agreement check is kept.
            BackCommand = new DelegateCommand(() => this.InstallerUIWindowViewModel.SwitchCurrentView(this.InstallerUIWindowViewModel.WelcomeView));
#pragma warning restore SA1108
        }

        /// <summary>
        /// Returns true if the user agrees with the EULA
        /// </summary>
        private bool CanInstall()
        {
            return this.IsAgreeChecked;
        }
    }
}
