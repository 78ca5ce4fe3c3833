/*
 * Provides a dialog for picking a serial port, baud rate, parity and slave ID, and for searching
 * for them automatically. The list, sliders and numeric box hold the edited values, and
 * ChangeCheck compares them against Data.portSettings to decide whether Save and Cancel are
 * enabled. Save copies the controls into Data.portSettings, tells the owner window and persists
 * them through the application settings. The automatic search runs on a BackgroundWorker that
 * probes baud, parity and ID combinations through mWin.rwd, reports progress to a wait window, and
 * on completion puts any match back into the controls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlsaFen
{
    public partial class portWindow : Window
    {
        /// <summary>
        /// Taken from Owner when the window loads; FillData checks it for null, but the search code
        /// uses it directly.
        /// </summary>
        private MainWindow mWin;
        //dil paketleri-------------------
        private CultureInfo ci;
        private ResourceManager rm;
        /// <summary>
        /// The resource base name built in Window_Loaded is looked up inside this assembly.
        /// </summary>
        private Assembly asm = Assembly.Load("AlsaFen");
        //--------------------------------
        private waitWindow w;
        /// <summary>
        /// Kept as a field so the title-bar drag handler can refuse to move the window while a
        /// search is running.
        /// </summary>
        public BackgroundWorker workerWait;
        /// <summary>
        /// The search writes these three on the worker thread, and RunWorkerCompleted reads them
        /// back on the UI thread.
        /// </summary>
        private int tempBaudRate;
        private Parity tempParite;
        private int tempSlaveID;
        //---------------------------
        public portWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mWin = (MainWindow)Owner;
            //----------------------
            ci = Thread.CurrentThread.CurrentUICulture;
            // For a Turkish UI culture the base name becomes "AlsaFen.lang.tr"; every label below
            // is read from that set.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);
            lblPortSettings.Content = rm.GetString("lblPortSettings", ci); 
            btnRefresh.Content = rm.GetString("btnRefresh", ci); 
            btnSave.Content = rm.GetString("btnSave", ci); 
            btnCancel.Content = rm.GetString("btnCancel", ci); 
            btnExit.Content = rm.GetString("btnExit", ci);
            lblBaudRate.Content = rm.GetString("lblBaudRate", ci);
            lblParite.Content = rm.GetString("lblParite", ci);
            lblSlaveID.Content = rm.GetString("lblSlaveID", ci);
            btnOtomatik.Content = rm.GetString("btnOtomatik", ci);
            //-----------------------
            int fark = 0;
            // The full type name is split on dots, so "AlsaFen.MainWindow" gives "MainWindow" at
            // index 1.
            string[] Objeler = Owner.GetType().ToString().Split('.');
            if (Objeler[1] == "MainWindow")
                fark = 4;
            else
                fark = 2;
            // fark depends on whether the owner's type is MainWindow. With Height 360, fark 2
            // puts the dialog's centre on the owner's centre, while fark 4 places its top only 90
            // above it.
            Top = Owner.Top + Owner.Height / 2 - (Height / fark);
            Left = Owner.Left + Owner.Width / 2 - (Width / fark);

            // Stored settings are only pushed into the controls when at least one port exists.
            if (PortStatus()) ResetData();
            // Handlers are attached after the initial values are set, so loading the stored
            // settings does not enable Save and Cancel.
            lstPorts.SelectionChanged += Liste_Degisti;
            SlBaudRate.ValueChanged += Slider_Degisti;
            SlParite.ValueChanged += Slider_Degisti;
            numSlaveID.ValueChanged += numSlaveID_ValueChanged;

        }
        //------------------------------
        private void lblPortSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (workerWait != null)
            {
                if (workerWait.IsBusy) return;
            }
            // DragMove is only valid while the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled and the window only hidden, so the same instance can be shown
            // again; btnExit's Close also ends up here.
            e.Cancel = true;
            Hide();
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Hide();
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            PortStatus();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // FillData must run first, because DosyaYaz saves whatever is currently in
            // Data.portSettings.
            FillData();
            DosyaYaz();
            btnSave.IsEnabled = false;
            btnCancel.IsEnabled = false;

            
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ResetData();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnOtomatik_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so a second search cannot start while one is running; RunWorkerCompleted
            // turns it back on.
            btnOtomatik.IsEnabled = false;
            // A previous search's result must not be applied if this one finds nothing.
            tempBaudRate = 0;
            tempSlaveID = 0;
            w = new waitWindow();
            w.Owner = this;
            // 7 baud rates × 3 parities × 247 IDs = 5187, which is the count the worker reaches
            // after probing every combination.
            w.progWait.Maximum = 5187;
            w.progWait.Value = 0;
            w.progWait.Visibility = Visibility.Visible;
            w.lblESC.Visibility = Visibility.Visible;
            w.BorderBrush = Brushes.DarkRed;
            w.Show();

            // A fresh worker is built for each search and is disposed when it completes.
            workerWait = new BackgroundWorker();
            workerWait.WorkerSupportsCancellation = true;//İşlemininiptal edilebilmesini sağlar
            workerWait.WorkerReportsProgress = true;
            workerWait.DoWork += workerWait_DoWork;
            workerWait.ProgressChanged += workerWait_ProgressChanged;
            workerWait.RunWorkerCompleted += workerWait_RunWorkerCompleted;
            if (!workerWait.IsBusy) workerWait.RunWorkerAsync(); 
        }
        //---------------------------
        public void ResetData()
        {
            // Returns the controls to the stored settings, which is what Cancel means here.
            if (!string.IsNullOrEmpty(Data.portSettings.port))
            {
                lstPorts.SelectedItem = Data.portSettings.port;
                btnOtomatik.IsEnabled = true;
            }
            else
            {
                lstPorts.SelectedItem = null;
                btnOtomatik.IsEnabled = false;
            }
            // The slider works in positions, not baud values, so the stored rate is converted to
            // its index.
            SlBaudRate.Value = Metodlar.baudRateToIndeks(Data.portSettings.baudRate);
            SlParite.Value = Data.portSettings.parite;
            numSlaveID.Value = Data.portSettings.slaveID;

            // Runs last because the assignments above can fire the change handlers, which may
            // enable these buttons.
            btnSave.IsEnabled = false;
            btnCancel.IsEnabled = false;
        }
        private void FillData()
        {    
            Data.portSettings.port = lstPorts.SelectedItem.ToString();
            Data.portSettings.baudRate = Metodlar.indeksToBaudRate((int)SlBaudRate.Value);
            Data.portSettings.parite = (int)SlParite.Value;
            Data.portSettings.slaveID = (byte)numSlaveID.Value;
            if(mWin != null) mWin.PortDurumuGoster(Data.portSettings.slaveID, Data.portSettings.port, Data.portSettings.baudRate, Data.portSettings.parite);
        }

        /// <summary>
        /// Fills Data.portSettings from the persisted application settings; DosyaYaz is its reverse
        /// and calls Save.
        /// </summary>
        public static void DosyaOku()
        {
            Data.portSettings.port = AlsaFen.Properties.portSettings.Default.port;
            Data.portSettings.baudRate = AlsaFen.Properties.portSettings.Default.baudRate;
            Data.portSettings.parite = AlsaFen.Properties.portSettings.Default.parite;
            Data.portSettings.slaveID = AlsaFen.Properties.portSettings.Default.slaveID;
        }
        public static void DosyaYaz()
        {
            AlsaFen.Properties.portSettings.Default.port = Data.portSettings.port;
            AlsaFen.Properties.portSettings.Default.baudRate = Data.portSettings.baudRate;
            AlsaFen.Properties.portSettings.Default.parite = Data.portSettings.parite;
            AlsaFen.Properties.portSettings.Default.slaveID = Data.portSettings.slaveID;
            AlsaFen.Properties.portSettings.Default.Save();
        }
        /// <summary>
        /// Reloads the list from the ports present now and returns whether any exist; with none,
        /// the sliders are locked.
        /// </summary>
        private bool PortStatus()
        {
            lstPorts.ItemsSource = SerialPort.GetPortNames();
            if (lstPorts.Items.Count > 0)
            {
                // Selects the stored port again after the list is rebuilt.
                if (Data.portSettings.port != null) // Daha önce port ayarı yapılmış demektir.
                    lstPorts.SelectedItem = Data.portSettings.port;
                else
                    lstPorts.SelectedIndex = -1;
                //---------------------
                SlBaudRate.IsEnabled = true;
                SlParite.IsEnabled = true;
                //---------------------
                return true;
            }
            else
            {
                // The list is cleared explicitly when no ports are found.
                lstPorts.ItemsSource = null;
                //---------------------
                SlBaudRate.IsEnabled = false;
                SlParite.IsEnabled = false;
                //---------------------
                return false;
            }
        }
        /// <summary>
        /// Besides reporting whether any control differs from Data.portSettings, this enables the
        /// automatic search only while a port is selected. Values are compared as doubles because
        /// the sliders and numeric box hold doubles.
        /// </summary>
        private bool ChangeCheck()
        {
            if (lstPorts.SelectedItem != null)
            {
                //--------
                btnOtomatik.IsEnabled = true;
                //--------
                if (lstPorts.SelectedItem.ToString() != Data.portSettings.port) return true;
                else if (SlBaudRate.Value != System.Convert.ToDouble(Metodlar.baudRateToIndeks(Data.portSettings.baudRate))) return true;
                else if (SlParite.Value != System.Convert.ToDouble(Data.portSettings.parite)) return true;
                else if (numSlaveID.Value != System.Convert.ToDouble(Data.portSettings.slaveID)) return true;
                else return false;
            }
            else
            {
                btnOtomatik.IsEnabled = false;
                return false;
            }
        }
        /// <summary>
        /// Save and Cancel are enabled only while something differs from the stored settings.
        /// </summary>
        private void Slider_Degisti(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ChangeCheck())
            {
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
        }
        /// <summary>
        /// Same rule as the slider handler, for a change of the selected port.
        /// </summary>
        private void Liste_Degisti(object sender, SelectionChangedEventArgs e)
        {
            if (ChangeCheck())
            {
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
        }
        /// <summary>
        /// Same rule again; the value is then kept within the box's own limits.
        /// </summary>
        private void numSlaveID_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (ChangeCheck())
            {
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            if (numSlaveID.Value < numSlaveID.MinValue) numSlaveID.Value = numSlaveID.MinValue;
            if (numSlaveID.Value > numSlaveID.MaxValue) numSlaveID.Value = numSlaveID.MaxValue;

        }
        /// <summary>
        /// Runs on the worker thread, so the selected port is read through the UI dispatcher and
        /// the result is left in the fields.
        /// </summary>
        private void workerWait_DoWork(object sender, DoWorkEventArgs e)
        {
                int port_ind;
                int delay = 10;
                string port = null;
                ArrayList baudRates = new ArrayList(); //AraylistList baudrate oluşturma 
                baudRates.Add(57600); //en büyük olan !!!
                baudRates.Add(38400);
                baudRates.Add(19200);
                baudRates.Add(9600);
                baudRates.Add(4800);
                baudRates.Add(2400);
                baudRates.Add(1200); // !!!                
                int ind = 0;
                // Invoke blocks until the UI thread has read the selection, so port is set before
                // the check below.
                mWin.uiDispatcher.Invoke(() =>
                {
                    if (lstPorts.SelectedItems.Count > 0)
                        port = lstPorts.SelectedItem.ToString();
                    else
                        port = null;
                });
                // With no port selected, the search ends at once and finds nothing.
                if (port == null) return;
                // Baud rates are tried from fastest to slowest. Each rate gets its own delay,
                // longer for slower rates, from 30 at 57600 up to 1000 at 1200.
                for (int k = 0; k < baudRates.Count; k++)
                {
                    int baud = (int)baudRates[k];
                    switch (baud)
                    {
                        case 1200: delay = 1000; break;
                        case 2400: delay = 400; break;
                        case 4800: delay = 200; break;
                        case 9600: delay = 100; break;
                        case 19200: delay = 60; break;
                        case 38400: delay = 40; break;
                        case 57600: delay = 30; break;
                    }
                    // Indexes 0 to 2 are turned into the three parity settings by
                    // Metodlar.indeksToParite.
                    for (port_ind = 0; port_ind <= 2; port_ind++) //(port paritesi) 
                    {
                        // The port is reopened for every baud and parity pair and closed again
                        // after the ID loop.
                        mWin.rwd.Open(port, baud, Metodlar.indeksToParite(port_ind), delay); //Portu Aç
                        // Slave IDs 1 to 247 are probed. The loop stops at 247, so the byte
                        // counter never wraps.
                        for (byte id = 1; id <= 247; id++)
                        {
                            ind++;
                            // The first ID that answers ends the whole search; the port is closed
                            // before the result is recorded.
                            if (mWin.rwd.ReadDefaultSettings(id, 0, 2)) //Farklı ID'ler gezilir.
                            {
                                mWin.rwd.sp.Close();
                                tempBaudRate = baud;
                                tempParite = Metodlar.indeksToParite(port_ind);
                                tempSlaveID = id;
                                return;
                            }
                            // Cancellation is checked after every probe, so a cancel takes effect
                            // within one request.
                            if (workerWait.CancellationPending)// FORMU KAPATMAMIŞSA KULLANIYOR
                            {
                                mWin.rwd.sp.Close();
                                e.Cancel = true;
                                return;
                            }
                            // ind counts probes across all combinations and is reported as the
                            // progress value, not as a percentage.
                            this.workerWait.ReportProgress(ind);
                        }
                        mWin.rwd.sp.Close();
                    }
                }
                //-------------
        }
        private void workerWait_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress events arrive on the UI thread, so the wait window can be updated directly.
            w.progWait.Value = e.ProgressPercentage;
        }
        private void workerWait_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the worker finishes, whether it found a match, found
            // nothing or was cancelled.
            btnOtomatik.IsEnabled = true;
            if (!e.Cancelled)
            {
                w.Close();
                // Both values stay above zero only after a match, because they are reset before
                // each search and IDs start at 1.
                if (tempBaudRate > 0 && tempSlaveID > 0)
                {
                    // The match is only placed in the controls. The change handlers then enable
                    // Save, and the user must still save it.
                    SlBaudRate.Value = Metodlar.baudRateToIndeks(tempBaudRate);
                    SlParite.Value = Metodlar.pariteToIndeks(tempParite);
                    numSlaveID.Value = tempSlaveID;
                }
                else
                {
                    alertWindow a = new alertWindow();
                    a.lblAlertMessage.Text = "\n" + rm.GetString("msgOtomatikError", ci);
                    a.BorderBrush = Brushes.DarkRed;
                    a.Owner = this;
                    a.ShowDialog();
                }
            }
            // The worker is released and unhooked, and the next search creates a new one.
            workerWait.Dispose();
            workerWait.DoWork -= workerWait_DoWork;
        }
    }
}
