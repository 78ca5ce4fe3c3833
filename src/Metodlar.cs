using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlsaFen
{
    /// <summary>
    /// Shared helpers of the windows: menu states, status bar, alerts and the port value
    /// conversions.
    /// </summary>
    public static class Metodlar
    {
        // Close Connection ve Open Connection, menüde ve sağ tık menüsünde
        public static void BaglantiGorunum(bool kapatAktif, bool acAktif, MainWindow mWin)
        {
            mWin.CloseConnection.IsEnabled = kapatAktif;
            mWin.cntCloseConnection.IsEnabled = kapatAktif;
            mWin.OpenConnection.IsEnabled = acAktif;
            mWin.cntOpenConnection.IsEnabled = acAktif;
        }

        // Stop Query ve Start Query, sağ tık menüsünde ve sorgu penceresinde
        public static void SorguGorunum(bool durdurAktif, bool baslatAktif, MainWindow mWin)
        {
            mWin.cntSorguStop.IsEnabled = durdurAktif;
            mWin.cntSorguStart.IsEnabled = baslatAktif;
            mWin.sorguWin.btnStop.IsEnabled = durdurAktif;
            mWin.sorguWin.btnStart.IsEnabled = baslatAktif;
        }

        /// <summary>
        /// Shows the text in the status bar and restarts TimerStatus, whose tick clears it after
        /// five seconds.
        /// </summary>
        public static void StatusBarAlert(string mesaj, Brush yaziRengi, Brush zeminRengi, MainWindow mWin)
        {
            mWin.lblStatus.Text = mesaj;
            mWin.lblStatus.Foreground = yaziRengi;
            mWin.statusMain.Background = zeminRengi;
            mWin.TimerStatus.Stop();
            mWin.TimerStatus.Start();
        }

        // Status bar'ı boşaltıp ilk renklerine döndürür
        public static void StatusBarReset(MainWindow mWin)
        {
            mWin.lblStatus.Text = string.Empty;
            mWin.lblStatus.ClearValue(TextBlock.ForegroundProperty);
            mWin.statusMain.ClearValue(Control.BackgroundProperty);
        }

        public static void AlertGoster(string mesaj, Brush cerceveRengi, Window sahip)
        {
            alertWindow a = new alertWindow();
            a.lblAlertMessage.Text = "\n" + mesaj;
            a.BorderBrush = cerceveRengi;
            a.Owner = sahip;
            a.ShowDialog();
        }

        public static void PortGorunum(Brush yaziRengi, Brush zeminRengi, MainWindow mWin)
        {
            mWin.lblPortStatus.Foreground = yaziRengi;
            mWin.statusPort.Background = zeminRengi;
        }

        // 0-6 indeksi Data.baudRateListe sırasındaki hıza çevirir: 0 -> 1200, 6 -> 57600
        public static int indeksToBaudRate(int indeks)
        {
            return (int)Enum.GetValues(typeof(Data.baudRateListe)).GetValue(indeks);
        }

        // Listede olmayan hız -1 verir
        public static int baudRateToIndeks(int baudRate)
        {
            return Array.IndexOf(Enum.GetValues(typeof(Data.baudRateListe)), (Data.baudRateListe)baudRate);
        }

        // 0:NONE - 1:ODD - 2:EVEN, Parity'nin kendi değerleriyle aynı
        public static Parity indeksToParite(int indeks)
        {
            return (Parity)indeks;
        }

        public static int pariteToIndeks(Parity parite)
        {
            return (int)parite;
        }
    }
}
