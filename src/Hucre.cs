/*
 * Holds the data of one register-list row: text and number fields that are fixed when the row is
 * built, and fields with backing stores whose setters raise PropertyChanged with their own
 * property name. The plain auto-properties raise no event, so a binding to them does not see later
 * changes through this class. A row starts with an empty ComboListe, comboDeger 0, optAktif true
 * and editDeger -1.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace AlsaFen
{
    /// <summary>
    /// One row of the register lists. The shown members notify their bindings, since the polling
    /// thread changes them while the list shows them.
    /// </summary>
    public class Hucre : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes the name on to PropertyChanged, and does nothing while no handler is attached.
        /// Bindings match this string against the property name, so it must be spelled exactly as
        /// the property is.
        /// </summary>
        private void Degisti(string ad)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ad));
        }

        public string Adres { get; set; }
        public string Sira { get; set; }
        public string ReadWriteDurum { get; set; }                  // "RW" - "RO"
        public string BirimOzel { get; set; }
        public string AltLimit { get; set; }
        public string UstLimit { get; set; }
        public string UstLimitOzel { get; set; }

        public double doubleDeger { get; set; }                     // son okunan değer
        public double optDeger { get; set; }                       // option satırının cihaz kodu
        public double editDeger { get; set; } = -1;                 // -1: onaylanmış değer yok
        public bool ReadWrite { get; set; }                         // edit modda, sorgu atlar

        private string grup;
        public string Grup { get { return grup; } set { grup = value; Degisti("Grup"); } }

        private string tip;
        public string Tip { get { return tip; } set { tip = value; Degisti("Tip"); } }

        private string register;
        public string Register { get { return register; } set { register = value; Degisti("Register"); } }

        private string deger;
        public string Deger { get { return deger; } set { deger = value; Degisti("Deger"); } }

        private string birim;
        public string Birim { get { return birim; } set { birim = value; Degisti("Birim"); } }

        /// <summary>
        /// Starts as an empty list, so a row with no choices still gives its combo a source. Only
        /// replacing the whole list raises the event; adding items to the list in place does not.
        /// </summary>
        private List<string> comboListe = new List<string>();
        public List<string> ComboListe { get { return comboListe; } set { comboListe = value; Degisti("ComboListe"); } }

        private double comboDeger;
        public double ComboDeger { get { return comboDeger; } set { comboDeger = value; Degisti("ComboDeger"); } }

        private bool rwEdit;
        public bool rwEditDurum { get { return rwEdit; } set { rwEdit = value; Degisti("rwEditDurum"); } }

        /// <summary>
        /// Starts true, so every row is enabled until something sets optAktif to false.
        /// </summary>
        private bool aktif = true;
        public bool optAktif { get { return aktif; } set { aktif = value; Degisti("optAktif"); } }
    }
}
