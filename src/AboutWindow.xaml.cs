/*
 * Shows an about box whose label texts come from the current UI culture's resource set, and which
 * is hidden rather than closed so the same instance can be shown again. Window_Loaded fills the
 * labels and places the window relative to its owner. Each completed animation loads the next of
 * ten numbered frame images and starts the animation again, so the frames keep cycling.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml.XPath;

namespace AlsaFen
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class aboutWindow : Window
    {
        /// <summary>
        /// Both are null until Window_Loaded sets them.
        /// </summary>
        System.Globalization.CultureInfo ci;
        System.Resources.ResourceManager rm;
        /// <summary>
        /// The assembly is loaded by name when the window is constructed, and the resource sets are
        /// read from it.
        /// </summary>
        Assembly asm = Assembly.Load("AlsaFen");

        public aboutWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Each language has its own resource set, e.g. AlsaFen.lang.de for German. GetString
            // throws when that set is missing.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            lblAbout.Content = rm.GetString("lblAbout", ci);
            btnExit.Content = rm.GetString("btnExit", ci);
            lblWeb.Content = rm.GetString("lblWeb", ci);
            lblGMPosta.Content = rm.GetString("lblGMPosta", ci);
            lblGMAdres.Content = rm.GetString("lblGMAdres", ci);

            // Owner must be set before the window loads, or this throws. Example: an owner at top
            // 100 with height 600 and this window 200 high gives 100 + 300 - 50 = 350.
            this.Top = Owner.Top + (Owner.Height / 2) - (this.Height /4);
            this.Left = Owner.Left + (Owner.Width / 2) - (this.Width) / 4;
        }

        private void lblAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {            
            this.DragMove();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps this instance usable, so it can be shown again after the
            // user closes it.
            e.Cancel = true;
            this.Hide();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is started as a new process. Marking the event handled stops
            // the Hyperlink from navigating on its own.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            // The next frame is swapped in before the animation restarts, so each run shows a
            // different image.
            ShowImage();
            da.BeginAnimation(Image.WidthProperty, da);
        }

        int ctr = 0;

        private void ShowImage()
        {
            string imageString = "/images/animation/tmp-" + ctr + ".png";
            BitmapImage bm = new BitmapImage();
            bm.BeginInit();
            bm.UriSource = new Uri(imageString, UriKind.Relative);
            bm.EndInit();
            flagImage.Source = bm;
            ctr++;

            // Frames cycle from tmp-0 to tmp-9. At ctr 9 the file tmp-9.png loads, then ctr
            // becomes 10 and is reset to 0.
            if (ctr > 9) ctr = 0;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }
    }
}
