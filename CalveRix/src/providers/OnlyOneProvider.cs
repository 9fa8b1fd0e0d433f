using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Threading;
using CalveRix;

namespace CalveRix.providers
{
    /// <summary>
    /// Single-instance guard. A named mutex detects a running copy. A named auto-reset event and
    /// the shared map "Arguments" pass a second copy's first argument to that copy; second copies
    /// take the mutex to write the map one at a time.
    /// </summary>
    internal static class OnlyOneProvider
    {
        private static Mutex mutex;

        public static string Argument;
        public static SynchronizationContext MainContext;

        public static bool IsRunning()
        {
            string[] args = Environment.GetCommandLineArgs();
            bool isNewInstance;
            EventWaitHandle _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "RENVAREL.Configurator.26061970");

            // Kept in a static field so the mutex lives as long as the process.
            mutex = new Mutex(false, @"RENVARELConfigurator", out isNewInstance);

            if (!isNewInstance)
            {
                if (args.Length > 1)
                {
                    char[] StringInArray = args[1].ToCharArray();

                    int YourCurrentProcessID = Process.GetCurrentProcess().Id;

                    // The running copy never takes the mutex. A copy killed while holding it leaves it
                    // abandoned, which hands it to the next copy.
                    try
                    {
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }

                    using (MemoryMappedFile mmfHandle = MemoryMappedFile.CreateOrOpen("Arguments", 4096))
                    using (MemoryMappedViewAccessor accessorDataWriter = mmfHandle.CreateViewAccessor())
                    {
                        // Layout: PID at 0, char count at 4, UTF-16 chars from 8. A 4096-byte map
                        // holds (4096 - 8) / 2 = 2044 chars.
                        accessorDataWriter.Write(0, YourCurrentProcessID);

                        accessorDataWriter.Write(4, StringInArray.Length);

                        accessorDataWriter.WriteArray(8, StringInArray, 0, StringInArray.Length);

                        _eventWaitHandle.Set();
                        // The sending copy blocks here, holding the mutex, until the running copy
                        // reads the map and kills it.
                        Thread.Sleep(Timeout.Infinite);
                    }
                }
                else
                {
                    return false;
                }
            }

            // executeOnlyOnce is false, so the callback runs on a pool thread every time the event
            // is set.
            ThreadPool.RegisterWaitForSingleObject(_eventWaitHandle, ReadMappedFile, null, Timeout.Infinite, false);

            if (args.Length > 1)
            {
                Argument = args[1];
            }
            return true;
        }

        static void ReadMappedFile(object data, bool timedOut)
        {
            using (MemoryMappedFile mmfHandle = MemoryMappedFile.OpenExisting("Arguments"))
            using (MemoryMappedViewAccessor accessorDataReader = mmfHandle.CreateViewAccessor())
            {
                int PID;
                accessorDataReader.Read(0, out PID);

                int readLength;
                accessorDataReader.Read(4, out readLength);

                // The count comes from another process, so it is bounded by capacity before
                // allocating.
                long maxLength = (accessorDataReader.Capacity - 8) / sizeof(char);
                if (readLength < 0 || readLength > maxLength)
                {
                    return;
                }

                char[] readArray = new char[readLength];
                accessorDataReader.ReadArray(8, readArray, 0, readLength);


                Argument = new string(readArray);


                // MainContext must be set before any second copy signals. Send blocks until the
                // handler returns, so the sender is killed only afterwards.
                MainContext.Send(_ =>
                {
                    EventHandlers.onBtnOpenClick?.Invoke(Argument, EventArgs.Empty);
                    
                }, null);

                Process current = Process.GetCurrentProcess();
                Process Proc;
                try
                {
                    Proc = Process.GetProcessById(PID);
                }
                catch (ArgumentException)
                {
                    current.Dispose();
                    return;
                }

                // The PID may have been reused, so only a different process with the same name is
                // killed.
                if (Proc.Id != current.Id && string.Equals(Proc.ProcessName, current.ProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    Proc.Kill();
                }
                Proc.Dispose();
                current.Dispose();
            }
        }
    }
}
