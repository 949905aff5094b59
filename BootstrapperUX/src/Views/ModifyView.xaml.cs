/*
 * Maintenance screen offering uninstall and repair, created by MEF for each import. It binds to
 * ModifyViewModel and sets localized captions on the cancel, uninstall and repair buttons, the
 * title label and the description text, all read from the model through GetLocalizedString.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for ModifyView.xaml
    /// </summary>
    [Export("ModifyView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModifyView : UserControl
    {
        [ImportingConstructor]
        public ModifyView(ViewModels.ModifyViewModel viewModel)
        {
            this.DataContext = viewModel;
            
            this.InitializeComponent();

            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
            UninstallButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Uninstall");
            RepairButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Repair");
            ModifyTitleLabel.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Title");

            ModifyMessageTextBlock.Text = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_CustomizeDesc");
        }
    }
}
