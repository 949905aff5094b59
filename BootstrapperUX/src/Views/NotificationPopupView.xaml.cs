/*
 * Modal message window used for errors and prompts. The constructor takes the model, the message,
 * an icon choice and a button set; it mirrors the layout for right-to-left localizations, draws a
 * system icon and labels up to three buttons. Each button click stores that button's mapped result
 * in NotificationResult and closes the window, so a caller reads the result after ShowDialog
 * returns.
 */
using System;
using System.Windows;
using BootstrapperUX.Models;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for NotificationPopupView.xaml
    /// </summary>
    public partial class NotificationPopupView : Window
    {
        private UWDInstallBundle m_model = null;
        
        /// <summary>
        /// Keeps the enum's default value if the window is closed other than through a button.
        /// </summary>
        public NotificationResults NotificationResult { get; private set; }

        /// <summary>
        /// Assigned per button by ShowButtons; a hidden button keeps the enum default.
        /// </summary>
        private NotificationResults m_button1Result;
        private NotificationResults m_button2Result;
        private NotificationResults m_button3Result;

        public NotificationPopupView(UWDInstallBundle model, string message, NotificationImages notificationImage, NotificationButtons notificationButtons)
        {
            InitializeComponent();
            
            m_model      = model;
            
            // The model decides the reading direction; only the grid is mirrored, not the window
            // chrome.
            if (m_model.GetLocalizationFlowDirection() == System.Windows.Forms.FlowDirection.RightToLeft)
            {
                NotificationGrid.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            // An empty Int32Rect takes the whole icon, and FromEmptyOptions keeps its native size.
            NotificationImage.Source = Imaging.CreateBitmapSourceFromHIcon(GetIconHandle(notificationImage), new System.Windows.Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
            
            this.Title = m_model.GetLocalizedString("IDS_BootStrapper_Title");
            MessageTextBlock.Text = message;
            ShowButtons(notificationButtons);
        }

        /// <summary>
        /// The affirmative choice is placed last. For YesNoCancel, Button1 is Cancel, Button2 No
        /// and Button3 Yes; for OKCancel, Button1 is Cancel and Button2 OK. OK and any unlisted
        /// value fall to the default branch, which shows only Button1 as OK.
        /// </summary>
        private void ShowButtons(NotificationButtons notificationButtons)
        {
            switch (notificationButtons)
            {
                case NotificationButtons.OKCancel:
                    Button1.Content = m_model.GetLocalizedString("IDS_BootStrapper_Cancel");
                    m_button1Result = NotificationResults.Cancel;
                    
                    Button2.Content = m_model.GetLocalizedString("IDS_BootStrapper_OK"); 
                    m_button2Result = NotificationResults.OK;
                    // Hidden rather than collapsed, so the unused button still takes its layout
                    // space.
                    Button3.Visibility = Visibility.Hidden; 
                    break;

                case NotificationButtons.YesNoCancel:
                    Button1.Content = m_model.GetLocalizedString("IDS_BootStrapper_Cancel");   
                    m_button1Result = NotificationResults.Cancel;

                    Button2.Content = m_model.GetLocalizedString("IDS_BootStrapper_No"); 
                    m_button2Result = NotificationResults.No;
                    
                    Button3.Content = m_model.GetLocalizedString("IDS_BootStrapper_Yes");
                    m_button3Result = NotificationResults.Yes;
                    
                    break;

                case NotificationButtons.YesNo:
                    Button1.Content = m_model.GetLocalizedString("IDS_BootStrapper_No");  
                    m_button1Result = NotificationResults.No;
                    
                    Button2.Content = m_model.GetLocalizedString("IDS_BootStrapper_Yes"); 
                    m_button2Result = NotificationResults.Yes;
                    
                    Button3.Visibility = Visibility.Hidden;
                    
                    break;

                default:
                    Button1.Content = m_model.GetLocalizedString("IDS_BootStrapper_OK");
                    m_button1Result = NotificationResults.OK;
                    
                    Button2.Visibility = Visibility.Hidden;
                    
                    Button3.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Maps each enum value to the handle of the matching System.Drawing.SystemIcons icon; an
        /// unknown value gives IntPtr.Zero.
        /// </summary>
        private IntPtr GetIconHandle(NotificationImages notificationImage)
        {
            IntPtr retVal = IntPtr.Zero;

            switch (notificationImage)
            {
                case NotificationImages.Asterisk:
                    retVal = SystemIcons.Asterisk.Handle;
                    break;
                case NotificationImages.Error:
                    retVal = SystemIcons.Error.Handle;
                    break;
                case NotificationImages.Exclamation:
                    retVal = SystemIcons.Exclamation.Handle;
                    break;
                case NotificationImages.Hand:
                    retVal = SystemIcons.Hand.Handle;
                    break;
                case NotificationImages.Information:
                    retVal = SystemIcons.Information.Handle;
                    break;
                case NotificationImages.Question:
                    retVal = SystemIcons.Question.Handle;
                    break;
                case NotificationImages.Warning:
                    retVal = SystemIcons.Warning.Handle;
                    break;
                default:
                    retVal = IntPtr.Zero;
                    break;
            }
            return retVal;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // The result is set before Close, so ShowDialog returns with NotificationResult
            // already filled.
            this.NotificationResult = m_button1Result;
            this.Close();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            this.NotificationResult = m_button2Result;
            this.Close();
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            this.NotificationResult = m_button3Result;
            this.Close();
        }
    }
}
