/*
 * Checks that Metodlar's baud rate and parity conversions run both ways and follow the orders
 * listed here. The speeds are seven values from 1200 to 57600, and parity goes None, Odd, Even.
 * Index i and its value must map back to each other.
 */
using System.IO.Ports;
using Xunit;

namespace AlsaFen.Tests
{
    public class MetodlarTests
    {
        // Port penceresi, OpenCnn ve SaveChanges bu çevrimlere dayanır
        [Fact]
        public void IndeksVeDegerCevrimleri()
        {
            int[] hizlar = { 1200, 2400, 4800, 9600, 19200, 38400, 57600 };
            for (int i = 0; i < hizlar.Length; i++)
            {
                Assert.Equal(hizlar[i], Metodlar.indeksToBaudRate(i));
                Assert.Equal(i, Metodlar.baudRateToIndeks(hizlar[i]));
            }
            Parity[] pariteler = { Parity.None, Parity.Odd, Parity.Even };
            for (int i = 0; i < pariteler.Length; i++)
            {
                Assert.Equal(pariteler[i], Metodlar.indeksToParite(i));
                Assert.Equal(i, Metodlar.pariteToIndeks(pariteler[i]));
            }
        }
    }
}
