/*
 * Install screen that MEF creates for each import around InstallViewModel. It sets localized
 * captions on the install, cancel, back and agreement controls and loads the EULA file into the
 * license box as RTF.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    [Export("InstallView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InstallView : UserControl
    {

        [ImportingConstructor]
        public InstallView(InstallViewModel viewModel)
        {
            this.DataContext = viewModel;
            
            this.InitializeComponent();

            // The license text stays left-to-right even when the window grid is switched to
            // right-to-left.
            LicenseAgreementTextBox.FlowDirection = FlowDirection.LeftToRight;

            InstallButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Install");
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel"); 
            BackButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Back");
            AgreeCheckBox.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_EulaLink");
            
            SetRtf(LicenseAgreementTextBox, viewModel.InstallerUIWindowViewModel.Model.BundlePaths.EulaPath);
        }

        /// <summary>
        /// Method loading EULA document to the form
        /// </summary>
        public static void SetRtf(RichTextBox rtb, string documentPath)
        {
            // SetRtf reads the file as text and re-encodes it with the system default code page
            // into a stream. It then selects all existing content so that loading the RTF replaces
            // it. A missing file throws from File.ReadAllText.
            string text = File.ReadAllText(documentPath);
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.Default.GetBytes(text)))
            {
                ms.Position = 0;
                rtb.SelectAll();
                rtb.Selection.Load(ms, System.Windows.DataFormats.Rtf);
            }
        }
    }
}
