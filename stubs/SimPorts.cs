// Stand-in helper (not from the product): the simulated USB bus shared by the stand-ins for
// the SetupAPI port listing (Win32DeviceMgmt.cs) and Usb.Events (UsbEvents/). The plugged-in
// dongles are the lines of the file "ports" in the folder named by DONGLE_SIM_DIR
// (default "stubs/dongle/bus", relative to the current directory), one port name a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace DongleSim
{
    internal static class SimPorts
    {
        public const string BusDescription = "STM32 Virtual ComPort";

        public static string PortsFile
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DONGLE_SIM_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine("stubs", "dongle", "bus");
                return Path.Combine(dir, "ports");
            }
        }

        // The port names listed now; a missing or unreadable file means no ports.
        public static List<string> Read()
        {
            List<string> ports = new List<string>();
            try
            {
                if (!File.Exists(PortsFile))
                    return ports;
                foreach (string line in File.ReadAllLines(PortsFile))
                {
                    string port = line.Trim();
                    if (port.Length > 0 && !ports.Contains(port))
                        ports.Add(port);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return ports;
        }

        public static string HardwareId(string port)
        {
            return "SIM\\DONGLE\\" + port;
        }
    }
}
