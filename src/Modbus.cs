/*
 * Talks Modbus RTU as master over one SerialPort. Open sets 8 data bits, one stop bit, and the
 * given speed, parity and timeouts. The read and write calls build a frame with BaslikYaz, then
 * hand it to MesajGonder. MesajGonder appends the CRC, sends the frame and reads the fixed-length
 * answer through Oku. It also checks the CRC, address and function before the caller checks its
 * own fields. Every call clears and reuses the same port buffers, so only one request may be in
 * flight at a time.
 */
using System;
using System.IO.Ports;
using System.Windows.Media;

namespace AlsaFen
{
    /// <summary>
    /// Modbus RTU master over the serial port. Each call leaves its result in modbusStatus and
    /// statusColor for the window to show.
    /// </summary>
    public class Modbus
    {
        public SerialPort sp = new SerialPort();
        public string modbusStatus;
        public Brush statusColor;

        public bool Open(string portName, int baudRate, Parity parity, int timeout)
        {
            // An open port is refused, not reconfigured, so new settings take effect only after
            // Close.
            if (sp.IsOpen)
            {
                modbusStatus = "  Port already open";
                statusColor = Brushes.DarkRed;
                return false;
            }
            try
            {
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.Parity = parity;
                sp.DataBits = 8;
                sp.StopBits = StopBits.One;
                sp.ReadTimeout = timeout;
                sp.WriteTimeout = timeout;
                sp.Open();
            }
            catch (Exception ex)
            {
                modbusStatus = "  Port could not be opened: " + ex.Message;
                statusColor = Brushes.DarkRed;
                return false;
            }
            modbusStatus = "  Port Opened";
            statusColor = Brushes.DarkGreen;
            return true;
        }

        public bool Close()
        {
            try
            {
                sp.Close();
            }
            catch (Exception ex)
            {
                modbusStatus = "  Port could not be closed: " + ex.Message;
                statusColor = Brushes.DarkRed;
                return false;
            }
            modbusStatus = "  Port Closed";
            statusColor = Brushes.DarkGreen;
            return true;
        }

        // Function 3: read holding registers into values[0..registers-1].
        public bool SendFc3_DefaultSettings(byte address, ushort start, ushort registers, ref ushort[] values)
        {
            // The request is 8 bytes: address, function, start and count, then two CRC bytes. The
            // answer is address, function, byte count, two bytes per register and the CRC. For 10
            // registers that is 5 + 20 = 25 bytes.
            byte[] mesaj = new byte[8];
            byte[] cevap = new byte[5 + 2 * registers];
            BaslikYaz(mesaj, address, 3, start, registers);
            if (!MesajGonder(mesaj, cevap, address, 3))
                return false;
            // The byte count must equal twice the registers asked for, which is 20 for 10
            // registers. On a mismatch the method fails before values is touched.
            if (cevap[2] != 2 * registers)
            {
                modbusStatus = "  Wrong answer";
                statusColor = Brushes.DarkRed;
                return false;
            }
            for (int i = 0; i < registers; i++)
            {
                // Each register arrives high byte first, so bytes 0x01, 0x2C give 0x012C = 300.
                // values must hold at least registers entries.
                values[i] = (ushort)(cevap[3 + 2 * i] << 8 | cevap[4 + 2 * i]);
            }
            modbusStatus = "  Read successful";
            statusColor = Brushes.DarkGreen;
            return true;
        }

        // Function 16: write multiple registers; the answer echoes address, function, start and count.
        public bool SendFc16(byte address, ushort start, ushort registers, ushort[] values)
        {
            // The frame is 6 header bytes, one byte count, two bytes per value and the CRC. For 2
            // values that is 9 + 4 = 13 bytes.
            byte[] mesaj = new byte[9 + 2 * registers];
            byte[] cevap = new byte[8];
            BaslikYaz(mesaj, address, 16, start, registers);
            mesaj[6] = (byte)(2 * registers);
            for (int i = 0; i < registers; i++)
            {
                mesaj[7 + 2 * i] = (byte)(values[i] >> 8);
                mesaj[8 + 2 * i] = (byte)values[i];
            }
            if (!MesajGonder(mesaj, cevap, address, 16))
                return false;
            // Bytes 2 to 5 of the answer must echo start and count from the request. The address
            // and function were already checked in MesajGonder.
            for (int i = 2; i < 6; i++)
            {
                if (cevap[i] != mesaj[i])
                {
                    modbusStatus = "  Wrong answer";
                    statusColor = Brushes.DarkRed;
                    return false;
                }
            }
            modbusStatus = "  Write successful";
            statusColor = Brushes.DarkGreen;
            return true;
        }

        /// <summary>
        /// Writes the six header bytes shared by both functions, with each 16-bit field high byte
        /// first. For example, start 0x0102 becomes 0x01, 0x02.
        /// </summary>
        private void BaslikYaz(byte[] mesaj, byte address, byte function, ushort start, ushort registers)
        {
            mesaj[0] = address;
            mesaj[1] = function;
            mesaj[2] = (byte)(start >> 8);
            mesaj[3] = (byte)start;
            mesaj[4] = (byte)(registers >> 8);
            mesaj[5] = (byte)registers;
        }

        /// <summary>
        /// Sends the request with its CRC and reads an answer of cevap.Length bytes. An exception
        /// reply (function with bit 7 set) ends the read after its five bytes. False, with a status,
        /// on a port error or timeout, a foreign address or function, or a bad CRC.
        /// </summary>
        private bool MesajGonder(byte[] mesaj, byte[] cevap, byte address, byte function)
        {
            // The CRC covers every byte except the last two and is stored low byte first, unlike
            // the data fields.
            ushort crc = CrcHesapla(mesaj, mesaj.Length - 2);
            mesaj[mesaj.Length - 2] = (byte)crc;
            mesaj[mesaj.Length - 1] = (byte)(crc >> 8);
            int uzunluk = cevap.Length;
            try
            {
                // Dropping leftover bytes keeps a late reply to an earlier request from being read
                // as the start of this one.
                sp.DiscardInBuffer();
                sp.DiscardOutBuffer();
                sp.Write(mesaj, 0, mesaj.Length);
                // Five bytes come first because an exception reply is exactly five long: address,
                // function, code and CRC. Asking for the full length then would only end by
                // timeout.
                Oku(cevap, 0, 5);
                // For an exception reply, the CRC is checked over those five bytes. The function
                // byte then differs from function because of bit 7, so the call ends with Wrong
                // answer.
                if ((cevap[1] & 0x80) != 0)
                    uzunluk = 5;
                else
                    Oku(cevap, 5, uzunluk - 5);
            }
            catch (Exception ex)
            {
                modbusStatus = "  No answer: " + ex.Message;
                statusColor = Brushes.DarkRed;
                return false;
            }
            crc = CrcHesapla(cevap, uzunluk - 2);
            if (cevap[uzunluk - 2] != (byte)crc || cevap[uzunluk - 1] != (byte)(crc >> 8))
            {
                modbusStatus = "  CRC error";
                statusColor = Brushes.DarkRed;
                return false;
            }
            if (cevap[0] != address || cevap[1] != function)
            {
                modbusStatus = "  Wrong answer";
                statusColor = Brushes.DarkRed;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read may return fewer bytes than asked, so this loops until adet bytes are in. A silent
        /// device ends the loop with the ReadTimeout exception, which MesajGonder catches.
        /// </summary>
        private void Oku(byte[] cevap, int basla, int adet)
        {
            int okunan = 0;
            while (okunan < adet)
            {
                okunan += sp.Read(cevap, basla + okunan, adet - okunan);
            }
        }

        // CRC-16/Modbus: initial 0xFFFF, reflected polynomial 0xA001.
        private ushort CrcHesapla(byte[] mesaj, int uzunluk)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < uzunluk; i++)
            {
                crc ^= mesaj[i];
                // Each byte is XORed into the low end, then shifted right eight times, XORing in
                // the polynomial whenever the bit shifted out is 1.
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }
    }
}
