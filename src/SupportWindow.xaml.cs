/*
 * Shows a support window with localized labels and the running program's version number. It is
 * hidden rather than closed so one instance can be reused. Window_Loaded reads the label texts
 * from the culture's resource set, places the window relative to its owner and builds the version
 * text. The exit button, the Escape key and a close request each just hide the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace AlsaFen
{
    /// <summary>
    /// Interaction logic for SupportWindow.xaml
    /// </summary>
    public partial class supportWindow : Window
    {
        /// <summary>
        /// Both are null until Window_Loaded runs.
        /// </summary>
        System.Globalization.CultureInfo ci;
        System.Resources.ResourceManager rm;
        Assembly asm = Assembly.Load("AlsaFen");

        public supportWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ci = Thread.CurrentThread.CurrentUICulture;
            // Resources are looked up under AlsaFen.lang plus the two-letter language code.
            // GetString throws when no such set exists.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            lblSupport.Content = rm.GetString("lblSupport", ci);
            btnExit.Content = rm.GetString("btnExit", ci);
            lblProgramVersion.Content = rm.GetString("lblProgramVersion", ci);
            lblSupportMail.Content = rm.GetString("lblSupportMail", ci);
            lblRemarks.Text = rm.GetString("lblRemarks", ci);

            // Owner must be assigned before loading. The offsets are half the owner's size minus a
            // quarter of this window's size, the same as in the about window.
            Top = Owner.Top + (Owner.Height / 2) - (Height / 4);
            Left = Owner.Left + (Owner.Width / 2) - (Width) / 4;
           
            lblPV.Content = Assembly.GetExecutingAssembly().GetName().Version.Major + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Minor + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Build;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the instance alive, so it can be shown again after the user closes
            // it.
            e.Cancel = true;
            this.Hide();
        }

        private void lblSupport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The target is opened as a new process, and the navigation is marked handled so it
            // goes no further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape dismisses the window the same way as the exit button does.
            if (e.Key == Key.Escape)
            {
                Hide();
            }
        }
    }
}
