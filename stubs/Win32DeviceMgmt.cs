// Stand-in for the SetupAPI COM port listing (Win32DeviceMgmt, not in the sources): lists the
// ports of the simulated bus, the lines of $DONGLE_SIM_DIR/ports (see SimPorts.cs).
using System.Collections.Generic;
using DongleSim;

namespace CalveRix
{
    public static class Win32DeviceMgmt
    {
        public class DeviceInfo
        {
            public string bus_description;
            public string description;
            public string hardwareID;
        }

        public static List<DeviceInfo> GetAllCOMPorts()
        {
            List<DeviceInfo> devices = new List<DeviceInfo>();
            foreach (string port in SimPorts.Read())
            {
                devices.Add(new DeviceInfo
                {
                    bus_description = SimPorts.BusDescription,
                    description = SimPorts.BusDescription + " (" + port + ")",
                    hardwareID = SimPorts.HardwareId(port)
                });
            }
            return devices;
        }
    }
}
