/*
 * Shows the welcome screen. Its button captions and welcome texts are filled from localized
 * strings once, in the constructor, while the component list is rebuilt each time the view
 * renders. The list holds the Inf component and extension packages that belong to the current
 * installation mode and whose engine variable, named after the package id plus "_Install", equals
 * 1.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using BootstrapperUX.Models;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml.
    /// </summary>
    [Export("WelcomeView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WelcomeView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of WelcomeView.xaml.
        /// </summary>
        /// <param name="viewModel">The view model to bind.</param>
        [ImportingConstructor]
        public WelcomeView(WelcomeViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the view model, and the named controls used below exist only after
            // InitializeComponent has run.
            DataContext = viewModel;

            InitializeComponent();

            NextButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Next");
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
            WelcomeMessageTextBlock.Text = viewModel.InstallerUIWindowViewModel.Model.ResolveBurnVariables(viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_WelcomeMessage"));
            FollowingComponentsTitleTextBlock.Text = viewModel.InstallerUIWindowViewModel.Model.ResolveBurnVariables(viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_WelcomeMessageComponents"));
        }

        /// <summary>
        /// Build the list of component packages that are being installed.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Rebuilt on every render, so the list reflects engine variables changed after
            // construction.
            ComponentsTextBlock.Text = BuildComponentsMessage();

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Build the string from a list of UI Condition enabled packages being installed.
        /// </summary>
        private string BuildComponentsMessage()
        {
            WelcomeViewModel viewModel = (WelcomeViewModel)DataContext;
            string packageList = string.Empty;
            // The set drops duplicate display names, but its iteration order is not guaranteed, so
            // the order of names in the list is unspecified.
            HashSet<string> packages = new HashSet<string>();

            foreach (var package in viewModel.InstallerUIWindowViewModel.Model.Bundle.Packages)
            {
                if (package.Value is InfComponentPackage || package.Value is InfExtensionPackage)
                {
                    // A package is listed only if it appears in the package list for the current
                    // installation mode and its numeric variable named package id plus "_Install"
                    // is exactly 1.
                    if (viewModel.InstallerUIWindowViewModel.Model.BundleDefinition.InstallationModes[viewModel.InstallerUIWindowViewModel.Model.BundleSettings.InstallationMode].Contains(package.Key) &&
                        viewModel.InstallerUIWindowViewModel.Model.Engine.NumericVariables[package.Key + "_Install"] == 1)
                    {
                        packages.Add(package.Value.DisplayName);
                    }
                }
            }

            foreach (var package in packages)
            {
                // Each name is preceded by a newline, so names A and B give a leading newline,
                // then A, a newline and B; with no matching package the result stays an empty
                // string.
                packageList = packageList + '\n' + package;
            }
            return packageList;
        }
    }
}
