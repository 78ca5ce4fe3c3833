/*
 * For Turkish and for English, checks that every key the sources request through a literal
 * GetString call has non-empty text. The keys are found by scanning the src folder that sits
 * beside this test file.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace AlsaFen.Tests
{
    public class DilTests
    {
        /// <summary>
        /// The compiler fills yol with this file's path at build time, so src is found from the
        /// source tree and not from the output folder.
        /// </summary>
        static string BuDosya([CallerFilePath] string yol = "") { return yol; }

        // Pencereler gibi: ResourceManager("AlsaFen.lang." + dil, Assembly.Load("AlsaFen"))
        [Theory]
        [InlineData("tr-TR")]
        [InlineData("en-US")]
        public void KaynaktakiHerAnahtarinMetniVar(string dil)
        {
            CultureInfo ci = new CultureInfo(dil);
            ResourceManager rm = new ResourceManager("AlsaFen.lang." + ci.TwoLetterISOLanguageName, Assembly.Load("AlsaFen"));

            string src = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(BuDosya()), "../src"));
            int sayi = 0;
            foreach (string dosya in Directory.GetFiles(src, "*.cs"))
            {
                // Only literal keys made of word characters are found; a key built at run time is
                // not checked.
                foreach (Match m in Regex.Matches(File.ReadAllText(dosya), "GetString\\(\"(\\w+)\""))
                {
                    string anahtar = m.Groups[1].Value;
                    Assert.False(string.IsNullOrEmpty(rm.GetString(anahtar, ci)), dil + ": " + anahtar);
                    sayi++;
                }
            }
            // Without this, a wrong src path would find no keys and the test would pass while
            // checking nothing.
            Assert.True(sayi > 50);
        }
    }
}
