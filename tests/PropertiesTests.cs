using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Xunit;

namespace AlsaFen.Tests
{
    public class PropertiesTests
    {
        static XmlNodeList Kayitlar(string kaynak)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(kaynak);
            return xml.SelectNodes("/monalyzer/record");
        }

        static List<XmlNode> Liste(XmlNodeList kayitlar, string bolum)
        {
            return kayitlar.Cast<XmlNode>()
                .Where(xn => xn["Bolum"].InnerText == bolum)
                .OrderBy(xn => xn["Sira"].InnerText, StringComparer.Ordinal)
                .ToList();
        }

        static List<string> Combolar(XmlNode xn, int adet)
        {
            return Enumerable.Range(0, adet)
                .Select(i => xn["Combo" + i + "_EN"].InnerText)
                .Where(s => s != "")
                .ToList();
        }

        static int PotSayisi(string kaynak, int girisTipi, int? potA)
        {
            return Kayitlar(kaynak).Cast<XmlNode>()
                .Where(xn => xn["GirisTipi"].InnerText == girisTipi.ToString())
                .Where(xn => potA == null || xn["PotA"].InnerText == potA.ToString())
                .Sum(xn => Combolar(xn, 10).Count);
        }

        [Fact]
        public void KaynakHaritasiKodaUyuyor()
        {
            XmlNodeList kayitlar = Kayitlar(Properties.Resources.kaynak_Welletec);
            List<XmlNode> liste1 = Liste(kayitlar, "lvTemelAyarlar1");
            List<XmlNode> liste2 = Liste(kayitlar, "lvTemelAyarlar2");

            Assert.Equal("float", liste1[Data.ListeSira.Liste1Sira_GirisDegeri]["Tip"].InnerText);
            Assert.Equal("combo", liste1[Data.ListeSira.Liste1Sira_GirisTipi]["Tip"].InnerText);
            Assert.Equal("option", liste1[Data.ListeSira.Liste1Sira_PotA]["Tip"].InnerText);
            Assert.Equal("option", liste1[Data.ListeSira.Liste1Sira_PotB]["Tip"].InnerText);
            Assert.Equal("option", liste1[Data.ListeSira.Liste1Sira_PotC]["Tip"].InnerText);
            Assert.Equal("combo", liste2[Data.ListeSira.Liste2Sira_BaudRate]["Tip"].InnerText);
            Assert.Equal("combo", liste2[Data.ListeSira.Liste2Sira_Parite]["Tip"].InnerText);
            Assert.Equal("integer", liste2[Data.ListeSira.Liste2Sira_KoleID]["Tip"].InnerText);

            List<string> baudlar = Combolar(liste2[Data.ListeSira.Liste2Sira_BaudRate], 14);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => Metodlar.indeksToBaudRate(i).ToString()), baudlar);
            Assert.Equal(3, Combolar(liste1[Data.ListeSira.Liste1Sira_GirisTipi], 14).Count);

            Assert.Equal(3, PotSayisi(Properties.Resources.kaynak_PotA, 0, null));
            Assert.Equal(3, PotSayisi(Properties.Resources.kaynak_PotA, 1, null));
            Assert.Equal(5, PotSayisi(Properties.Resources.kaynak_PotA, 2, null));
            foreach (int[] tipKod in new[] { new[] { 0, 0 }, new[] { 0, 3 }, new[] { 0, 7 }, new[] { 1, 0 }, new[] { 1, 3 }, new[] { 1, 7 },
                                             new[] { 2, 0 }, new[] { 2, 2 }, new[] { 2, 4 }, new[] { 2, 6 }, new[] { 2, 8 } })
            {
                Assert.Equal(10, PotSayisi(Properties.Resources.kaynak_PotB, tipKod[0], tipKod[1]));
                Assert.Equal(10, PotSayisi(Properties.Resources.kaynak_PotC, tipKod[0], tipKod[1]));
            }
        }
    }
}
