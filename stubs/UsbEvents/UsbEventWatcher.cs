// Stand-in for the Usb.Events package (IUsbEventWatcher, UsbEventWatcher, UsbDevice): the watcher
// polls the simulated bus ($DONGLE_SIM_DIR/ports, see SimPorts.cs) every 500 ms on a background
// thread and raises UsbDeviceRemoved, on that thread, for each port line that disappears.
using System;
using System.Collections.Generic;
using System.Threading;
using DongleSim;

namespace Usb.Events
{
    public interface IUsbEventWatcher
    {
        event EventHandler<UsbDevice> UsbDeviceRemoved;
    }

    public class UsbDevice
    {
        public UsbDevice(string deviceSystemPath)
        {
            DeviceSystemPath = deviceSystemPath;
        }

        public string DeviceSystemPath { get; }
    }

    public class UsbEventWatcher : IUsbEventWatcher, IDisposable
    {
        private const int PollInterval = 500;

        private volatile bool disposed;
        private List<string> ports;

        public event EventHandler<UsbDevice> UsbDeviceRemoved;

        public UsbEventWatcher()
        {
            ports = SimPorts.Read();
            Thread thread = new Thread(Watch) { IsBackground = true, Name = "UsbEventWatcher" };
            thread.Start();
        }

        private void Watch()
        {
            while (!disposed)
            {
                Thread.Sleep(PollInterval);
                List<string> current = SimPorts.Read();
                foreach (string port in ports)
                {
                    if (!current.Contains(port) && !disposed)
                        UsbDeviceRemoved?.Invoke(this, new UsbDevice(SimPorts.HardwareId(port)));
                }
                ports = current;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
