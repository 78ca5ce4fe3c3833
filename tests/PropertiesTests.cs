/*
 * Loads the XML resources and checks that their layout matches the constants and conversions in
 * the code. It checks the row types at the Data.ListeSira positions, the baud rate choices against
 * Metodlar, and the number of pot choices per input type and device code. The helpers select
 * records, filter and order them by section, and count their filled combo texts.
 */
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
            // A record missing a field that the helpers read makes InnerText throw, which fails
            // the test.
            return xml.SelectNodes("/monalyzer/record");
        }

        static List<XmlNode> Liste(XmlNodeList kayitlar, string bolum)
        {
            // Sira is compared as text in ordinal order, so "10" sorts before "2". The ListeSira
            // positions must count rows in that order.
            return kayitlar.Cast<XmlNode>()
                .Where(xn => xn["Bolum"].InnerText == bolum)
                .OrderBy(xn => xn["Sira"].InnerText, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// Reads Combo0 through Combo(adet-1) in the given language and drops empty ones, so the
        /// count is the number of filled choices. Every field in that range must exist.
        /// </summary>
        static List<string> Combolar(XmlNode xn, int adet, string dil = "EN")
        {
            return Enumerable.Range(0, adet)
                .Select(i => xn["Combo" + i + "_" + dil].InnerText)
                .Where(s => s != "")
                .ToList();
        }

        /// <summary>
        /// Sums the filled choices over all records of one input type. When potA is given, only
        /// records with that code are counted; null counts every code.
        /// </summary>
        static int PotSayisi(string kaynak, int girisTipi, int? potA, string dil = "EN")
        {
            return Kayitlar(kaynak).Cast<XmlNode>()
                .Where(xn => xn["GirisTipi"].InnerText == girisTipi.ToString())
                .Where(xn => potA == null || xn["PotA"].InnerText == potA.ToString())
                .Sum(xn => Combolar(xn, 10, dil).Count);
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

            // Up to 14 fields are read, but exactly 7 must be filled, and index 0 to 6 must equal
            // the speeds Metodlar returns.
            List<string> baudlar = Combolar(liste2[Data.ListeSira.Liste2Sira_BaudRate], 14);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => Metodlar.indeksToBaudRate(i).ToString()), baudlar);
            Assert.Equal(3, Combolar(liste1[Data.ListeSira.Liste1Sira_GirisTipi], 14).Count);

            // In PotA, input types 0, 1 and 2 have 3, 3 and 5 choices in total.
            Assert.Equal(3, PotSayisi(Properties.Resources.kaynak_PotA, 0, null));
            Assert.Equal(3, PotSayisi(Properties.Resources.kaynak_PotA, 1, null));
            Assert.Equal(5, PotSayisi(Properties.Resources.kaynak_PotA, 2, null));
            // optDegerGetir accepts device codes 0-9 for every input type, so each (type, code)
            // pair must find exactly one ten-entry pot list in both languages.
            for (int tip = 0; tip <= 2; tip++)
            {
                for (int kod = 0; kod <= 9; kod++)
                {
                    foreach (string dil in new[] { "TR", "EN" })
                    {
                        Assert.Equal(10, PotSayisi(Properties.Resources.kaynak_PotB, tip, kod, dil));
                        Assert.Equal(10, PotSayisi(Properties.Resources.kaynak_PotC, tip, kod, dil));
                    }
                }
            }
        }
    }
}
