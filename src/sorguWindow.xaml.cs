using System.Windows;
using System.Windows.Input;

namespace AlsaFen
{
    /// <summary>
    /// Query window: scan rate, start and stop of polling. MainWindow keeps one instance and sets
    /// its texts, so closing only hides it.
    /// </summary>
    public partial class sorguWindow : Window
    {
        public sorguWindow()
        {
            InitializeComponent();
            // Sağ tık menüsünden başlatılan sorgu da gösterilen aralığı kullanır
            Data.sorguSettings.sorguStep = numScanRate.Value * 1000;
            numScanRate.ValueChanged += numScanRate_ValueChanged;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Top = Owner.Top + (Owner.Height / 2) - (Height / 4);
            Left = Owner.Left + (Owner.Width / 2) - (Width / 4);
        }

        private void lblSorgu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Hide();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).SorguBaslat();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).SorguDurdur();
        }

        private void btnExitSorgu_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        // Saniye cinsinden aralık, MinValue-MaxValue içinde tutulur
        private void numScanRate_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (numScanRate.Value < numScanRate.MinValue) numScanRate.Value = numScanRate.MinValue;
            if (numScanRate.Value > numScanRate.MaxValue) numScanRate.Value = numScanRate.MaxValue;
            Data.sorguSettings.sorguStep = numScanRate.Value * 1000;
        }
    }
}
