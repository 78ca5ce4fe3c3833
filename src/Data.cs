/*
 * Groups ComboBox index constants, the supported baud rates, and static port and sorgu settings;
 * because these fields are static, every part of the program reads and assigns one shared copy
 * without needing an instance.
 */
using System.Windows.Controls;

namespace AlsaFen
{
    public struct Data
    {
        // ComboBox Indexleri
        public struct ListeSira
        {
            public const byte Liste1Sira_GirisDegeri = 0;
            /// <summary>
            /// No constant maps to index 1, so the Liste1 indices jump from 0 to 2.
            /// </summary>
            public const byte Liste1Sira_GirisTipi = 2;
            public const byte Liste1Sira_PotA = 3;
            public const byte Liste1Sira_PotB = 4;
            public const byte Liste1Sira_PotC = 5;

            public const byte Liste2Sira_BaudRate = 0;
            public const byte Liste2Sira_Parite = 1;
            public const byte Liste2Sira_KoleID = 2;
        }

        /// <summary>
        /// Each member's value is the rate itself, so casting baud_9600 to int gives 9600.
        /// </summary>
        public enum baudRateListe
        {
            baud_1200 = 1200,
            baud_2400 = 2400,
            baud_4800 = 4800,
            baud_9600 = 9600,
            baud_19200 = 19200,
            baud_38400 = 38400,
            baud_57600 = 57600,
        }

        public struct portSettings
        {
            public static string port;
            public static int baudRate;
            public static int parite;       // 0:NONE - 1:ODD - 2:EVEN
            public static byte slaveID;
            public static string deviceModel;
        }

        public struct sorguSettings
        {
            public static double sorguStep;
            public static bool sorguDurdur;
        }
    }
}
