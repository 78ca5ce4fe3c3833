/*
 * Reads and writes device registers through the inherited Modbus send methods, joining pairs of
 * 16-bit words into 32-bit values kept as raw uints and as same-bit floats, and splitting 32-bit
 * values into two words to write. Every operation sets the inherited modbusStatus and statusColor
 * from the send result and returns it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlsaFen
{
    public class WelletecRWD : Modbus
    {
        public float[] floatRegisters;
        public uint[] intRegisters;

        public bool ReadDefaultSettings(byte SlaveID, ushort startAdres, byte recordCount)
        {
            // Results go to odd indices starting at 1, so these arrays are sized beyond
            // recordCount; each call replaces the previous arrays.
            floatRegisters = new float[recordCount * 2 + startAdres];
            intRegisters = new uint[recordCount * 2 + startAdres];
            ushort[] ReadData = new ushort[recordCount];
            byte[] bytes = new byte[4];
            uint[] okunanDegerler = new uint[recordCount + 1];
            int j = 1;
            int k = 1;
            var response = SendFc3_DefaultSettings(SlaveID, startAdres, recordCount, ref ReadData);
            if (response)
            {
                // Words are joined in pairs, high word first: with recordCount 4,
                // okunanDegerler[1] = R0<<16|R1 and okunanDegerler[2] = R2<<16|R3; index 0 is
                // never filled.
                for (int i = 0; i < recordCount; i += 2)
                {
                    okunanDegerler[j] = (((uint)ReadData[i]) << 16 | ReadData[i + 1]);
                    j++;
                }

                for (int i = 1; i < recordCount; i++)
                {
                    // GetBytes and ToSingle use the same machine byte order, so the float carries
                    // the uint's exact bit pattern, not its numeric value.
                    bytes = BitConverter.GetBytes(okunanDegerler[i]);
                    floatRegisters[k] = BitConverter.ToSingle(bytes, 0);
                    intRegisters[k] = okunanDegerler[i];
                    k = k + 2;
                }
                modbusStatus = "  Connected";
                statusColor = Brushes.DarkGreen;
                return true;
            }

            else
            {
                modbusStatus = "  Connection Failed";
                statusColor = Brushes.DarkRed;
                return false;
            }
        }
        public bool WriteRegisters(byte SlaveID, ushort setAdres, uint val)
        {
            ushort[] WriteData = new ushort[2];
            // The high word goes first, matching the order ReadDefaultSettings uses to join words.
            WriteData[0] = (ushort)(val >> 16);
            WriteData[1] = (ushort)val;
            var response = SendFc16(SlaveID, setAdres, 2, WriteData);
            if (response)
            {
                modbusStatus = "  Connected";
                statusColor = Brushes.DarkGreen;
                return true;
            }
            else
            {
                modbusStatus = "  Connection Failed";
                statusColor = Brushes.DarkRed;
                return false;
            }
        }

        public bool SaveSettingsAndReset(byte SlaveID)
        {
            ushort[] resetData = new ushort[2];
            resetData[0] = 0x0000;
            resetData[1] = 0x0064;
            var response = SendFc16(SlaveID, 0x0012, 2, resetData);
            if (response)
            {
                modbusStatus = "  Connected";
                statusColor = Brushes.DarkGreen;
                return true;
            }
            else
            {
                modbusStatus = "  Connection Failed";
                statusColor = Brushes.DarkRed;
                return false;
            }
        }

        /// <summary>
        /// Each table holds 2,000,000 four-byte elements, about 8 MB, allocated with every
        /// instance.
        /// </summary>
        public float[,] floatFileRegisters = new float[20000, 100];
        public uint[,] intFileRegisters = new uint[20000, 100];
    }
}
