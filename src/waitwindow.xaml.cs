/*
 * Shows a wait notice whose two messages come from the UI-language resource set, placed over its
 * owner the same way as the confirmation prompt. Escape closes it; when the owner is a portWindow,
 * Escape first calls CancelAsync on that window's workerWait so its background work is asked to
 * stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Globalization;







namespace AlsaFen
{
    /// <summary>
    /// Interaction logic for waitwindow.xaml
    /// </summary>

    
    public partial class waitWindow : Window
    {
        private string sahip = string.Empty;
        Assembly asm = Assembly.Load("AlsaFen");

        public waitWindow()
        {
            InitializeComponent();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            // Resources are looked up by the two-letter UI language code, e.g. "AlsaFen.lang.en";
            // a language without such a set makes GetString throw.
            ResourceManager rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            lblwaitMessage.Text = rm.GetString("msgWait", ci);
            lblESC.Text = rm.GetString("msgESC", ci);
            this.BorderBrush = Brushes.DarkRed;

            int locationIndexer = 0;
            string[] Objeler = Owner.GetType().ToString().Split('.');
            // Kept in a field because Window_KeyDown later uses it to decide whether the owner has
            // a worker to cancel.
            sahip = Objeler[1];

            if (sahip == "MainWindow")
            {
                locationIndexer = 4;
            }
            else
            {
                locationIndexer = 2;
            }

            // A divisor of 2 centres the window on its owner; 4 shifts it down and right by a
            // quarter of its own size.
            this.Top = Owner.Top + (Owner.Height / 2) - ((this.Height) / locationIndexer);
            this.Left = Owner.Left + (Owner.Width / 2) - ((this.Width) / locationIndexer);

        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (sahip == "portWindow")
                {
                    // The cast holds because sahip was taken from the owner's own type name.
                    portWindow Sahip = (portWindow)Owner;
                    Sahip.workerWait.CancelAsync();
                }

                this.Close();
            }
        }
    }
}
