// Stand-in for OPOSScaleClass of the OPOS scale control object (OposScale_CCO). The real one
// talks to the scale through the vendor's OPOS service object; this one maps the logical device
// name to a TCP peer taken from the environment (OPOS_<name>=host:port, e.g.
// OPOS_unitScale=127.0.0.1:9102): it asks "W\r\n" and reads back the gross weight in grams
// (thousandths of a kilogram) as a line of digits, or sends "Z\r\n" (zero) and reads one line.
// No peer configured: Open returns OPOS_E_NOEXIST, as OPOS does for an unknown device.
using System;
using System.IO;
using System.Net.Sockets;

namespace OposScale_CCO
{
    public delegate void _IOPOSScaleEvents_StatusUpdateEventEventHandler(int Data);

    public class OPOSScaleClass
    {
        const int SCAL_SUE_STABLE_WEIGHT = 11, SCAL_SUE_WEIGHT_ZERO = 13;

        public event _IOPOSScaleEvents_StatusUpdateEventEventHandler StatusUpdateEvent;

        const int OPOS_SUCCESS = 0, OPOS_E_CLOSED = 101, OPOS_E_NOEXIST = 109, OPOS_E_NOTCLAIMED = 103,
            OPOS_E_DISABLED = 105, OPOS_E_TIMEOUT = 112, OPOS_E_FAILURE = 111;

        string endpoint;
        TcpClient client;
        StreamReader reader;
        StreamWriter writer;

        public bool DeviceEnabled { get; set; }
        public bool AsyncMode { get; set; }
        public bool ZeroValid { get; set; }
        public int StatusNotify { get; set; }
        public int ScaleLiveWeight { get; private set; }
        public int TareWeight { get; set; }

        public int Open(string deviceName)
        {
            endpoint = Environment.GetEnvironmentVariable("OPOS_" + deviceName);
            return string.IsNullOrEmpty(endpoint) ? OPOS_E_NOEXIST : OPOS_SUCCESS;
        }

        public int ClaimDevice(int timeout)
        {
            if (endpoint == null) return OPOS_E_CLOSED;
            try
            {
                string[] hp = endpoint.Split(':');
                client = new TcpClient();
                if (!client.ConnectAsync(hp[0], int.Parse(hp[1])).Wait(timeout)) return OPOS_E_TIMEOUT;
                client.ReceiveTimeout = timeout;
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                return OPOS_SUCCESS;
            }
            catch (Exception) { return OPOS_E_FAILURE; }
        }

        public int ReadWeight(out int weightData, int timeout)
        {
            weightData = 0;
            if (endpoint == null) return OPOS_E_CLOSED;
            if (client == null) return OPOS_E_NOTCLAIMED;
            if (!DeviceEnabled) return OPOS_E_DISABLED;
            try
            {
                writer.WriteLine("W");
                int grams;
                if (!int.TryParse(reader.ReadLine(), out grams)) return OPOS_E_FAILURE;
                weightData = grams - TareWeight;
                ScaleLiveWeight = weightData;
                if (StatusNotify == 2 && StatusUpdateEvent != null)
                    StatusUpdateEvent(weightData == 0 ? SCAL_SUE_WEIGHT_ZERO : SCAL_SUE_STABLE_WEIGHT);
                return OPOS_SUCCESS;
            }
            catch (IOException) { return OPOS_E_TIMEOUT; }
        }

        public int ZeroScale()
        {
            if (client == null) return OPOS_E_NOTCLAIMED;
            writer.WriteLine("Z");
            reader.ReadLine();
            return OPOS_SUCCESS;
        }

        public int ReleaseDevice()
        {
            if (client != null) client.Close();
            client = null;
            return OPOS_SUCCESS;
        }

        public int Close()
        {
            ReleaseDevice();
            endpoint = null;
            return OPOS_SUCCESS;
        }
    }
}
