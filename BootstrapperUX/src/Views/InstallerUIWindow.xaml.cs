using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interop;
using H.NotifyIcon;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using BootstrapperUX.Models;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for InstallerUIWindow.xaml
    /// </summary>
    [Export("InstallerUIWindow", typeof(Window))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InstallerUIWindow : Window
    {
        /// <summary>
        /// These are Win32 menu flags. MF_BYCOMMAND and MF_ENABLED are both zero, so SC_CLOSE is
        /// matched as a command id, and enabling means clearing the grayed flag.
        /// </summary>
        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint SC_CLOSE = 0x0000F060;
        const uint MF_ENABLED = 0x00000000;
        
        IntPtr m_menuHandle;
        IntPtr m_windowHandle;

        [ImportingConstructor]
        public InstallerUIWindow(InstallerUIWindowViewModel viewModel, Engine engine)
        {
            this.DataContext = viewModel;
            this.InitializeComponent();

            // GetSystemMenu needs an HWND, so the handle is created here, before the window is
            // shown.
            m_windowHandle = new WindowInteropHelper(this).EnsureHandle();
            m_menuHandle = UnmanagedMethod.GetSystemMenu(m_windowHandle, false);

            // Right-to-left is applied to the grid only, not the whole window.
            if (viewModel.FlowDirection == System.Windows.Forms.FlowDirection.RightToLeft)
            {
                this.InstallerWindowGrid.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            this.Title = viewModel.Model.GetLocalizedString("IDS_BootStrapper_Title");
                       
            IntelInstallerIcon.ToolTipText = viewModel.Model.ProductName;

            // Subscribe for PropertyChanged event, so that we can react when views model are changed
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        /// <summary>
        /// Releases the system menu and the tray icon while the window is closing
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // case where windows failed to load or were removed by user/installers
            if(m_menuHandle != IntPtr.Zero)
            {
                UnmanagedMethod.DestroyMenu(m_menuHandle);
            }

            // Hidden and disposed while closing, so the tray icon disappears with the window.
            IntelInstallerIcon.Visibility = Visibility.Hidden;
            IntelInstallerIcon.Dispose();
        }

        /// <summary>
        /// Final hook into shutting down the process
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the dispatcher lets Dispatcher.Run in UWDBootstrapper.Run return, and
            // shutdown continues there.
            UWDBootstrapper.Dispatcher.InvokeShutdown();
        }
        
        /// <summary>
        /// handle to the native method to disable the close window (X) button
        /// </summary>
        protected void DisableCloseButton()
        {
            if(m_menuHandle != IntPtr.Zero)
            {
                UnmanagedMethod.EnableMenuItem(m_menuHandle, SC_CLOSE, MF_GRAYED);
            }
        }

        /// <summary>
        /// This method enables "Close" button
        /// </summary>
        protected void EnableCloseButton()
        {
            if(m_menuHandle != IntPtr.Zero)
            {
                UnmanagedMethod.EnableMenuItem(m_menuHandle, SC_CLOSE, MF_ENABLED);
            }
        }

        /// <summary>
        /// When CurrentView on the screen is changed we need to react
        /// </summary>
        protected void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any property change re-evaluates this. Close (X) is greyed only while ProgressView
            // is showing and enabled for every other view.
            InstallerUIWindowViewModel viewModel = (InstallerUIWindowViewModel)this.DataContext;

            if(viewModel.CurrentView is ProgressView)
            {
                DisableCloseButton();
            }
            else
            {
                EnableCloseButton();
            }
        }
    }
}
