// Stand-in for the vendor library SdlSerialPort (ISdlinterface, SdlSP) that reads a PC scale on a
// serial port. The real wire protocol is the vendor's; this stand-in speaks a plain line protocol
// with the scale peer (stubs/ScaleSim): commands "A" (address), "R" (start sending), "Z" (zero),
// "T" (tare), "B" (cash box), each ending in CR LF; the scale answers "A<n>" to "A" and sends
// weight lines "<flags> <kg>", flags from S stable, Z zero, O overload, L below load, e.g.
// "SZ 0.000" or "S 1.250".
using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace SdlSerialPort
{
    public interface ISdlinterface
    {
        bool IsOpen { get; }
        bool Isstable { get; }
        bool IsZero { get; }
        bool Isload { get; }
        bool Isoverload { get; }
        bool IsZeroWarning { get; set; }
        decimal Weight { get; }
        void Open(string portName, int baudRate);
        void Close();
        bool Read2(ref ushort address);
        void StartRead();
        void SetZero();
        void SetTare();
        void SetOpenBox();
    }

    public class SdlSP : ISdlinterface
    {
        SerialPort port;
        Thread reader;

        public bool IsOpen { get { return port != null && port.IsOpen; } }
        public bool Isstable { get; private set; }
        public bool IsZero { get; private set; }
        public bool Isload { get; private set; }
        public bool Isoverload { get; private set; }
        public bool IsZeroWarning { get; set; }
        public decimal Weight { get; private set; }

        public void Open(string portName, int baudRate)
        {
            port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One) { NewLine = "\r\n", ReadTimeout = 1000 };
            port.Open();
        }

        public void Close()
        {
            if (port != null) port.Close();
        }

        public bool Read2(ref ushort address)
        {
            if (reader != null && reader.IsAlive) return false;
            port.WriteLine("A");
            string line = port.ReadLine().Trim();
            return line.StartsWith("A") && ushort.TryParse(line.Substring(1), out address);
        }

        public void StartRead()
        {
            port.WriteLine("R");
            if (reader != null && reader.IsAlive) return;
            reader = new Thread(ReadLoop) { IsBackground = true };
            reader.Start();
        }

        public void SetZero() { port.WriteLine("Z"); }
        public void SetTare() { port.WriteLine("T"); }
        public void SetOpenBox() { port.WriteLine("B"); }

        void ReadLoop()
        {
            while (IsOpen)
            {
                try { Parse(port.ReadLine()); }
                catch (TimeoutException) { }
                catch (Exception) { return; }
            }
        }

        /// <summary>Reads one weight line; lines in any other form are skipped.</summary>
        bool Parse(string line)
        {
            string[] parts = line.Trim().Split(' ');
            decimal kg;
            if (parts.Length != 2 || !decimal.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out kg)) return false;
            Isstable = parts[0].Contains("S");
            IsZero = parts[0].Contains("Z");
            Isload = parts[0].Contains("O");
            Isoverload = parts[0].Contains("L");
            Weight = kg;
            return true;
        }
    }
}
