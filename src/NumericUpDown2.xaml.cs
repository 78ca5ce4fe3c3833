/*
 * Keeps a whole number in deger and mirrors it into txtDeger. The two buttons and typed digits all
 * go through the Value setter. That setter raises ValueChanged only when the number actually
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlsaFen
{
    /// <summary>
    /// Whole-number input with up/down buttons. It does not clamp to MinValue and MaxValue; the
    /// ValueChanged handler of the owner does.
    /// </summary>
    public partial class NumericUpDown2 : UserControl
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public event RoutedEventHandler ValueChanged;

        private int deger;
        public int Value
        {
            get { return deger; }
            set
            {
                // This check also ends a loop: setting Text fires TextChanged, which parses the
                // same number back into Value and stops here.
                if (deger == value) return;
                deger = value;
                txtDeger.Text = deger.ToString();
                ValueChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public NumericUpDown2()
        {
            InitializeComponent();
        }

        private void btnYukari_Click(object sender, RoutedEventArgs e)
        {
            Value++;
        }

        private void btnAsagi_Click(object sender, RoutedEventArgs e)
        {
            Value--;
        }

        // Sadece rakam girilebilir
        private void txtDeger_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each input is checked. A minus sign is refused, so typed
            // values are never negative, but the down button can still go below zero.
            e.Handled = !char.IsDigit(e.Text, 0);
        }

        private void txtDeger_TextChanged(object sender, TextChangedEventArgs e)
        {
            int girilen;
            // Text that does not parse, such as an empty box or a number too large for int, leaves
            // Value unchanged.
            if (int.TryParse(txtDeger.Text, out girilen)) Value = girilen;
        }
    }
}
