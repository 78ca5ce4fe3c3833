/*
 * Shows a confirmation prompt whose title and button captions come from a resource set chosen by
 * the current UI language, placed over its owner when it loads. OK sets Onaylandi to true and
 * closes; Cancel or Escape set it to false and close, so the caller reads Onaylandi after the
 * window has closed. Owner must be set before the window loads, since Window_Loaded reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Globalization;





namespace AlsaFen
{
    /// <summary>
    /// Interaction logic for onaywindow.xaml
    /// </summary>

    
    public partial class onayWindow : Window
    {
        private CultureInfo ci;
        private ResourceManager rm;
        Assembly asm = Assembly.Load("AlsaFen");
        public bool Onaylandi;
        private string sahip = string.Empty;

        
        public onayWindow()
        {
            InitializeComponent();
        }

        private void lblOnayTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ci = Thread.CurrentThread.CurrentUICulture;
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            lblOnayTitle.Content = rm.GetString("lblAlertTitle", ci);
            btnOK.Content = rm.GetString("btnOK", ci);
            btnCancel.Content = rm.GetString("btnCancel", ci);

            int locationIndexer = 0;
            // The owner's full type name is split on dots and its second part kept, e.g.
            // "AlsaFen.MainWindow" gives "MainWindow".
            string[] Objeler = Owner.GetType().ToString().Split('.');
            sahip = Objeler[1];

            if (sahip == "MainWindow")
            {
                locationIndexer = 4;
            }
            else
            {
                locationIndexer = 2;
            }


            // Example with owner Top 100, owner Height 600 and this Height 200: divisor 2 gives
            // 100 + 300 - 100 = 300, which centres the dialog; divisor 4 gives 350, lower.
            this.Top = Owner.Top + (Owner.Height / 2) - ((this.Height) / locationIndexer);
            this.Left = Owner.Left + (Owner.Width / 2) - ((this.Width) / locationIndexer);
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Onaylandi = true;
            this.Close();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Onaylandi = false;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Onaylandi = false;
            this.Close();
        }
    }
}
