// RwdDevice: a plain stand-in for the transmitter, for trying AlsaFen without the device.
// It answers Modbus RTU functions 3 and 16 on a serial port from 22 holding registers
// (11 values of two registers each, high word first) and, when 100 is written to
// registers 18-19, takes its new baud rate, parity and slave ID and reopens the port.
// Usage: RwdDevice <port> [baud=9600] [parity N|O|E] [slaveID=1]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace RwdDevice
{
    static class Program
    {
        static readonly int[] BaudListe = { 1200, 2400, 4800, 9600, 19200, 38400, 57600 };
        static readonly Parity[] PariteListe = { Parity.None, Parity.Odd, Parity.Even };
        const int RegSayisi = 22;

        static ushort[] reg = new ushort[RegSayisi];
        static Stream akis;      // the port's bytes
        static SerialPort sp;    // null on a Mono pty
        static string portAdi;
        static byte kimlik; // slave ID

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: RwdDevice <port> [baud=9600] [parity N|O|E] [slaveID=1]");
                return 1;
            }
            int baud = args.Length > 1 ? int.Parse(args[1]) : 9600;
            int parite = args.Length > 2 ? "NOE".IndexOf(char.ToUpper(args[2][0])) : 0;
            kimlik = args.Length > 3 ? byte.Parse(args[3]) : (byte)1;
            if (Array.IndexOf(BaudListe, baud) < 0 || parite < 0)
            {
                Console.WriteLine("Baud must be one of 1200..57600, parity N, O or E.");
                return 1;
            }

            DegerYaz(0, FloatBit(12.5f));          // measured input value
            DegerYaz(2, FloatBit(0.0125f));        // input signal (V)
            DegerYaz(4, 0);                        // input type
            DegerYaz(6, 0);                        // input device code
            DegerYaz(8, 0);                        // pot A
            DegerYaz(10, 0);                       // pot B
            DegerYaz(12, FloatBit(1.0f));          // filter time
            DegerYaz(14, (uint)Array.IndexOf(BaudListe, baud));
            DegerYaz(16, (uint)parite);
            DegerYaz(18, 0);                       // save-and-reset command
            DegerYaz(20, kimlik);

            try
            {
                PortAc(args[0], baud, PariteListe[parite]);
                Dinle();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.WriteLine("Port error: " + ex.Message);
                return 2;
            }
            return 0;
        }

        // Reads forever and answers each complete frame.
        static void Dinle()
        {
            var tampon = new List<byte>();
            byte[] okunan = new byte[256];
            DateTime sonBayt = DateTime.Now;
            while (true)
            {
                int n = akis.Read(okunan, 0, okunan.Length);
                if (n <= 0) { System.Threading.Thread.Sleep(50); continue; }
                // A silence of over 100 ms ends whatever partial frame there was.
                if ((DateTime.Now - sonBayt).TotalMilliseconds > 100) tampon.Clear();
                sonBayt = DateTime.Now;
                for (int i = 0; i < n; i++) tampon.Add(okunan[i]);

                // Cut frames by the length their function code implies.
                while (tampon.Count >= 8)
                {
                    int boy;
                    if (tampon[1] == 3) boy = 8;
                    else if (tampon[1] == 16) boy = 9 + tampon[6];
                    else { tampon.Clear(); break; } // unknown function: drop it
                    if (tampon.Count < boy) break;
                    byte[] cerceve = tampon.GetRange(0, boy).ToArray();
                    tampon.RemoveRange(0, boy);
                    Isle(cerceve);
                }
            }
        }

        static void PortAc(string ad, int baud, Parity parite)
        {
            portAdi = ad;
            if (Type.GetType("Mono.Runtime") != null && ad.StartsWith("/dev/pts/"))
            {
                // Mono's SerialPort.Open sets DTR with an ioctl that a pty refuses, so a pty is
                // opened as a plain file (a pty has no real baud rate or parity anyway).
                akis = new FileStream(ad, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }
            else
            {
                sp = new SerialPort(ad, baud, parite, 8, StopBits.One);
                sp.Open();
                akis = sp.BaseStream;
            }
            Console.WriteLine("Listening on {0} {1} {2} 8-1, slave ID {3}", ad, baud, parite, kimlik);
        }

        static void Isle(byte[] f)
        {
            ushort crc = Crc(f, f.Length - 2);
            if (f[f.Length - 2] != (byte)crc || f[f.Length - 1] != (byte)(crc >> 8))
            {
                Console.WriteLine("Bad CRC, ignored: " + BitConverter.ToString(f));
                return;
            }
            if (f[0] != kimlik)
            {
                Console.WriteLine("Frame for ID {0}, not me ({1}), ignored", f[0], kimlik);
                return;
            }
            int bas = f[2] << 8 | f[3], adet = f[4] << 8 | f[5];
            Console.WriteLine("Request: function {0}, start {1}, count {2}", f[1], bas, adet);
            if (adet < 1 || bas + adet > RegSayisi || (f[1] == 16 && f[6] != 2 * adet))
            {
                Gonder(new byte[] { kimlik, (byte)(f[1] | 0x80), 2 });
                return;
            }
            if (f[1] == 3)
            {
                byte[] c = new byte[3 + 2 * adet];
                c[0] = kimlik; c[1] = 3; c[2] = (byte)(2 * adet);
                for (int i = 0; i < adet; i++)
                {
                    c[3 + 2 * i] = (byte)(reg[bas + i] >> 8);
                    c[4 + 2 * i] = (byte)reg[bas + i];
                }
                Gonder(c);
                return;
            }
            for (int i = 0; i < adet; i++)
                reg[bas + i] = (ushort)(f[7 + 2 * i] << 8 | f[8 + 2 * i]);
            Gonder(new byte[] { kimlik, 16, f[2], f[3], f[4], f[5] });
            if (DegerOku(18) == 100)
                Sifirla();
        }

        // Save-and-reset: take baud, parity and ID from the store and reopen the port.
        static void Sifirla()
        {
            DegerYaz(18, 0);
            uint b = DegerOku(14), p = DegerOku(16), id = DegerOku(20);
            if (b >= BaudListe.Length || p >= PariteListe.Length || id < 1 || id > 247)
            {
                Console.WriteLine("Reset: bad settings (baud {0}, parity {1}, ID {2}), kept the old ones", b, p, id);
                return;
            }
            System.Threading.Thread.Sleep(100); // let the echo leave first (8 bytes take 67 ms at 1200 baud)
            akis.Close();
            if (sp != null) sp.Close();
            kimlik = (byte)id;
            Console.WriteLine("Reset: reopening the port");
            PortAc(portAdi, BaudListe[b], PariteListe[p]);
        }

        static void Gonder(byte[] govde)
        {
            byte[] c = new byte[govde.Length + 2];
            govde.CopyTo(c, 0);
            ushort crc = Crc(c, govde.Length);
            c[c.Length - 2] = (byte)crc;
            c[c.Length - 1] = (byte)(crc >> 8);
            akis.Write(c, 0, c.Length);
            akis.Flush();
        }

        static void DegerYaz(int r, uint v) { reg[r] = (ushort)(v >> 16); reg[r + 1] = (ushort)v; }
        static uint DegerOku(int r) { return (uint)reg[r] << 16 | reg[r + 1]; }
        static uint FloatBit(float f) { return BitConverter.ToUInt32(BitConverter.GetBytes(f), 0); }

        // CRC-16/Modbus: init 0xFFFF, reflected polynomial 0xA001, sent low byte first.
        static ushort Crc(byte[] b, int n)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < n; i++)
            {
                crc ^= b[i];
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
