using System.ComponentModel.Composition;
using System.Windows;
using BootstrapperUX.Models;
using BootstrapperUX.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Prism.Commands;
using Prism.Mvvm;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Provides the ability to finalize the current operation
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FinalizeViewModel : BindableBase
    {
        /// <summary>
        /// Provides a reference back to the window view model
        /// </summary>
        private InstallerUIWindowViewModel m_installerUIWindowViewModel;

        /// <summary>
        /// Receives the final result state from the installer window model
        /// </summary>
        private string m_installResult;

        /// <summary>
        /// The message string passed back from the installer window model
        /// </summary>
        private string m_installResultMessage;

        /// <summary>
        /// Determines if the message string will be displayed
        /// </summary>
        private Visibility m_resultMessageVisibility;

        /// <summary>
        /// Determines if the message string will be displayed as an Application Error
        /// </summary>
        private Visibility m_errorMessageVisibility;

        /// <summary>
        /// Gets a reference to the parent window view model object
        /// </summary>
        public InstallerUIWindowViewModel InstallerUIWindowViewModel
        {
            get { return m_installerUIWindowViewModel; }
        }

        /// <summary>
        /// Gets or sets the final result state
        /// </summary>
        public string InstallResult
        {
            get
            {
                return m_installResult;
            }

            set
            {
                SetProperty(ref m_installResult, value);
            }
        }

        /// <summary>
        /// Gets or sets the message string to accompany the final result state
        /// </summary>
        public string InstallResultMessage
        {
            get
            {
                return m_installResultMessage;
            }

            set
            {
                SetProperty(ref m_installResultMessage, value);
                // The visibilities are recomputed on every assignment, so an empty or null message
                // hides both texts again.
                if (string.IsNullOrEmpty(InstallResultMessage))
                {
                    ErrorMessageVisibility = Visibility.Hidden;
                    ResultMessageVisibility = Visibility.Hidden;
                    return;
                }

                // A help launch shows the message as plain result text. Every other action also
                // shows it in the error style.
                if (InstallerUIWindowViewModel.Model.InstallAction == LaunchAction.Help)
                {
                    ErrorMessageVisibility = Visibility.Hidden;
                    ResultMessageVisibility = Visibility.Visible;
                }
                else
                {
                    ErrorMessageVisibility = Visibility.Visible;
                    ResultMessageVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets or sets when to display the message string
        /// </summary>
        public Visibility ResultMessageVisibility
        {
            get
            {
                return m_resultMessageVisibility;
            }

            set
            {
                SetProperty(ref m_resultMessageVisibility, value);
            }
        }

        /// <summary>
        /// Gets or sets when to display the message string as an Application Error
        /// </summary>
        public Visibility ErrorMessageVisibility
        {
            get
            {
                return m_errorMessageVisibility;
            }

            set
            {
                SetProperty(ref m_errorMessageVisibility, value);
            }
        }

        /// <summary>
        /// Gets the instance of the command for confirming the user choices
        /// </summary>
        public DelegateCommand FinishCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of FinalizeViewModel.cs
        /// </summary>
        /// <param name="installerUIWindowViewModel">The window view model</param>
        [ImportingConstructor]
        public FinalizeViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            m_installerUIWindowViewModel = installerUIWindowViewModel;
            // Both texts start hidden until a message arrives through InstallResultMessage.
            m_resultMessageVisibility = Visibility.Hidden;
            m_errorMessageVisibility = Visibility.Hidden;
            FinishCommand = new DelegateCommand(Finish);
        }

        /// <summary>
        /// Command to close the window and allow clean up to start
        /// </summary>
        public void Finish()
        {
            // The restart question is asked only when the return code is REBOOT_REQUIRED.
            // Otherwise RebootAccepted is left untouched.
            if (m_installerUIWindowViewModel.Model.ReturnCode == ReturnCode.REBOOT_REQUIRED)
            {
                NotificationPopupView notificationView = new NotificationPopupView(
                            InstallerUIWindowViewModel.Model,
                            InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_ConfirmReboot"),
                            NotificationImages.Question,
                            NotificationButtons.YesNo);
                notificationView.ShowDialog();

                // Any answer other than Yes, including closing the dialog, counts as declining the
                // restart.
                if (notificationView.NotificationResult == NotificationResults.Yes)
                {
                    this.InstallerUIWindowViewModel.Model.RebootAccepted = true;
                }
                else
                {
                    this.InstallerUIWindowViewModel.Model.RebootAccepted = false;
                }
            }

            // The window closes whether or not a restart was accepted.
            this.InstallerUIWindowViewModel.CloseWindow();
        }

    }
}
