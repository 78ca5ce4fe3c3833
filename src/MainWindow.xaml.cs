/*
 * Drives a WPF window that lists device registers from embedded XML tables in two ListViews, polls
 * their values through rwd on a BackgroundWorker, and lets the user edit the values and write them
 * back. Window_Loaded loads the XML and calls EkranHazirla, where ListeHazirla builds the rows and
 * sets xnList, which DilDegistirHucre and FillDynamicData later reuse. SorguBaslat starts
 * worker_DoWork, whose Sorgula reads the registers and copies them into the rows on the worker
 * thread. Edit mode pauses that loop through _pauseEvent, unlocks the RW rows and routes keys
 * through InputCharCheck and ComboCheck. SaveChanges_Click writes the changed rows, can save and
 * reset the device, and applies new port settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.IO.Ports;
using System.Windows.Threading;
using System.Xml;

namespace AlsaFen
{
    /// <summary>
    /// MainWindow.xaml etkileşim mantığı
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Global

        /// <summary>
        /// Single connection object shared by every read, write, open and close in this window.
        /// After each call its modbusStatus text and statusColor brush are shown in the status bar.
        /// FillDynamicData reads the floatRegisters and intRegisters arrays that its reads fill.
        /// </summary>
        public WelletecRWD rwd = new WelletecRWD();
        //xaml.cs iç bağımlılık olmaması için method execute edilmeden önce yüklenmeli
        Assembly asm = Assembly.Load("AlsaFen");
        /// <summary>
        /// UI culture that picks the resource language and formats every displayed number: 1234.5
        /// becomes "1.234,5" under tr-TR and "1,234.5" under en-US. It is replaced on each language
        /// switch.
        /// </summary>
        CultureInfo ci;
        /// <summary>
        /// Thread CurrentCulture, captured once in Window_Loaded. DilDegistir changes only
        /// CurrentUICulture, so this stays the format that Convert and TryParse use. Typed text is
        /// therefore rewritten from ci separators to sysci separators before it is parsed.
        /// </summary>
        CultureInfo sysci;
        ResourceManager rm;
        /// <summary>
        /// Register table. Each /monalyzer/record carries Bolum, Adres, Sira, Tip, ReadWrite and
        /// the limit fields, plus per-language Register_, Grup_, Birim_ and ComboN_ elements.
        /// </summary>
        XmlDocument xml = new XmlDocument();
        /// <summary>
        /// Option tables for the rows at positions 3, 4 and 5. optDoldur filters xmlPotA by
        /// GirisTipi, and filters xmlPotB and xmlPotC by both GirisTipi and PotA.
        /// </summary>
        XmlDocument xmlPotA = new XmlDocument();
        XmlDocument xmlPotB = new XmlDocument();
        XmlDocument xmlPotC = new XmlDocument();
        /// <summary>
        /// Record list set by ListeHazirla and reused by DilDegistirHucre and FillDynamicData. It
        /// stays null until the first ListeHazirla call.
        /// </summary>
        XmlNodeList xnList;
        /// <summary>
        /// These three lists are refilled by optDoldur each time it rebuilds the option lists.
        /// </summary>
        XmlNodeList xnListPotA;
        XmlNodeList xnListPotB;
        XmlNodeList xnListPotC;
        /// <summary>
        /// Confirmation dialog, created anew for each question. Its Onaylandi flag is read after
        /// ShowDialog returns.
        /// </summary>
        onayWindow onayWin;
        
        /// <summary>
        /// Created with the window and then reused. DilDegistir writes its labels, so it must exist
        /// before the constructor's first DilDegistir call, and field initialization guarantees
        /// that.
        /// </summary>
        public sorguWindow sorguWin = new sorguWindow();                                    // Modal olmayan penceremiz
        /// <summary>
        /// Each of the three timers stops itself in its Tick handler, so each Start gives exactly
        /// one delayed action. TimerSorgu starts polling, TimerStatus resets the status bar after 5
        /// s, and TimerHata resets it after 1 s.
        /// </summary>
        public DispatcherTimer TimerStatus = new DispatcherTimer();                         // temizleme zamanlayıcısı
        DispatcherTimer TimerSorgu = new DispatcherTimer();                                 // temizleme zamanlayıcısı
        DispatcherTimer TimerHata = new DispatcherTimer();                                  // temizleme zamanlayıcısı

        /// <summary>
        /// Runs the polling loop in worker_DoWork. IsBusy is the test used throughout this class
        /// for whether polling is active, and SorguDurdur asks the worker to stop through
        /// CancelAsync.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();                           // System.ComponentModel.BackgroundWorker;
        /// <summary>
        /// Checked without waiting on each pass of the loop, after the pause gate. When it is
        /// signalled, the loop ends with a cancelled result.
        /// </summary>
        private ManualResetEvent _shutdownEvent = new ManualResetEvent(false);              // System.Threading.ManualResetEvent;
        /// <summary>
        /// Pause gate for the polling loop, created signalled so polling runs at once. Edit mode
        /// calls Reset so the loop blocks at the top of its next pass, and Set lets it continue.
        /// </summary>
        private ManualResetEvent _pauseEvent = new ManualResetEvent(true);                  // System.Threading.ManualResetEvent;

        // Edit Modda kapanabilmek için yedek
        public Dispatcher uiDispatcher;
        /// <summary>
        /// Last ListView passed to ChangeModeAll or selected in edit mode. LastLWKapat uses it to
        /// clear that list's selection and row edit flag. It is null until the first such call,
        /// which LastLWKapat tolerates.
        /// </summary>
        ListView lastLW;
        /// <summary>
        /// Pending port changes found by PortAyarlariDegistiMi. degisenBaudRate and degisenParite
        /// hold combo indexes, or -1 when unchanged. degisenSlaveID holds the new ID, or 0 when
        /// unchanged.
        /// </summary>
        int degisenBaudRate;
        int degisenParite;
        byte degisenSlaveID;
        /// <summary>
        /// Set after any successful register write and cleared after a save. While it is true,
        /// WriteRegistersBaslik follows the writes with SaveAndReset.
        /// </summary>
        bool ayarlarDegisti = false;

        #endregion

        #region Program Setup

        /// <summary>
        /// Wires the worker and timer handlers, then applies the starting language. DilDegistir
        /// runs here before any rows exist, so its per-row loops do nothing and only headers and
        /// labels are translated.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            uiDispatcher = Dispatcher.CurrentDispatcher;

            // Cancellation support is required because SorguDurdur calls CancelAsync, which throws
            // InvalidOperationException on a worker that does not support it.
            worker.WorkerSupportsCancellation = true;               // System.ComponentModel.BackgroundWorker
            worker.WorkerReportsProgress = true;                    // System.ComponentModel.BackgroundWorker
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            TimerSorgu.Tick += TimerSorgu_Tick;
            // Ten ticks is one microsecond, so a started TimerSorgu fires on the dispatcher's next
            // timer pass.
            TimerSorgu.Interval = TimeSpan.FromTicks(10);

            TimerStatus.Tick += TimerStatus_Tick;
            TimerStatus.Interval = TimeSpan.FromMilliseconds(5000);

            TimerHata.Tick += TimerHata_Tick;
            TimerHata.Interval = TimeSpan.FromMilliseconds(1000);

            #region Dil Ayarları

            // Only a tr-TR CurrentCulture starts in Turkish; every other culture starts in
            // English. The button for the active language is disabled so the same language cannot
            // be chosen twice.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "tr-TR")
            {
                DilDegistir("tr-TR");
                btnTurkish.IsEnabled = false;
            }
            else
            {
                DilDegistir("en-US");
                btnEnglish.IsEnabled = false;
            }
            #endregion
        }

        //Pencere yüklendiğinde ekranı hazırla
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region Dil Ayarları

            // DilDegistir has already set CurrentUICulture, so ci keeps the chosen language here.
            // sysci comes from CurrentCulture, which DilDegistir leaves untouched.
            ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            sysci = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Rebuilt with the same base name that DilDegistir uses, so rm points at the same
            // language table.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);
            #endregion

            uiDispatcher = Dispatcher.CurrentDispatcher;

            // Places the window one caption height below the top of the work area and caps
            // MaxHeight at the work area height, so the window cannot grow past a small screen. A
            // larger MaxHeight from XAML is lowered; a smaller one is kept.
            System.Windows.Rect screenWorkingArea = System.Windows.SystemParameters.WorkArea;
            double screenHeight = screenWorkingArea.Height;
            double screenWidth = screenWorkingArea.Width;
            double titleBarHeight = System.Windows.SystemParameters.WindowCaptionHeight;

            this.Top = screenWorkingArea.Top + titleBarHeight;
            if (screenHeight < this.MaxHeight)
            {
                this.MaxHeight = screenHeight;
            }

            // The four tables are parsed from embedded resource strings before EkranHazirla runs,
            // because ListeHazirla selects from xml and optDoldur selects from the Pot tables.
            // Malformed XML throws XmlException here.
            xml.LoadXml(Properties.Resources.kaynak_Welletec);
            xmlPotA.LoadXml(Properties.Resources.kaynak_PotA);
            xmlPotB.LoadXml(Properties.Resources.kaynak_PotB);
            xmlPotC.LoadXml(Properties.Resources.kaynak_PotC);
            // EkranHazirla's language pass already shows the port status from whatever
            // Data.portSettings holds at this point. The PortDurumuGoster call below redraws it
            // after portWindow.DosyaOku has run.
            EkranHazirla();

            // Dosyay okuyoruz
            portWindow.DosyaOku();

            // Port durumunu gösteriyor
            PortDurumuGoster(Data.portSettings.slaveID, Data.portSettings.port, Data.portSettings.baudRate, Data.portSettings.parite);
        }
        
        /// <summary>
        /// Builds the port status text and colour. Parity 0, 1 and 2 map to the resource keys
        /// slParite0 to slParite2; any other value gives an empty name. For slave ID 1, port COM3,
        /// 9600 baud and parity 0, the text reads [ID label:1] [Port:COM3] [baud label:9600]
        /// [parity label:slParite0 text]. The colour follows rwd.sp.IsOpen, not the arguments. rm
        /// must already exist, which the constructor's DilDegistir call ensures.
        /// </summary>
        public void PortDurumuGoster(byte gelenSlaveID, string gelenPort, int gelenBaudRate, int gelenParite)
        {
            string paraName;
            #region Parite Ayarı

            switch (gelenParite)
            {
                case 0:
                    paraName = rm.GetString("slParite0", ci);
                    break;
                case 1:
                    paraName = rm.GetString("slParite1", ci);
                    break;
                case 2:
                    paraName = rm.GetString("slParite2", ci);
                    break;
                default:
                    paraName = string.Empty;
                    break;
            }
            #endregion
            lblPortStatus.Text = "[" + rm.GetString("lblSlaveID", ci) + ":" + gelenSlaveID + "] " +
                            "[Port:" + gelenPort + "] " +
                            "[" + rm.GetString("lblBaudRate", ci) + ":" + gelenBaudRate + "] " +
                            "[" + rm.GetString("lblParite", ci) + ":" + paraName + "]";
            if (rwd.sp.IsOpen)
            {
                lblPortStatus.Foreground = Brushes.DarkGreen;
                statusPort.Background = Brushes.LightGreen;
            }
            else
            {
                lblPortStatus.Foreground = Brushes.DarkRed;
                statusPort.Background = Brushes.LightCoral;
            }
        }

        //ESC Tuşuyla mainwindow'u gizleme
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape hides the window only outside edit mode, that is while EditSettings is
            // enabled. In edit mode Escape is left to the cell editors, which restore the last
            // read value. Hide keeps the window and its polling alive.
            if (e.Key == Key.Escape && EditSettings.IsEnabled == true)
            {
                this.Hide();
            }
        }

        //Çarpı İle Kapattılığında programı sonlandır
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Shutdown ends the whole application, so sorguWin and any other open window do not
            // keep the process running after this one closes.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Fills one ListView with the records whose Bolum equals the ListView's Name. It then
        /// copies each record's fields into its row and applies sorting by Sira and grouping by
        /// Grup.
        /// </summary>
        private void ListeHazirla(ListView lv)
        {
            string strAdres = string.Empty;
            string bolum = string.Empty;

            // Both lists run the same query, so xnList ends up holding every record whichever list
            // is built last.
            xnList = xml.SelectNodes("/monalyzer/record");
            List<Hucre> datas = new List<Hucre> { };

            foreach (XmlNode xn in xnList)
            {
                // A record with Bolum lvTemelAyarlar2 lands only in lvTemelAyarlar2. A record
                // without a Bolum or Adres element throws here, outside any catch.
                bolum = xn["Bolum"].InnerText;
                if (lv.Name == bolum)
                {
                    strAdres = xn["Adres"].InnerText;
                    datas.Add(new Hucre { Adres = strAdres });
                }
            }
            // ItemsSource is cleared first because Items.Clear throws InvalidOperationException
            // while an ItemsSource is bound. GroupDescriptions is cleared so a rebuild does not
            // stack a second grouping.
            lv.ItemsSource = null;
            lv.Items.Clear();
            lv.Items.GroupDescriptions.Clear();
            lv.ItemsSource = datas;

            // Each row is matched to the records by Adres; if two records share an Adres, the
            // later one's fields win. A missing element raises NullReferenceException, which is
            // shown in a message box and leaves that row's later fields unset. Grup starts from
            // Grup_TR until DilDegistirHucre sets the active language.
            foreach (Hucre h in lv.Items)
            {
                foreach (XmlNode xn in xnList)
                {
                    if (h.Adres == xn["Adres"].InnerText)
                    {
                        try
                        {
                            h.Sira = xn["Sira"].InnerText;
                            h.Grup = xn["Grup_TR"].InnerText;
                            h.Tip = xn["Tip"].InnerText;
                            h.ReadWriteDurum = xn["ReadWrite"].InnerText;
                            h.BirimOzel = xn["BirimOzel"].InnerText;
                            h.AltLimit = xn["AltLimit"].InnerText;
                            h.UstLimit = xn["UstLimit"].InnerText;
                            h.UstLimitOzel = xn["UstLimitOzel"].InnerText;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            // Sorting applies to lv.Items, which is the collection view. Positions later read
            // through GetItemAt therefore follow the view's sort, not the XML order.
            lv.Items.SortDescriptions.Add(new SortDescription("Sira", ListSortDirection.Ascending));
            lv.Items.GroupDescriptions.Add(new PropertyGroupDescription("Grup"));
        }
        #endregion

        #region Language

        // LostFocus ve keyDown olaylarında son dil desteğinde yapılan çeviriyi elde etmek için
        private void DilDegistir(string dil)
        {
            // Switches ci and CurrentUICulture to the given culture and rebuilds rm. It then
            // retranslates the menus, context menu, sorguWin labels, title and tab header,
            // refreshes the port status and reformats both lists in the new culture.
            // CurrentCulture is left alone, which keeps parsing on sysci.
            ci = new CultureInfo(dil);
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            // The resource base name is built from the two-letter code, for example
            // "AlsaFen.lang.tr" for tr-TR.
            rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);

            // Each key is looked up in ci's table. A key missing from a found table gives null,
            // which leaves that header empty.
            ProgramSettings.Header = rm.GetString("ProgramSettings", ci);
            PortSettings.Header = rm.GetString("PortSettings", ci);
            ConnectionSettings.Header = rm.GetString("ConnectionSettings", ci);
            OpenConnection.Header = rm.GetString("OpenConnection", ci);
            CloseConnection.Header = rm.GetString("CloseConnection", ci);
            Sorgu.Header = rm.GetString("Sorgu", ci);
            Help.Header = rm.GetString("Help", ci);
            Support.Header = rm.GetString("Support", ci);
            About.Header = rm.GetString("About", ci);
            
            cntOpenConnection.Header = rm.GetString("OpenConnection", ci);
            cntCloseConnection.Header = rm.GetString("CloseConnection", ci);
            cntSorguStart.Header = rm.GetString("cntSorguStart", ci);
            cntSorguStop.Header = rm.GetString("cntSorguStop", ci);

            // sorguWin is translated here as well, so its labels follow a language switch made
            // while it is hidden.
            sorguWin.lblSorgu.Content = rm.GetString("lblSorgu", ci);
            sorguWin.btnStart.Content = rm.GetString("btnStart", ci);
            sorguWin.btnStop.Content = rm.GetString("btnStop", ci);
            sorguWin.btnExitSorgu.Content = rm.GetString("btnExitSorgu", ci);
            sorguWin.lblScanRate.Content= rm.GetString("lblScanRate", ci);

            Title = rm.GetString("Title", ci);
            EditSettings.Header = rm.GetString("EditSettings", ci);
            CancelChanges.Header = rm.GetString("CancelChanges", ci);
            SaveChanges.Header = rm.GetString("SaveChanges", ci);
            tabTemelAyarlar.Header = rm.GetString("tabTemelAyarlar", ci);
            // The port status text is rebuilt because it embeds translated labels.
            PortDurumuGoster(Data.portSettings.slaveID, Data.portSettings.port, Data.portSettings.baudRate, Data.portSettings.parite);

            // Only these two lists are translated. When this runs from the constructor they have
            // no rows yet.
            DilDegistirHucre(lvTemelAyarlar1, ci);
            DilDegistirHucre(lvTemelAyarlar2, ci);
        }
        
        /// <summary>
        /// Reloads the language-dependent parts of each row from its records and reformats its
        /// value. Element names take the two-letter code in capitals: Birim_EN and Register_EN
        /// under en-US, Combo3_TR under tr-TR.
        /// </summary>
        private void DilDegistirHucre(ListView lv,  CultureInfo ci)
        {
            string Register = "Register_" + ci.TwoLetterISOLanguageName.ToUpper();
            string Grup = "Grup_" + ci.TwoLetterISOLanguageName.ToUpper();
            string Birim = "Birim_" + ci.TwoLetterISOLanguageName.ToUpper();
            string bolum = string.Empty;
            string comboGiris = string.Empty;
            foreach (Hucre h in lv.Items)
            {
                foreach (XmlNode xn in xnList)
                {
                    if (h.Adres == xn["Adres"].InnerText)
                    {
                        try
                        {
                            // Combo rows rebuild ComboListe from Combo0 to Combo13 of the active
                            // language, 14 slots, skipping empty ones, so list indexes count only
                            // the filled slots. Items.Refresh runs after Clear so the view
                            // re-reads the rows.
                            if (h.Tip == "combo")
                            {
                                h.ComboListe.Clear();
                                lv.Items.Refresh();
                                for (int i = 0; i <= 13; i++)
                                {
                                    comboGiris = "Combo" + i.ToString() + "_" + ci.TwoLetterISOLanguageName.ToUpper();
                                    if (xn[comboGiris].InnerText != "")
                                    {
                                        h.ComboListe.Add(xn[comboGiris].InnerText);
                                    }
                                }
                            }
                            else if (h.Tip == "option")
                            {
                                // Option rows rebuild all three option lists through optDoldur,
                                // once for each matching record.
                                optDoldur(lv);
                            }
                            // A missing language element throws here and is reported in a message
                            // box. Fields not yet assigned keep their earlier values.
                            h.Birim = xn[Birim].InnerText;
                            bolum = xn[Birim].InnerText;
                            h.Register = xn[Register].InnerText;
                            h.Grup = xn[Grup].InnerText;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }

                // Values are re-rendered from doubleDeger, the last value read, so a language
                // switch also replaces any typed but unsaved text in numeric rows. A float2 row
                // holding 1234.5 shows "1.234,50" in tr-TR and "1,234.50" in en-US.
                if (h.Tip == "float")
                {
                    h.Deger = String.Format(ci, "{0:#,0.0}", h.doubleDeger);
                }
                else if (h.Tip == "float2")
                {
                    h.Deger = String.Format(ci, "{0:#,0.00}", h.doubleDeger);
                }
                else if (h.Tip == "float3")
                {
                    h.Deger = String.Format(ci, "{0:#,0.000}", h.doubleDeger);
                }
                else if (h.Tip == "float4")
                {
                    h.Deger = String.Format(ci, "{0:#,0.0000}", h.doubleDeger);
                }
                else if (h.Tip == "integer")
                {
                    h.Deger = String.Format(ci, "{0:#,0}", h.doubleDeger);
                }
                else if (h.Tip == "combo")
                {
                    h.optDeger = h.doubleDeger;
                    h.ComboDeger = h.doubleDeger;
                    ComboDegerGetir(h, lv);
                }
                else if (h.Tip == "option")
                {
                    h.optDeger = h.doubleDeger;
                    h.ComboDeger = h.doubleDeger;
                    optDegerGetir(lv);
                }
            }
            // A local ResourceManager for the same culture sets the three column headers. The
            // ListView's View must be a GridView with at least three columns, or the cast or the
            // index throws.
            ResourceManager rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, asm);
            GridView gv = (GridView)lv.View;
            gv.Columns[0].Header = rm.GetString("colDegisken", ci);
            gv.Columns[1].Header = rm.GetString("colDeger", ci);
            gv.Columns[2].Header = rm.GetString("colBirim", ci);
        }
        #endregion

        #region FillDynamicData
        /// <summary>
        /// Copies the register arrays filled by rwd into the rows of lv. Rows are counted from 1 in
        /// view order. basla 0 or below updates every row; otherwise only rows basla to bitir are
        /// updated, returning at the first row past bitir, so basla 2 and bitir 4 update rows 2, 3
        /// and 4. Rows with ReadWrite true, the ones open for editing, are skipped so polling does
        /// not overwrite values being edited.
        /// </summary>
        public void FillDynamicData(ListView lv, ushort startAdres, int basla = 0, int bitir = 0)
        {
            Int32 adres = 0;
            Int32 sira = 0;
            double doubleDeger;
            string birim = String.Empty;

            foreach (Hucre h in lv.Items)
            {
                // sira counts every row, editable or not, so the range refers to row positions.
                sira++;
                foreach (XmlNode xn in xnList)
                {
                    // birim takes Birim_TR from this row's record unless BirimOzel is X, in which
                    // case it keeps its previous value. It is used only as the unit shown beside
                    // the float4 error text.
                    if (h.Adres == xn["Adres"].InnerText && h.BirimOzel != "X")
                    {
                        try
                        {
                            birim = xn["Birim_TR"].InnerText;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }

                if (h.ReadWrite == false)
                {
                    #region Read - Bagla, Bitir parametreleri ile sadece girilen aralıktaki bilgiler okunur ve 0,0 kullanılarak tüm listelerin bilgileri okunur

                    // The array index is the address minus 40000 minus startAdres, so Adres
                    // "40005" with startAdres 0 reads element 5. An index outside the arrays
                    // throws, and Sorgula catches that and treats it as a failed poll.
                    adres = Convert.ToInt32(h.Adres) - 40000 - startAdres;
                    if (basla <= 0 || sira >= basla)
                    {
                        if (basla > 0 && sira > bitir)
                            return;
                        
                        // float to float4 rows read floatRegisters and show 1 to 4 decimals with
                        // group separators. integer, combo and option rows read intRegisters.
                        if (h.Tip == "float")
                        {
                            h.doubleDeger = Convert.ToDouble(rwd.floatRegisters[adres]);
                            h.Deger = String.Format(ci, "{0:#,0.0}", h.doubleDeger);
                        }
                        else if (h.Tip == "float2")
                        {
                            h.doubleDeger = Convert.ToDouble(rwd.floatRegisters[adres]);
                            h.Deger = String.Format(ci, "{0:#,0.00}", h.doubleDeger);
                        }
                        else if (h.Tip == "float3")
                        {
                            h.doubleDeger = Convert.ToDouble(rwd.floatRegisters[adres]);
                            h.Deger = String.Format(ci, "{0:#,0.000}", h.doubleDeger);
                        }
                        else if (h.Tip == "float4")
                        {
                            h.doubleDeger = Convert.ToDouble(rwd.floatRegisters[adres]);
                            // float4 keeps the raw reading in doubleDeger but shows magnitudes
                            // below 1 scaled by 1000 in mV. Under en-US, 0.0123 shows as 12.3000
                            // mV while 1.5 shows as 1.5000 V.
                            if (Math.Abs(h.doubleDeger) < 1)
                            {
                                doubleDeger = h.doubleDeger * 1000;
                                h.Birim = "mV";
                            }
                            else
                            {
                                doubleDeger = h.doubleDeger;
                                h.Birim = "V";
                            }

                            // A reading above 9000 replaces the number with Hata! or Error!,
                            // chosen by ci, and takes its unit from birim.
                            if (h.doubleDeger > 9000)
                            {
                                if (ci.Name == "tr-TR")
                                {
                                    h.Deger = "Hata!";
                                    h.Birim = birim;
                                }
                                else
                                {
                                    h.Deger = "Error!";
                                    h.Birim = birim;
                                }
                            }
                            else
                            {
                                h.Deger = String.Format(ci, "{0:#,0.0000}", doubleDeger);
                            }
                        }
                        else if (h.Tip == "integer")
                        {
                            h.doubleDeger = Convert.ToDouble(rwd.intRegisters[adres]);
                            h.Deger = String.Format(ci, "{0:#,0}", h.doubleDeger);
                        }
                        else if (h.Tip == "combo")
                        {
                            // Both selection fields take the read value before the row's text is
                            // resolved.
                            h.doubleDeger = Convert.ToSingle(rwd.intRegisters[adres]);
                            h.optDeger = h.doubleDeger;
                            h.ComboDeger = h.doubleDeger;
                            ComboDegerGetir(h, lv);
                        }
                        else if (h.Tip == "option")
                        {
                            h.doubleDeger = Convert.ToSingle(rwd.intRegisters[adres]);
                            h.optDeger = h.doubleDeger;
                            h.ComboDeger = h.doubleDeger;
                            optDegerGetir(lv);
                            // optDegerGetir has just run against the current lists. Because
                            // FillDynamicData runs on the worker thread from Sorgula, the option
                            // list rebuild is then sent to the UI thread and waited for. It always
                            // targets lvTemelAyarlar1, whichever list is being filled.
                            uiDispatcher.Invoke(new Action(() => optDoldur(lvTemelAyarlar1)));
                        }
                    }
                    #endregion
                }
            }
        }

        #endregion

        #region Worker

        // SAYAÇ
        // Uzun işlerin BackgroundWorker içinde yapılıyor, ör. sorguluyor vb.
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each pass blocks while _pauseEvent is reset, stops if _shutdownEvent is set, and
            // polls once. It then waits sorguStep milliseconds in whole seconds, checking for
            // cancellation before each second. sorguStep 2500 gives i = 1 and 2, a 2 s wait;
            // anything below 1000 gives no wait. A cancel requested while the loop is paused is
            // seen only after the gate opens.
            while (!worker.CancellationPending)
            {
                // Blocks without a timeout for as long as edit mode keeps the gate reset.
                _pauseEvent.WaitOne(Timeout.Infinite);
                if (_shutdownEvent.WaitOne(0))
                {
                    break;
                }

                // Sorgulama metodu işlemleri
                Sorgula();

                // Gecikme - Buradan çıkıldıktan sonra bu blok içinde işlem yapmak yasak!
                for (int i = 1; i <= Data.sorguSettings.sorguStep / 1000d; i++)
                {
                    // Checked before each one-second sleep, so a stop request takes effect at the
                    // next check. e.Cancel marks the run as cancelled.
                    if ((worker.CancellationPending == true))
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                }
            }
            // Every exit path sets Cancel, so a stop without an exception always reaches the
            // Cancelled branch of worker_RunWorkerCompleted.
            e.Cancel = true;
        }

        /// <summary>
        /// Reads 22 registers from start 0 at the configured slave ID, then fills both lists. A
        /// false read, or any exception from the read or from filling the rows, counts as failure
        /// and returns false. When mesajGoster is true, the failure is shown on the UI thread: the
        /// port is reopened without an alert if it has closed, rwd's status text and colour are
        /// shown, and TimerHata clears them after 1 s.
        /// </summary>
        public bool Sorgula(bool mesajGoster = true)
        {
            try
            {
                if (rwd.ReadDefaultSettings(Data.portSettings.slaveID, 0, 22))
                {
                    FillDynamicData(lvTemelAyarlar1,0,0,0);
                    FillDynamicData(lvTemelAyarlar2,0,0,0);
                }
                else
                {
                    // Throwing routes a false read into the same catch as real exceptions.
                    throw new Exception();
                }
                return true;
            }
            catch (Exception)
            {
                if (mesajGoster)
                {
                    // Invoke blocks the worker until the UI update finishes, so the next wait
                    // starts only after it.
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        if (rwd.sp.IsOpen == false)
                        {
                            OpenCnn(true);
                        }
                        lblStatus.Text = rwd.modbusStatus;
                        lblStatus.Foreground = rwd.statusColor;

                        // Compares brush references, so only the Brushes.DarkRed instance itself
                        // counts as an error colour.
                        if (rwd.statusColor == Brushes.DarkRed)
                        {
                            statusMain.Background = Brushes.LightCoral;
                        }
                        else
                        {
                            statusMain.Background = Brushes.LightGreen;
                        }
                        TimerHata.Start();
                    }));
                }
                return false;
            }
        }

        // progress bar çalışınca burası çalışıyor :
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        // Progress Bar Değeri
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // eğer hata olursa :
            if (e.Error != null)
            {
                // Runs on the UI thread after DoWork exits. An exception that escapes DoWork
                // arrives here as e.Error.
                MessageBox.Show(e.Error.Message);
            }
            // eğer cancel edilmişse :  
            else if (e.Cancelled)
            {
                // The query menu state follows whether the port is still open; then the stopped
                // message is shown.
                if (rwd.sp.IsOpen)
                {
                    Metodlar.SorguGorunum(false, true , this);
                }
                else
                {
                    Metodlar.SorguGorunum(false, false, this);
                }
                Metodlar.StatusBarAlert(rm.GetString("msgSorguDurduruldu", ci), Brushes.DarkRed, Brushes.LightCoral, this);
            }
            else
            {
                // bittiyse sonuçlarımızı gösterebiliyoruz
                lblStatus.Text = e.Result.ToString();
            }
        }
        #endregion

        #region NotEditMode Metodları

        // Menu - Port Settings
        private void PortSettings_Click(object sender, RoutedEventArgs e)
        {
            // Modal, so the main window waits until the port settings dialog is closed.
            portWindow portW = new portWindow();
            portW.Owner = this;
            portW.ShowDialog();
        }

        //Menu - OpenConnection
        private void OpenConnection_Click(object sender, RoutedEventArgs e)
        {
            OpenCnn();
        }

        //Menu - CloseConnection
        private void CloseConnection_Click(object sender, RoutedEventArgs e)
        {
            SorguDurdur();
            CloseCnn();
        }

        //Menu - Sorgu
        private void Sorgu_Click(object sender, RoutedEventArgs e)
        {
            // The same sorguWin instance is shown each time, as a modal dialog owned by this
            // window.
            sorguWin.Owner = this;
            sorguWin.ShowDialog();
        }

        //Controller - Sorgu Start
        private void cntSorguStart_Click(object sender, RoutedEventArgs e)
        {
            SorguBaslat();
        }
        
        //Controller - Sorgu Stop
        private void cntSorguStop_Click(object sender, RoutedEventArgs e)
        {
            SorguDurdur();
        }
        
        //Button - Türkçe
        private void btnTurkish_Click(object sender, RoutedEventArgs e)
        {
            // DilDegistir reformats every value and label. The status bar is then reset so no
            // message stays in the old language.
            DilDegistir("tr-TR");
            Metodlar.StatusBarReset(this);
            btnTurkish.IsEnabled = false;
            btnEnglish.IsEnabled = true;
        }

        //Button - Ingilizce
        private void btnEnglish_Click(object sender, RoutedEventArgs e)
        {
            DilDegistir("en-US");
            Metodlar.StatusBarReset(this);
            btnTurkish.IsEnabled = true;
            btnEnglish.IsEnabled = false;
        }

        //Menu - Help-Support
        private void Support_Click(object sender, RoutedEventArgs e)
        {
            // Support and About open as modal dialogs owned by this window.
            supportWindow supW = new supportWindow();
            supW.Owner = this;
            supW.ShowDialog();
        }

        //Menu - Help-About
        private void About_Click(object sender, RoutedEventArgs e)
        {
            aboutWindow aboutW = new aboutWindow();
            aboutW.Owner = this;
            aboutW.ShowDialog();
        }
        #endregion

        #region EditMode

        // Menu - Edit Settings
        private void EditSettings_Click(object sender, RoutedEventArgs e)
        {
            // Entering edit mode pauses polling first, so the loop blocks at its next pass, though
            // a poll already under way still finishes. The connection and query menus are disabled
            // only while polling is active. RW rows then get ReadWrite true, which also removes
            // them from FillDynamicData's updates.
            if (worker.IsBusy)
            {
                _pauseEvent.Reset();
            }

            if (worker.IsBusy)
            {
                Metodlar.BaglantiGorunum(false, false, this);
            }
            if (worker.IsBusy)
            {
                Metodlar.SorguGorunum(false, false, this);
            }
            EditSettings.IsEnabled = false;
            CancelChanges.IsEnabled = true;
            SaveChanges.IsEnabled = true;

            ChangeModeAll(true, lvTemelAyarlar1, "RW");
            ChangeModeAll(true, lvTemelAyarlar2, "RW");

            // Subscribed only while editing; CancelSettings and WriteRegistersBaslik remove it.
            // The EditSettings item is disabled meanwhile, so one subscription is added per edit
            // session.
            lvTemelAyarlar1.SelectionChanged += lv_SelectionChanged;
            lvTemelAyarlar2.SelectionChanged += lv_SelectionChanged;
        }

        // Menu - Cancel ChangesEkran
        private void CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            CancelSettings();
        }

        // Içerisi cancel butonundan koptu Cancel Settings metoduna
        private void CancelSettings()
        {
            // Undoes EditSettings_Click: resumes polling, restores the menus and leaves edit mode.
            // FillCancelChanges then puts the last read values back in place of any typed ones.
            if (worker.IsBusy)
            {
                _pauseEvent.Set();
            }

            if (worker.IsBusy)
            {
                Metodlar.BaglantiGorunum(true, false, this);
            }
            if (worker.IsBusy)
            {
                Metodlar.SorguGorunum(true, false, this);
            }
            EditSettings.IsEnabled = true;
            CancelChanges.IsEnabled = false;
            SaveChanges.IsEnabled = false;

            //Editmode ile yapılan seçim işaretlerini temizle
            LastLWKapat(lastLW);                                            
            // ReadWrite is cleared on each list before its values are restored, so the rows follow
            // polling again.
            ChangeModeAll(false, lvTemelAyarlar1, "RW");
            FillCancelChanges(lvTemelAyarlar1);
            ChangeModeAll(false, lvTemelAyarlar2, "RW");
            FillCancelChanges(lvTemelAyarlar2);

            lvTemelAyarlar1.SelectionChanged -= lv_SelectionChanged;
            lvTemelAyarlar2.SelectionChanged -= lv_SelectionChanged;
        }

        // Menu - Save ChangesEkran
        private void SaveChanges_Click(object sender, RoutedEventArgs e)
        {
            // Save flow: confirm, show the wait window, then write the changed rows. On success it
            // checks the port rows and, if the user agrees, stores the new port values, saves them
            // with DosyaYaz and reopens the port with them. On failure edit mode stays on for
            // another try. Declining the first question keeps edit mode and writes nothing.
            waitWindow waitW = new waitWindow();

            // Write parametrelerini register'lara toplu göndeririyor, tüm inputlara input filtresi uyguluyor
            // kontrol filtreleri uygulanıyor. Yaz ve devam et basınca, kaydet ve resetle öncelikli kaydediliyor parametreleri kaydediyor daha sonra durumu gösteriyor
            LastLWKapat(lastLW);                                            //son widget'ı kapat

            onayWin = new onayWindow();
            onayWin.lblOnayMessage.Text = rm.GetString("msgSaveOnay", ci);
            onayWin.Owner = this;
            // ShowDialog blocks until the dialog closes, so Onaylandi is set by the time it is
            // read.
            onayWin.ShowDialog();

            // waitW is shown modeless so the writes below run while it is visible; it is closed
            // after polling resumes.
            if (onayWin.Onaylandi == true)
            {
                waitW.Owner = this;
                waitW.progWait.Visibility = System.Windows.Visibility.Visible;
                waitW.lblwaitMessage.Text = rm.GetString("msgWait", ci);
                waitW.BorderBrush = Brushes.DarkRed;
                waitW.Show();

                if (WriteRegistersBaslik())
                {
                    CancelChanges.IsEnabled = false;
                    SaveChanges.IsEnabled = false;
                    // Port rows are compared only after all writes, so a new baud rate, parity or
                    // slave ID was written over the old connection. The close and reopen below
                    // then use the new values.
                    if (PortAyarlariDegistiMi())
                    {
                        onayWin = new onayWindow();
                        onayWin.lblOnayMessage.Text = rm.GetString("msgPortDegistiOnay", ci);
                        onayWin.Owner = this;
                        onayWin.ShowDialog();
                        if (onayWin.Onaylandi == true)
                        {
                            // Only the fields flagged by PortAyarlariDegistiMi are copied; -1 for
                            // baud rate or parity and 0 for slave ID mean unchanged. The baud rate
                            // is stored as a rate, converted from the combo index by
                            // indeksToBaudRate.
                            if (degisenBaudRate != -1)
                            {
                                Data.portSettings.baudRate = Metodlar.indeksToBaudRate(degisenBaudRate);
                            }
                            if (degisenSlaveID != 0)
                            {
                                Data.portSettings.slaveID = degisenSlaveID;
                            }
                            if (degisenParite != -1)
                            {
                                Data.portSettings.parite = degisenParite;
                            }
                            portWindow.DosyaYaz();
                            CloseCnn();
                            OpenCnn();
                            PortDurumuGoster(Data.portSettings.slaveID, Data.portSettings.port, Data.portSettings.baudRate, Data.portSettings.parite);
                        }
                        else
                        {
                            ayarlarDegisti = false;
                            Metodlar.StatusBarAlert(rm.GetString("msgSaveSuccess", ci), Brushes.DarkGreen, Brushes.LightGreen, this);
                        }
                    }
                    ayarlarDegisti = false;
                    EditSettings.IsEnabled = true;
                    Metodlar.StatusBarAlert(rm.GetString("msgSaveSuccess", ci), Brushes.DarkGreen, Brushes.LightGreen, this);
                }
                else
                {
                    EditSettings.IsEnabled = false;
                    CancelChanges.IsEnabled = true;
                    SaveChanges.IsEnabled = true;
                    Metodlar.StatusBarAlert(rm.GetString("msgSaveError", ci), Brushes.DarkRed, Brushes.LightCoral, this);
                }

                // Polling resumes and the menus are restored only while the worker is busy. If
                // polling was never started, the menus are left as they were.
                if (worker.IsBusy)
                {
                    _pauseEvent.Set();
                }

                if (worker.IsBusy)
                {
                    Metodlar.BaglantiGorunum(true, false, this);
                }
                if (worker.IsBusy)
                {
                    Metodlar.SorguGorunum(true, false, this);;
                }
                // Focus returns to the main window once the wait window is gone.
                waitW.Close();
                this.Focus();
            }
            else
            {
                EditSettings.IsEnabled = false;
                CancelChanges.IsEnabled = true;
                SaveChanges.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes lvTemelAyarlar1, then lvTemelAyarlar2, and stops at the first failure, so the
        /// second list is not written when the first fails. SaveAndReset runs only when
        /// ayarlarDegisti shows that a write succeeded since the last save. On success edit mode
        /// ends here; on failure it stays on so the user can retry.
        /// </summary>
        bool WriteRegistersBaslik()
        {
            if (WriteRegistersKalem(lvTemelAyarlar1) == false)
            {
                return false;
            }
            else if (WriteRegistersKalem(lvTemelAyarlar2) == false)
            {
                return false;
            }
            
            if (ayarlarDegisti)
            {
                if (SaveAndReset() == false)
                {
                    return false;
                }
            }
            ChangeModeAll(false, lvTemelAyarlar1, "RW");
            ChangeModeAll(false, lvTemelAyarlar2, "RW");

            lvTemelAyarlar1.SelectionChanged -= lv_SelectionChanged;
            lvTemelAyarlar2.SelectionChanged -= lv_SelectionChanged;

            return true;
        }

        /// <summary>
        /// Writes each non-RO row whose entered value differs from the last read one, one register
        /// per row. It returns false at the first empty value or failed write; rows written before
        /// that stay written.
        /// </summary>
        bool WriteRegistersKalem(ListView lv)
        {
            Int32 adres;
            UInt16 modbusAdres;
            string tempDeger;
            Single floatDeger;
            UInt32 registerDeger = 0;
            Boolean registerDegistiMi = false;

            foreach (Hucre h in lv.Items)
            {
                if (h.ReadWriteDurum != "RO")
                {
                    // The zero-based register address is Adres minus 40001, so "40012" gives 11.
                    // An Adres below 40001 makes ToUInt16 throw OverflowException, outside the
                    // try.
                    adres = Convert.ToInt32(h.Adres) - 40001;
                    modbusAdres = Convert.ToUInt16(adres);

                    // An empty value ends the whole save without a message.
                    tempDeger = h.Deger;
                    if (tempDeger == "")
                    {
                        return false;
                    }

                    // Typed or formatted text is rewritten into sysci form. With a tr-TR ci and an
                    // en-US sysci, "1.234,5" becomes "1234,5" and then "1234.5".
                    tempDeger = tempDeger.Replace(ci.NumberFormat.NumberGroupSeparator,"");
                    tempDeger = tempDeger.Replace(ci.NumberFormat.NumberDecimalSeparator, sysci.NumberFormat.NumberDecimalSeparator);
                    
                    if (h.Tip == "float" || h.Tip == "float2" || h.Tip == "float3" || h.Tip == "float4")
                    {
                        // Convert.ToSingle reads with the thread's CurrentCulture, which matches
                        // the separators supplied from sysci above. Text that cannot be parsed
                        // throws FormatException here, outside the try below. The text shows
                        // the reading rounded to the row's decimals, so the value is compared
                        // with the reading rounded the same way.
                        floatDeger = Convert.ToSingle(tempDeger);
                        int basamak = h.Tip == "float" ? 1 : Convert.ToInt32(h.Tip.Substring(5));
                        if (floatDeger != Convert.ToSingle(h.doubleDeger.ToString("F" + basamak)))
                        {
                            // The single's IEEE 754 bit pattern is sent as one 32-bit register
                            // value; 1.5f becomes 0x3FC00000.
                            float[] floatValue = { floatDeger };
                            byte[] bytes = new byte[4];
                            Buffer.BlockCopy(floatValue, 0, bytes, 0, 4);
                            registerDeger = BitConverter.ToUInt32(bytes, 0);
                            registerDegistiMi = true;
                        }
                    }
                    else if (h.Tip == "integer")
                    {
                        // integer rows are compared as double but send the parsed text. Negative
                        // or fractional text throws from ToUInt32, outside the try.
                        double sayacDeger = Convert.ToDouble(tempDeger);
                        if (sayacDeger != h.doubleDeger)
                        {
                            registerDeger = Convert.ToUInt32(tempDeger);
                            registerDegistiMi = true;
                        }
                    }
                    else if (h.Tip == "counter")
                    {
                        // counter rows are sent as float bits like float rows, but compared
                        // without rounding.
                        floatDeger = Convert.ToSingle(tempDeger);
                        float sayacDeger = Convert.ToSingle(h.doubleDeger);
                        if (floatDeger != sayacDeger)
                        {
                            float[] floatValue = { floatDeger };
                            byte[] bytes = new byte[4];
                            Buffer.BlockCopy(floatValue, 0, bytes, 0, 4);
                            registerDeger = BitConverter.ToUInt32(bytes, 0);
                            registerDegistiMi = true;
                        }
                    }
                    else if (h.Tip == "combo")
                    {
                        // combo rows send the selected list index when it differs from the read
                        // index.
                        if (h.ComboDeger != h.doubleDeger)
                        {
                            registerDeger = Convert.ToUInt32(h.ComboDeger);
                            registerDegistiMi = true;
                        }
                    }
                    else if (h.Tip == "option")
                    {
                        // For option rows, the row at position 3 sends its raw optDeger, and the
                        // rows at positions 4 and 5 send their list index. The option row's own
                        // Adres decides which case applies.
                        Hucre inputHucre = AdresGetir(3, lv);
                        Hucre potAHucre = AdresGetir(4, lv);
                        Hucre potBHucre = AdresGetir(5, lv);

                        if (h.Adres == inputHucre.Adres)
                        {
                            if (h.optDeger != h.doubleDeger)
                            {
                                registerDeger = Convert.ToUInt32(h.optDeger);
                                registerDegistiMi = true;
                            }
                        }
                        else if (h.Adres == potAHucre.Adres || h.Adres == potBHucre.Adres)
                        {
                            if (h.ComboDeger != h.doubleDeger)
                            {
                                registerDeger = Convert.ToUInt32(h.ComboDeger);
                                registerDegistiMi = true;
                            }
                        }
                    }
                    try
                    {
                        // registerDegistiMi is reset after each write so the next row is not sent
                        // with a stale registerDeger. ayarlarDegisti records that at least one
                        // write succeeded.
                        if (registerDegistiMi)
                        {
                            if (rwd.WriteRegisters(Data.portSettings.slaveID, modbusAdres, registerDeger) == false)
                            {
                                throw new Exception();
                            }
                            registerDegistiMi = false;
                            ayarlarDegisti = true;
                        }
                    }
                    catch (Exception)
                    {
                        // The alert shows rwd's status, and the method returns false at once.
                        Metodlar.AlertGoster(rwd.modbusStatus, rwd.statusColor, this);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps rwd.SaveSettingsAndReset. A false result or an exception shows rwd's status in an
        /// alert and returns false.
        /// </summary>
        bool SaveAndReset()
        {
            try
            {
                if (rwd.SaveSettingsAndReset(Data.portSettings.slaveID) == false)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                Metodlar.AlertGoster(rwd.modbusStatus, rwd.statusColor, this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the baud rate, parity and slave ID rows of lvTemelAyarlar2, found by the
        /// positions in Data.ListeSira, with their last read values, and records each change in the
        /// degisen fields. Baud rate and parity compare list indexes. Slave ID compares the Deger
        /// text with doubleDeger.ToString(), so a read value of 1 and a typed "5" give
        /// degisenSlaveID 5. A typed ID above 255 makes ToByte throw OverflowException. Returns
        /// true when at least one of the three changed.
        /// </summary>
        bool PortAyarlariDegistiMi()
        {
            Hucre br = AdresGetir(Data.ListeSira.Liste2Sira_BaudRate, lvTemelAyarlar2);
            Hucre pr = AdresGetir(Data.ListeSira.Liste2Sira_Parite, lvTemelAyarlar2);
            Hucre sid = AdresGetir(Data.ListeSira.Liste2Sira_KoleID, lvTemelAyarlar2);
            int degisken = 0;

            if (br.ComboDeger != br.doubleDeger)
            {
                degisenBaudRate = (int)br.ComboDeger;
                degisken++;
            }
            else
            {
                degisenBaudRate = -1;
            }

            if (pr.ComboDeger != pr.doubleDeger)
            {
                degisenParite = (int)pr.ComboDeger;
                degisken++;
            }
            else
            {
                degisenParite = -1;
            }

            if (sid.Deger != sid.doubleDeger.ToString())
            {
                degisenSlaveID = Convert.ToByte(sid.Deger);
                degisken++;
            }
            else
            {
                degisenSlaveID = 0;
            }

            if (degisken > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restores every row to its last read value. Numeric rows get their text reformatted and
        /// editDeger set to doubleDeger; combo and option rows reset both selection fields and
        /// resolve their text again.
        /// </summary>
        public void FillCancelChanges(ListView lv)
        {
            foreach (Hucre h in lv.Items)
            {
                if (h.Tip == "float")
                {
                    h.Deger = string.Format(ci, "{0:#,0.0}", h.doubleDeger);
                    h.editDeger = h.doubleDeger;
                }
                else if (h.Tip == "float2")
                {
                    h.Deger = string.Format(ci, "{0:#,0.00}", h.doubleDeger);
                    h.editDeger = h.doubleDeger;
                }
                else if (h.Tip == "float3")
                {
                    h.Deger = string.Format(ci, "{0:#,0.000}", h.doubleDeger);
                    h.editDeger = h.doubleDeger;
                }
                else if (h.Tip == "float4")
                {
                    h.Deger = string.Format(ci, "{0:#,0.0000}", h.doubleDeger);
                    h.editDeger = h.doubleDeger;
                }
                else if (h.Tip == "integer")
                {
                    h.Deger = string.Format(ci, "{0:#,0}", h.doubleDeger);
                    h.editDeger = h.doubleDeger;
                }
                else if (h.Tip == "combo")
                {
                    h.optDeger = h.doubleDeger;
                    h.ComboDeger = h.doubleDeger;
                    ComboDegerGetir(h, lv);
                }
                else if (h.Tip == "option")
                {
                    h.optDeger = h.doubleDeger;
                    h.ComboDeger = h.doubleDeger;
                    optDegerGetir(lv);
                }
            }
        }

        //Tüm hücreleri edit mode ile aktive/deaktive ediyor
        private void ChangeModeAll(bool editMode, ListView lv, string rwGrup)
        {
            // lastLW is set both on entry to and exit from edit mode, so it always points at the
            // last list passed here. Only rows whose ReadWriteDurum equals rwGrup change. Leaving
            // edit mode also clears rwEditDurum so no row stays marked.
            lastLW = lv;

            if (editMode == true)
            {
                foreach (Hucre h in lv.Items)
                {
                    if (h.ReadWriteDurum == rwGrup)
                    {
                        h.ReadWrite = true;
                    }
                }
            }
            else
            {
                foreach (Hucre h in lv.Items)
                {
                    if (h.ReadWriteDurum == rwGrup)
                    {
                        h.ReadWrite = false;
                        h.rwEditDurum = false;
                    }
                }
            }
        }

        //LastLW bilgisinten yola çıkarak satır seçiliyse edit modu kapatılmalı
        private void LastLWKapat(ListView lv)
        {
            // Clears the edit mark of the selected row and deselects it. SelectedIndex -1 raises
            // SelectionChanged, which lv_SelectionChanged ignores because nothing is selected.
            if (lv != null && lv.SelectedItem != null)
            {
                Hucre h = (Hucre)lv.SelectedItem;
                h.rwEditDurum = false;
                lv.SelectedIndex = -1;
            }
        }

        //Editmode ile hücrelere girdi kontrolü (sadece girilen satır için)
        private void InputCharCheck(object sender, KeyEventArgs e, ListView lv)
        {
            // Filters keys for the numeric editor of the selected row. float rows stop taking
            // digits at 7 characters without a separator, or at 1 to 4 digits after it. integer
            // rows stop at 9 characters. A fully selected text always accepts a digit because the
            // digit replaces it.
            TextBox input = sender as TextBox;
            if (lv == null)
                return;
            else if (lv.SelectedItem == null)
                return;

            Hucre h = (Hucre)lv.SelectedItem;

            // nokSonrasi counts the separator itself and everything after it. "12,34" under tr-TR
            // gives nokIndex 2, length 5 and nokSonrasi 3, so float2 with its limit of 2 blocks a
            // further digit while float3 still accepts one. The check ignores the caret position.
            string strDs = ci.NumberFormat.NumberDecimalSeparator;
            int nokIndex = input.Text.IndexOf(strDs);
            int textLen = input.Text.Length;
            int nokSonrasi = textLen - nokIndex;
            int secimUzu = input.SelectionLength;

            if (((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9)))
            {
                if (h.Tip == "float")
                {
                    if (secimUzu == textLen) return;
                    if (textLen == 7 && nokIndex == -1) {
                        e.Handled = true; return;
                    }

                    if (nokSonrasi > 1 && nokIndex != -1) {
                        e.Handled = true; return;
                    }
                    return;
                }
                else if (h.Tip == "float2")
                {
                    if (secimUzu == textLen) return;
                    if (textLen == 7 && nokIndex == -1) {
                        e.Handled = true; return ;
                    }
                    if (nokSonrasi > 2 && nokIndex != -1) {
                        e.Handled = true; return;
                    }
                    return;
                }
                else if (h.Tip == "float3")
                {
                    if (secimUzu == textLen) return;
                    if (textLen == 7 && nokIndex == -1) {
                        e.Handled = true; return;
                    }
                    if (nokSonrasi > 3 && nokIndex != -1) {
                        e.Handled = true; return;
                    }
                    return;
                }
                else if (h.Tip == "float4")
                {
                    if (secimUzu == textLen) return;
                    if (textLen == 7 && nokIndex == -1) {
                        e.Handled = true; return;
                    }
                    if (nokSonrasi > 4 && nokIndex != -1) {
                        e.Handled = true; return;
                    }
                    return;
                }
                else if (h.Tip == "integer")
                {
                    if (secimUzu == textLen) return;
                    if (textLen == 9) { e.Handled = true; return; }
                }
            }
            else if (e.Key == Key.Decimal || e.Key == Key.OemComma || e.Key == Key.OemPeriod)
            {
                // A separator key is accepted for float rows only while no ci separator is
                // present, and always refused for integer rows.
                if (h.Tip == "float" || h.Tip == "float2" || h.Tip == "float3" || h.Tip == "float4")
                {
                    if (nokIndex != -1) { e.Handled = true; }
                    return;
                }
                else if (h.Tip == "integer")
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Return)
            {
                string girilenDeger;
                double convertedDouble;
                bool res;

                #region Girilenleri filtreliyor
                if (input != null)
                {
                    // Text holding a group separator after its first character is neither parsed
                    // nor moved away from; the key is left unhandled.
                    if (input.Text.IndexOf(ci.NumberFormat.NumberGroupSeparator) > 0)
                    {
                        return;
                    }

                    girilenDeger = input.Text;
                    girilenDeger = girilenDeger.Replace(ci.NumberFormat.NumberGroupSeparator, "");
                    girilenDeger = girilenDeger.Replace(ci.NumberFormat.NumberDecimalSeparator, sysci.NumberFormat.NumberDecimalSeparator);

                    // TryParse uses the thread culture, which matches the sysci separators swapped
                    // in above. Unparsable text keeps the row selected and the key handled.
                    res = double.TryParse(girilenDeger, out convertedDouble);
                    if (!res)
                    {
                        e.Handled = true;
                        return;
                    }

                    // Out-of-range text has already been replaced with the limit by TextBoxMask.
                    // It is selected so the next key overwrites it.
                    if (!TextBoxMask(input,lv,girilenDeger))
                    {
                        input.SelectAll();
                        e.Handled = true;
                        return;
                    }

                    // Valide etmek için aşağıdaki bölüm okunabilir
                    if (h.Tip == "float")
                    {
                        double convertedValue = Convert.ToDouble(girilenDeger);
                        input.Text = string.Format(ci, "{0:#,0.0}", convertedValue);
                        h.editDeger = convertedValue;
                    }
                    else if (h.Tip == "float2")
                    {
                        double convertedValue = Convert.ToDouble(girilenDeger);
                        input.Text = string.Format(ci, "{0:#,0.00}", convertedValue);
                        h.editDeger = convertedValue;
                    }
                    else if (h.Tip == "float3")
                    {
                        double convertedValue = Convert.ToDouble(girilenDeger);
                        input.Text = string.Format(ci, "{0:#,0.000}", convertedValue);
                        h.editDeger = convertedValue;
                    }
                    else if (h.Tip == "float4")
                    {
                        double convertedValue = Convert.ToDouble(girilenDeger);
                        input.Text = string.Format(ci, "{0:#,0.0000}", convertedValue);
                        h.editDeger = convertedValue;
                    }
                    else if (h.Tip == "integer")
                    {
                        double convertedValue = Convert.ToDouble(girilenDeger);
                        input.Text = string.Format(ci, "{0:#,0}", convertedValue);
                        h.editDeger = convertedValue;
                    }
                }
                #endregion

                #region Bir alttaki inputa focuslanıyor
                // Moves to the next editable row, wrapping past the end to row 0; with 5 rows and
                // row 4 selected, the next row is 0. When that row is not editable, later rows are
                // scanned. If the scan runs off the end, row 0 is selected whether or not it is
                // editable.
                int nextSatir = lv.SelectedIndex;
                nextSatir++;

                //Son satırdan sonraki satırdaki hücre seçili ise aktif hücreye geri dön
                if (nextSatir > lv.Items.Count - 1)
                {
                    nextSatir = 0;
                }

                Hucre nextHucre = (Hucre)lv.Items[nextSatir];
                if (nextHucre.ReadWrite)
                {
                    lv.SelectedIndex = nextSatir;
                }
                else
                {
                    while (!nextHucre.ReadWrite)
                    {
                        nextSatir++;
                        if (nextSatir > lv.Items.Count - 1)
                        {
                            lv.SelectedIndex = 0;
                            return;
                        }
                        nextHucre = (Hucre)lv.Items[nextSatir];
                    }
                    lv.SelectedIndex = nextSatir;
                    return;
                }
                #endregion
            }

            //ESC
            else if (e.Key == Key.Escape)
            {
                // Escape puts back the last read value in the row's format and selects it. It
                // discards the typed text but leaves editDeger as it was.
                if (h.Tip == "float")
                {
                    input.Text = string.Format(ci, "{0:#,0.0}", h.doubleDeger);
                }
                else if (h.Tip == "float2")
                {
                    input.Text = string.Format(ci, "{0:#,0.00}", h.doubleDeger);
                }
                else if (h.Tip == "float3")
                {
                    input.Text = string.Format(ci, "{0:#,0.000}", h.doubleDeger);
                }
                else if (h.Tip == "float4")
                {
                    input.Text = string.Format(ci, "{0:#,0.0000}", h.doubleDeger);
                }
                else if (h.Tip == "integer")
                {
                    input.Text = string.Format(ci, "{0:#,0}", h.doubleDeger);
                }
                input.Focus();
                input.SelectAll();
                return;
            }

            else
            {
                // Every other key is marked handled. Return and Escape are the only keys acted on
                // beyond the digit and separator checks.
                e.Handled = true;
                return;
            }
        }

        //Editmode ile hücrelerden çıkılmasına yönelik
        private void LostFocusCharCheck(object sender, RoutedEventArgs e, ListView lv)
        {
            // Runs when a numeric editor loses focus and sets the row's shown text: editDeger when
            // it is set, otherwise the last read value. An editDeger of exactly -1 counts as not
            // set, so an entered value of -1 is displayed as the read value.
            e.Handled = true;

            if (lv == null)
                return;
            else if (lv.SelectedItem == null)
                return;

            Hucre h = (Hucre)lv.SelectedItem;

            if (h.Tip == "float")
            {
                if (h.editDeger == -1)
                {
                    h.Deger = string.Format(ci, "{0:#,0.0}", h.doubleDeger);
                }
                else
                {
                    h.Deger = string.Format(ci, "{0:#,0.0}", h.editDeger);
                }
            }
            else if (h.Tip == "float2")
            {
                if (h.editDeger == -1)
                {
                    h.Deger = string.Format(ci, "{0:#,0.00}", h.doubleDeger);
                }
                else
                {
                    h.Deger = string.Format(ci, "{0:#,0.00}", h.editDeger);
                }
            }
            else if (h.Tip == "float3")
            {
                if (h.editDeger == -1)
                {
                    h.Deger = string.Format(ci, "{0:#,0.000}", h.doubleDeger);
                }
                else
                {
                    h.Deger = string.Format(ci, "{0:#,0.000}", h.editDeger);
                }
            }
            else if (h.Tip == "float4")
            {
                if (h.editDeger == -1)
                {
                    h.Deger = string.Format(ci, "{0:#,0.0000}", h.doubleDeger);
                }
                else
                {
                    h.Deger = string.Format(ci, "{0:#,0.0000}", h.editDeger);
                }
            }
            else if (h.Tip == "integer")
            {
                if (h.editDeger == -1)
                {
                    h.Deger = string.Format(ci, "{0:#,0}", h.doubleDeger);
                }
                else
                {
                    h.Deger = string.Format(ci, "{0:#,0}", h.editDeger);
                }
            }
        }

        //LostFocusCharCheck ve InputCharCheck metodları için ortak kurallar
        private bool TextBoxMask(object sender, ListView lv, string cevrimDeger)
        {
            // Applies AltLimit and UstLimit only when both are filled and UstLimitOzel is empty.
            // The limits are stored with a dot, which is swapped to sysci for the comparison and
            // to ci for display. With AltLimit "0.5", an entry of 0.2 under tr-TR sets the text to
            // "0,5" and returns false. A value equal to a limit passes.
            TextBox tBox = (TextBox)sender;
            Hucre h = (Hucre)lv.SelectedItem;

            if (h.AltLimit != "" && h.UstLimit != "" && h.UstLimitOzel == "")
            {
                double dblDeger = Convert.ToDouble(cevrimDeger);

                if (dblDeger < Convert.ToDouble(h.AltLimit.Replace(".", sysci.NumberFormat.NumberDecimalSeparator)))
                {
                    tBox.Text = h.AltLimit.Replace(".", ci.NumberFormat.NumberDecimalSeparator);
                    return false;
                }
                else if (dblDeger > Convert.ToDouble(h.UstLimit.Replace(".", sysci.NumberFormat.NumberDecimalSeparator)))
                {
                    tBox.Text = h.UstLimit.Replace(".", ci.NumberFormat.NumberDecimalSeparator);
                    return false;
                }
            }
            return true;
        }

        //Editmode ile combobox kontrolü
        private void ComboCheck(object sender, KeyEventArgs e, ListView lv)
        {
            // Handles keys in a combo editor: Enter moves to the next editable row, Down jumps to
            // row 0, Escape restores the index to the read value, and any other key is marked
            // handled.
            ComboBox input = sender as ComboBox;
            if (lv == null)
                return;
            else if (lv.SelectedItem == null)
                return;

            Hucre h = (Hucre)lv.SelectedItem;

            // Alt inputa geçiş
            if (e.Key == Key.Return)
            {
                int nextSatir = lv.SelectedIndex;
                nextSatir++;

                //Son satırdan sonraki satırdaki hücre seçili ise aktif hücreye geri dön
                if (nextSatir > lv.Items.Count - 1)
                {
                    nextSatir = 0;
                }

                Hucre nextHucre = (Hucre)lv.Items[nextSatir];
                // A next row showing N/A, or with optAktif false, redirects the target index to 2.
                if (nextHucre.Deger == "N/A")
                {
                    nextSatir = 2;
                }
                if (nextHucre.optAktif == false)
                {
                    nextSatir = 2;
                }

                // The same forward scan and wrap to row 0 as in InputCharCheck.
                if (nextHucre.ReadWrite)
                {
                    lv.SelectedIndex = nextSatir;
                    return;
                }

                while (!nextHucre.ReadWrite)
                {
                    nextSatir++;
                    if (nextSatir > lv.Items.Count - 1)
                    {
                        lv.SelectedIndex = 0;
                        return;
                    }
                    nextHucre = (Hucre)lv.Items[nextSatir];
                }
                lv.SelectedIndex = nextSatir;
                return;
            }

            // Aşağı ok işlemi comboboxtan listenin ilk satırına gidiyor.
            else if (e.Key == Key.Down)
            {
                lv.SelectedIndex = 0;
            }

            // Aşağıdakilerin dışındaki komutlar sadece SelectedIndexChanged ile seçiliyor
            else if (e.Key == Key.Escape)
            {
                // The read value is used directly as the list index.
                input.SelectedIndex = (int)h.doubleDeger;
            }
            else
            {
                e.Handled = true;
            }
        }

        //Seçme olayı listview'in bütün hücrelerini mastır olarak deaktive ediyor tekrar rwedit özelliğine almak için
        //son satırında rwEdit özeliğini resetliyor, listview seçimi yapıyor.
        private void lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In edit mode, makes the newly selected row the only one with rwEditDurum true.
            // Switching to the other list first clears the selection left in the previous one, so
            // only one row across both lists is marked.
            e.Handled = true;
            ListView lv = (ListView)sender;
            if (lv != null && lv.SelectedItem != null)
            {
                if (lv != lastLW)
                {
                    LastLWKapat(lastLW);
                }
                lastLW = lv;
                foreach (Hucre h in lv.Items)
                {
                    h.rwEditDurum = false;
                }
                Hucre h2 = (Hucre)lv.SelectedItem;
                h2.rwEditDurum = true;
            }
        }

        //InputCharCheck ve LostfocusCharCheck 'e yönelik textbox kontrol durumları
        private void txtAyarlar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When a numeric editor appears, it takes focus and drops group separators so the text
            // parses as typed; "1.234,5" becomes "1234,5" under tr-TR. Selecting all then lets the
            // first digit replace the text.
            if (!((bool)e.NewValue))
            {
                return;
            }
            else
            {
                TextBox tBox = (TextBox)sender;
                if (tBox != null)
                {
                    tBox.Focus();
                    string bDeger = tBox.Text;
                    bDeger = bDeger.Replace(ci.NumberFormat.NumberGroupSeparator, "");
                    tBox.Text = bDeger;
                    tBox.SelectAll();
                    return;
                }
            }           
        }

        private void txtAyarlar_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = (TextBox)sender;
            if (tBox != null)
            {
                // The TextBox Name picks the list; editors with any other name are ignored.
                switch (tBox.Name)
                {
                    case "txtTemelAyarlar1":
                        LostFocusCharCheck(sender, e, lvTemelAyarlar1);
                        break;
                    case "txtTemelAyarlar2":
                        LostFocusCharCheck(sender, e, lvTemelAyarlar2);
                        break;
                    default:
                        break;
                }
            }
        }

        private void txtAyarlar_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tBox = (TextBox)sender;
            if (tBox != null)
            {
                // Key handling uses the same Name routing as txtAyarlar_LostFocus.
                switch (tBox.Name)
                {
                    case "txtTemelAyarlar1":
                        InputCharCheck(sender, e, lvTemelAyarlar1);
                        break;
                    case "txtTemelAyarlar2":
                        InputCharCheck(sender, e, lvTemelAyarlar2);
                        break;
                    default:
                        break;
                }
            }
        }

        //combobox kontrol durumları
        private void cmbAyarlar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A combo editor takes focus when it becomes visible, so keys reach cmbAyarlar_KeyDown
            // at once.
            if (!((bool)e.NewValue))
            {
                return;
            }
            else
            {
                ComboBox CmBox = (ComboBox)sender;
                if (CmBox != null)
                {
                    CmBox.Focus();
                }
                return;
            }
        }

        private void cmbAyarlar_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled before routing, and ComboCheck runs only in edit mode,
            // when EditSettings is disabled. Both the option combo and the ordinary combo of the
            // first list map to lvTemelAyarlar1.
            e.Handled = true;
            ComboBox gCmBox = (ComboBox)sender;
            if (gCmBox != null && EditSettings.IsEnabled == false)
            {
                switch (gCmBox.Name)
                {
                    case "optTemelAyarlar1":
                    case "cmbTemelAyarlar1":
                        ComboCheck(sender, e, lvTemelAyarlar1);
                        break;
                    case "cmbTemelAyarlar2":
                        ComboCheck(sender, e, lvTemelAyarlar2);
                        break;
                    default:
                        break;
                }
            }
        }

        private void cmbAyarlar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes made while the selection box is highlighted or the drop-down is open
            // are acted on; other selection changes are ignored. Nothing happens outside edit
            // mode.
            e.Handled = true;
            ComboBox combo = (ComboBox)sender;
            if (combo.IsSelectionBoxHighlighted == false && combo.IsDropDownOpen == false)
            {
                return;
            }
            if (combo != null && EditSettings.IsEnabled == false)
            {
                switch (combo.Name)
                {
                    case "optTemelAyarlar1":                           //Tekli Combobox Durumu, Used in Input in 1 optItem
                        // Row 3's optDeger takes the combo index. optDegerDuzelt then sets it
                        // again from the row's ComboDeger, before the lists are rebuilt and the
                        // selection resolved.
                        Hucre inputHucre = AdresGetir(3, lvTemelAyarlar1);
                        inputHucre.optDeger = combo.SelectedIndex;
                        optDegerDuzelt(lvTemelAyarlar1);
                        optDoldur(lvTemelAyarlar1);
                        optDegerGetir(lvTemelAyarlar1);
                        return;

                    case "cmbTemelAyarlar1":
                        ComboChange(sender, e, lvTemelAyarlar1);
                        // The changed index is also stored as optDeger of the row at
                        // Liste1Sira_GirisTipi, and the option lists are then rebuilt for that
                        // type.
                        Hucre girisTipiHucre = AdresGetir(Data.ListeSira.Liste1Sira_GirisTipi, lvTemelAyarlar1);
                        girisTipiHucre.optDeger = combo.SelectedIndex;
                        optDoldur(lvTemelAyarlar1);
                        optDegerGetir(lvTemelAyarlar1);
                        return;
                    case "cmbTemelAyarlar2":
                        ComboChange(sender, e, lvTemelAyarlar2);
                        return;
                    default:
                        return;
                }
            }
        }

        //MainWindow cmbAyarlar birleşik kolaylık sağlar
        private void ComboChange(object sender, SelectionChangedEventArgs e, ListView lv)
        {
            // Resolves the text of the selected row only; with no selection nothing changes.
            Hucre h = (Hucre)lv.SelectedItem;
            if (h != null)
            {
                ComboDegerGetir(h, lv);
            }
        }

        //Combobox için gerekli kütüphane ekleme
        public void ComboDegerGetir(Hucre h, ListView lv)
        {
            // Sets Deger to the list entry at index ComboDeger. A value outside the list, such as
            // 5 with three entries, throws, and the user then chooses between continuing and
            // ending the process with exit code 1.
            try
            {
                h.Deger = h.ComboListe[(int)h.ComboDeger];
            }
            catch (Exception ex)
            {
                MessageBoxResult result = MessageBox.Show(ex.Message + "\nCihaz modeliniz yanlış olabilir! (Device model may be wrong!)\nÇıkmak ister misiniz? (Do you want to exit?)", "Hata", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    Environment.Exit(1);
                }
            }
        }

        // ComboDegerGetir 'in sadece tek handle'lı optionlar için çözümü, Y-Bağlantı için burada +1 yapılıyor Mevcut 2-Tel, 3-Tel, 4-Tel
        // Mevcut durumda girilen input ne ise potA ve potB önceki parametrelere uygun olarak girilebilmesi için output geliyor.
        public void optDegerGetir(ListView lv)
        {
            //Genel Widget ayarları
            Hucre seciliTip = AdresGetir(Data.ListeSira.Liste1Sira_GirisDegeri, lv);                    // cıkısı ayarlar. Analog ve output seçenekleri
            
            //Combo hücreleri
            Hucre inputCombo = AdresGetir(3, lv);                     // Input seçimi
            // Maps row 3's raw optDeger to a list index according to the type in the
            // Liste1Sira_GirisTipi row. For types 0 and 1, values 0 to 2, 3 to 6 and 7 to 9 give
            // indexes 0, 1 and 2. For type 2, the pairs 0 and 1 up to 8 and 9 give indexes 0 to 4,
            // so optDeger 5 gives index 2. Type 0 with 7 to 9 sets the GirisDegeri row's unit to
            // mA, and types 1 and 2 set °C. Values that print as anything but 0 to 9 keep the
            // previous index.
            Hucre potACombo = AdresGetir(4, lv);                    // PotA
            Hucre potBCombo = AdresGetir(5, lv);                    // PotB

            try
            {
                if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 0d)
                {
                    switch (inputCombo.optDeger.ToString())
                    {
                        case "0":
                        case "1":
                        case "2":
                            inputCombo.ComboDeger = 0;
                            break;
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                            inputCombo.ComboDeger = 1;
                            break;
                        case "7":
                        case "8":
                        case "9":
                            inputCombo.ComboDeger = 2;
                            seciliTip.Birim = "mA";
                            break;
                        default:
                            break;
                    }
                    // Type 0 keeps rows 4 and 5 active with their own selections.
                    potACombo.optAktif = true;
                    potBCombo.optAktif = true;
                }
                else if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 1d)
                {
                    switch (inputCombo.optDeger.ToString())
                    {
                        case "0":
                        case "1":
                        case "2":
                            inputCombo.ComboDeger = 0;
                            seciliTip.Birim = "°C";
                            break;
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                            inputCombo.ComboDeger = 1;
                            seciliTip.Birim = "°C";
                            break;
                        case "7":
                        case "8":
                        case "9":
                            inputCombo.ComboDeger = 2;
                            seciliTip.Birim = "°C";
                            break;
                        default:
                            break;
                    }
                    // For types 1 and 2, rows 4 and 5 are set to index 9 and optAktif false, so
                    // their lists need at least ten entries. ComboCheck steers Enter away from
                    // rows with optAktif false.
                    potACombo.ComboDeger = 9;
                    potACombo.optAktif = false;
                    potBCombo.ComboDeger = 9;
                    potBCombo.optAktif = false;
                }
                else if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 2d)
                {
                    switch (inputCombo.optDeger.ToString())
                    {
                        case "0":
                        case "1":
                            inputCombo.ComboDeger = 0;
                            seciliTip.Birim = "°C";
                            break;
                        case "2":
                        case "3":
                            inputCombo.ComboDeger = 1;
                            seciliTip.Birim = "°C";
                            break;
                        case "4":
                        case "5":
                            inputCombo.ComboDeger = 2;
                            seciliTip.Birim = "°C";
                            break;
                        case "6":
                        case "7":
                            inputCombo.ComboDeger = 3;
                            seciliTip.Birim = "°C";
                            break;
                        case "8":
                        case "9":
                            inputCombo.ComboDeger = 4;
                            seciliTip.Birim = "°C";
                            break;
                        default:
                            break;
                    }
                    potACombo.ComboDeger = 9;
                    potACombo.optAktif = false;
                    potBCombo.ComboDeger = 9;
                    potBCombo.optAktif = false;
                }

                // The texts come from the three lists, and an index past a list's end lands in the
                // catch. The unit becomes - when the reading is above 9000 or shows as NaN.
                inputCombo.Deger = inputCombo.ComboListe[(int)inputCombo.ComboDeger];
                potACombo.Deger = potACombo.ComboListe[(int)potACombo.ComboDeger];
                potBCombo.Deger = potBCombo.ComboListe[(int)potBCombo.ComboDeger];
                if (seciliTip.doubleDeger > 9000)
                {
                    seciliTip.Birim = "-";
                }
                if (seciliTip.Deger == "NaN")
                {
                    seciliTip.Birim = "-";
                }
            }
            catch (Exception ex)
            {
                // Type 2 with an index above 2 returns silently; every other failure asks whether
                // to exit the process.
                if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 2d && inputCombo.ComboDeger > 2) 
                {
                    return;
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(ex.Message + "\nCihaz modeliniz yanlış olabilir! (Device model may be wrong!)\nÇıkmak ister misiniz? (Do you want to exit?)", "Hata", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        Environment.Exit(1);
                    }
                }
            }
        }

        //optDegerGetir 'in tersi, Cancel yapılınca eski deger ekrana geri geliyor
        public void optDegerDuzelt(ListView lv)
        {
            // Inverse of optDegerGetir: sets row 3's optDeger to the first raw value of the group
            // its ComboDeger selects. Types 0 and 1 map indexes 0, 1 and 2 to 0, 3 and 7; type 2
            // maps k to 2k, so 3 gives 6. Passing the result back through optDegerGetir returns
            // the same index. The texts are then resolved as in optDegerGetir, with the same exit
            // prompt on failure.
            Hucre inputCombo = AdresGetir(3, lv);                     // Input seçimi
            Hucre potACombo = AdresGetir(4, lv);                    // PotA
            Hucre potBCombo = AdresGetir(5, lv);                    // PotB

            try
            {
                if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 0d || GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 1d)
                {
                    switch (inputCombo.ComboDeger.ToString())
                    {
                        case "0":
                            inputCombo.optDeger = 0;
                            break;
                        case "1":
                            inputCombo.optDeger = 3;
                            break;
                        case "2":
                            inputCombo.optDeger = 7;
                            break;
                        default:
                            break;
                    }
                }
                else if (GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv) == 2d)
                {
                    switch (inputCombo.ComboDeger.ToString())
                    {
                        case "0":
                            inputCombo.optDeger = 0;
                            break;
                        case "1":
                            inputCombo.optDeger = 2;
                            break;
                        case "2":
                            inputCombo.optDeger = 4;
                            break;
                        case "3":
                            inputCombo.optDeger = 6;
                            break;
                        case "4":
                            inputCombo.optDeger = 8;
                            break;
                        default:
                            break;
                    }
                }

                inputCombo.Deger = inputCombo.ComboListe[(int)inputCombo.ComboDeger];
                potACombo.Deger = potACombo.ComboListe[(int)potACombo.ComboDeger];
                potBCombo.Deger = potBCombo.ComboListe[(int)potBCombo.ComboDeger];
            }
            catch (Exception ex)
            {
                MessageBoxResult result = MessageBox.Show(ex.Message + "\nCihaz modeliniz yanlış olabilir! (Device model may be wrong!)\nÇıkmak ister misiniz? (Do you want to exit?)", "Hata", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    Environment.Exit(1);
                }
            }
        }

        //GirisAyarlari registerini alıyor
        private double GirisTipiGetir(byte inputSira, ListView lv)
        {
            // Returns optDeger of the row at the given position in the sorted view. A position
            // past the end throws ArgumentOutOfRangeException.
            Hucre h = (Hucre)lv.Items.GetItemAt(inputSira);
            return h.optDeger;
        }

        //Adres getir, order listview'deki hücreler
        private Hucre AdresGetir(byte inputSira, ListView lv)
        {
            // Returns the row at a view position; the rows at positions 3, 4 and 5 are the option
            // rows used throughout.
            return (Hucre)lv.Items.GetItemAt(inputSira);
        }
        
        // Input'a göre halbu peeseti sadece optitonlu cihazlar için kullanılıyor
        private void optDoldur(ListView lv)
        {
            // Rebuilds the three option lists for the current input type, read from the
            // Liste1Sira_GirisTipi row. Row 3's list comes from xmlPotA records with a matching
            // GirisTipi. Rows 4 and 5 come from xmlPotB and xmlPotC records matching both
            // GirisTipi and PotA. The entries are Combo0 to Combo9 of the active language, with
            // empty ones skipped.
            Hucre inputCombo = AdresGetir(3, lv);                   // Input seçimi
            Hucre potACombo = AdresGetir(4, lv);                    // PotA
            Hucre potBCombo = AdresGetir(5, lv);                    // PotB

            string combo = string.Empty;
            string girisTipi = string.Empty;
            string potA = string.Empty;

            double tGirisTipi = 0d;
            double tPotA = 0d;        

            // tPotA is row 3's raw optDeger, not its list index.
            tGirisTipi = GirisTipiGetir(Data.ListeSira.Liste1Sira_GirisTipi, lv);
            tPotA = GirisTipiGetir(3, lv);

            inputCombo.ComboListe.Clear();
            potACombo.ComboListe.Clear();
            potBCombo.ComboListe.Clear();
            lv.Items.Refresh();

            xnListPotA = xmlPotA.SelectNodes("/monalyzer/record");
            foreach (XmlNode xn in xnListPotA)
            {
                girisTipi = xn["GirisTipi"].InnerText;
                // GirisTipi text is parsed with the thread culture. If several records match, they
                // all add their entries to the same list.
                if (tGirisTipi == Convert.ToDouble(girisTipi))
                {
                    for (int i = 0; i <= 9; i++)
                    {
                        combo = "Combo" + i.ToString() + "_" + ci.TwoLetterISOLanguageName.ToUpper();
                        if (xn[combo].InnerText != "")
                        {
                            inputCombo.ComboListe.Add(xn[combo].InnerText);
                        }
                    }
                }
            }

            xnListPotB = xmlPotB.SelectNodes("/monalyzer/record");
            foreach (XmlNode xn in xnListPotB)
            {
                girisTipi = xn["GirisTipi"].InnerText;
                potA = xn["PotA"].InnerText;
                if (tGirisTipi == Convert.ToDouble(girisTipi) && tPotA == Convert.ToDouble(potA))
                {
                    for (int i = 0; i <= 9; i++)
                    {
                        combo = "Combo" + i.ToString() + "_" + ci.TwoLetterISOLanguageName.ToUpper();
                        if (xn[combo].InnerText != "")
                        {
                            potACombo.ComboListe.Add(xn[combo].InnerText);
                        }
                    }
                }
            }

            xnListPotC = xmlPotC.SelectNodes("/monalyzer/record");
            foreach (XmlNode xn in xnListPotC)
            {
                girisTipi = xn["GirisTipi"].InnerText;
                potA = xn["PotA"].InnerText;
                if (tGirisTipi == Convert.ToDouble(girisTipi) && tPotA == Convert.ToDouble(potA))
                {
                    for (int i = 0; i <= 9; i++)
                    {
                        combo = "Combo" + i.ToString() + "_" + ci.TwoLetterISOLanguageName.ToUpper();
                        if (xn[combo].InnerText != "")
                        {
                            potBCombo.ComboListe.Add(xn[combo].InnerText);
                        }
                    }
                }
            }
        }

        //Listeleri hazırlayıp dil ayarlarını uyguluyor
        private void EkranHazirla()
        {
            // Rows are built before DilDegistir so its pass can translate and format them. The
            // language follows CurrentUICulture, which the constructor has already set.
            ListeHazirla(lvTemelAyarlar1);
            ListeHazirla(lvTemelAyarlar2);
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "tr-TR")
            {
                DilDegistir("tr-TR");
            }
            else
            {
                DilDegistir("en-US");
            }
        }
        #endregion

        #region Modbus Connection

        /// <summary>
        /// Opens the port with the saved settings unless it is already open. With no port name it
        /// shows an alert and the port settings dialog, then returns without opening. On success
        /// the connection menus, status and port colours are updated, and the query start menu is
        /// enabled only if polling is not running. A failure raises an alert unless sessizMi is
        /// true, as in Sorgula's retry.
        /// </summary>
        public void OpenCnn(bool sessizMi = false)
        {
            //portun açık/kapalı olmasına göre hem done status mesajı göster, hem koşul, hem menü ayarı gelsin
            if (rwd.sp.IsOpen)
            {
                return;
            }
            if (string.IsNullOrEmpty(Data.portSettings.port))
            {
                Metodlar.AlertGoster(rm.GetString("msgPortSettings1", ci), Brushes.DarkRed, this);
                portWindow portW = new portWindow();
                portW.Owner = this;
                portW.ShowDialog();
                return;
            }
            // Parity is stored as an index and converted by indeksToParite before opening.
            if (rwd.Open(Data.portSettings.port, Data.portSettings.baudRate, Metodlar.indeksToParite(Data.portSettings.parite), 1000))
            {
                Metodlar.BaglantiGorunum(true, false, this);
                if (!worker.IsBusy)
                {
                    Metodlar.SorguGorunum(false, true, this);
                }
                Metodlar.StatusBarAlert(rwd.modbusStatus, rwd.statusColor, Brushes.LightGreen, this);
                Metodlar.PortGorunum(Brushes.DarkGreen, Brushes.LightGreen, this);
            }
            else if (!sessizMi)
            {
                Metodlar.AlertGoster(rwd.modbusStatus, rwd.statusColor, this);
            }
        }

        //Sadece port açıkken basıldığından port açık/kapalı durumu kontrolü yok sanırım
        public void CloseCnn()
        {
            //portun açık/kapalı olmasına göre hem done status mesajı göster, hem koşul, hem menü ayarı gelsin
            
            if (rwd.Close())
            {
                // The UI updates go through uiDispatcher.Invoke, which runs them directly when the
                // caller is already on the UI thread.
                uiDispatcher.Invoke(new Action(() =>
                {
                    Metodlar.BaglantiGorunum(false, true, this);
                    if (!worker.IsBusy)
                    {
                        Metodlar.SorguGorunum(false, false, this);
                    }
                    Metodlar.StatusBarAlert(rwd.modbusStatus, rwd.statusColor, Brushes.LightGreen, this);
                    Metodlar.PortGorunum(Brushes.DarkRed, Brushes.LightCoral, this);
                }));
            }
            else
            {
                Metodlar.AlertGoster(rwd.modbusStatus, rwd.statusColor, this);
            }
        }

        /// <summary>
        /// Starts polling only when the worker is idle, passing the UI culture as the worker
        /// argument. The status update is queued with BeginInvoke.
        /// </summary>
        public void SorguBaslat()
        {
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync(System.Threading.Thread.CurrentThread.CurrentUICulture);
                uiDispatcher.BeginInvoke(new Action(() =>
                {
                    Metodlar.StatusBarAlert(rm.GetString("msgSorguBaslatildi", ci), Brushes.DarkGreen, Brushes.LightGreen, this);
                    Metodlar.SorguGorunum(true ,false , this);
                }));
            }
        }

        public void SorguDurdur()
        {
            if (worker.IsBusy)
            {
                // CancelAsync only sets CancellationPending. The loop sees it at its next check,
                // and worker_RunWorkerCompleted then shows the stopped message.
                worker.CancelAsync();
                uiDispatcher.BeginInvoke(new Action(() =>
                {
                    Metodlar.StatusBarAlert(rm.GetString("msgSorguDurduruluyor", ci), Brushes.DarkRed, Brushes.LightCoral, this);
                }));
            }
        }

        #endregion

        #region Events & Handlers

        //Handler : Timer ile StatusBar Resetleye
        public void TimerSorgu_Tick(object sender, EventArgs e)
        {
            // Starts polling once, then stops so the timer does not fire again.
            SorguBaslat();
            TimerSorgu.Stop();
        }

        public void TimerStatus_Tick(object sender, EventArgs e)
        {
            // Clears the status bar once, after the 5 s interval.
            Metodlar.StatusBarReset(this);
            TimerStatus.Stop();
        }

        public void TimerHata_Tick(object sender, EventArgs e)
        {
            Metodlar.StatusBarReset(this);
            TimerHata.Stop();
        }

        //Çarpı İle Kapattılığında programı sonlandır
        private void Klea_Closing(object sender, CancelEventArgs e)
        {
            // Same as Window_Closing: closing this window ends the application.
            System.Windows.Application.Current.Shutdown();
        }
        #endregion
    }
}
