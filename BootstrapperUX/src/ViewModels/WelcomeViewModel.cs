using System.ComponentModel.Composition;
using System.Windows.Controls;
using Prism.Commands;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Provides an interface to the first screen of the bundle
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WelcomeViewModel : BindableBase
    {
        /// <summary>
        /// Provides a reference back to the window view model
        /// </summary>
        private InstallerUIWindowViewModel m_installerUIWindowViewModel;

        /// <summary>
        /// Gets a reference to the parent window view model object
        /// </summary>
        public InstallerUIWindowViewModel InstallerUIWindowViewModel
        {
            get { return m_installerUIWindowViewModel; }
        }

        /// <summary>
        /// Gets the instance of the command which moves to the Installation View
        /// </summary>
        public DelegateCommand NextCommand { get; private set; }

        /// <summary>
        /// Gets the instance of the command which cancels the window
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the WelcomeViewModel.cs class
        /// </summary>
        /// <param name="installerUIWindowViewModel">The window view model</param>
        [ImportingConstructor]
        public WelcomeViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            m_installerUIWindowViewModel = installerUIWindowViewModel;
            // Next always leads to the license agreement page.
            NextCommand = new DelegateCommand(() => this.InstallerUIWindowViewModel.SwitchCurrentView(this.InstallerUIWindowViewModel.InstallView));
            // This shares the window's cancel, which only acts while the bundle is Idle.
            CancelCommand = new DelegateCommand(this.InstallerUIWindowViewModel.Cancel);
        }
    }
}
