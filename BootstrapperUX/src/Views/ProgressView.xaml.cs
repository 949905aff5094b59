using System.ComponentModel.Composition;
using System.Windows.Controls;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml.
    /// </summary>
    [Export("ProgressView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProgressView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of ProgressView.xaml.
        /// </summary>
        /// <param name="viewModel">The view model to bind.</param>
        [ImportingConstructor]
        public ProgressView(ProgressViewModel viewModel)
        {
            // The view model is set before InitializeComponent so the bindings in the XAML resolve
            // against it as soon as they are created.
            DataContext = viewModel;

            InitializeComponent();

            // The cancel caption comes from the bundle's localized strings instead of the XAML, so
            // it follows the installer's language.
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
        }
    }
}
