/*
 * Finish screen that MEF composes as a new instance for each import. It binds to FinalizeViewModel
 * and fills the Finish button and the error-context text from the model's localized strings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for FinalizeView.xaml
    /// </summary>
    [Export("FinalizeView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FinalizeView : UserControl
    {
        [ImportingConstructor]
        public FinalizeView(ViewModels.FinalizeViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.InitializeComponent();

            FinishButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Finish");
            InstallErrorMessageTextBlock.Text = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_FinalizeErrorContext");
        }
    }
}
