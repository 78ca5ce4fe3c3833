/*
 * Shows a small alert window whose title and button text come from the resource set named by the
 * UI culture's two-letter language. On load it places itself over its owner. The OK button and the
 * Escape key both close it. The title label lets the user drag the window.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;

namespace AlsaFen
{
    /// <summary>
    /// Interaction logic for alertWindow.xaml
    /// </summary>
    public partial class alertWindow : Window
    {
        private CultureInfo ci;
        private ResourceManager rm;
        Assembly asm = Assembly.Load("AlsaFen");

        public alertWindow()
        {
            InitializeComponent();
        }

        private void lblAlertTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ci = Thread.CurrentThread.CurrentUICulture;
            // For a culture such as tr-TR, the base name becomes AlsaFen.lang.tr.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            lblAlertTitle.Content = rm.GetString("lblAlertTitle", ci);
            btnOK.Content = rm.GetString("btnOK", ci);

            // Owner must be set before loading, as for onayWindow.
            int locationIndexer = 0;
            // The owner's full type name is split on dots, so AlsaFen.MainWindow gives MainWindow
            // as the second part.
            string[] Objeler = Owner.GetType().ToString().Split('.');
            if (Objeler[1] == "MainWindow")
            {
                locationIndexer = 4;
            }
            else
            {
                locationIndexer = 2;
            }
            // Divisor 2 centres this window on the owner, while divisor 4 moves it down by a
            // quarter of its height. For example, with owner top 100, owner height 600 and alert
            // height 200, the top is 300 when centred and 350 over the main window.
            this.Top = Owner.Top + (Owner.Height / 2) - ((this.Height) / locationIndexer);
            this.Left = Owner.Left + (Owner.Width / 2) - ((this.Width) / locationIndexer);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }
}
