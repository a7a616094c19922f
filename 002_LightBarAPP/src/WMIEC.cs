using System;
using System.Management;

namespace LightBarAPP
{
    /// <summary>
    /// Reads and writes one byte of the embedded controller's RAM through the BIOS's WMI methods, and passes
    /// the BIOS's WMI event, whose "ULong" property carries the event code, to a handler.
    /// </summary>
    public static class WMIEC
    {
        private const string WMI_EC_CLASS_PATH = "root\\WMI:OEM_ECRAM";
        private const string WMI_READ_METHOD = "ReadECRAM";
        private const string WMI_WRITE_METHOD = "WriteECRAM";
        private const string WMI_EVENT_SCOPE = "root\\WMI";
        private const string WMI_EVENT_QUERY = "SELECT * FROM OEM_Event";

        private static ManagementEventWatcher s_Watcher;

        public static bool StartWMIReceiveEvent(EventArrivedEventHandler handler)
        {
            try
            {
                s_Watcher = new ManagementEventWatcher(WMI_EVENT_SCOPE, WMI_EVENT_QUERY);
                s_Watcher.EventArrived += handler;
                s_Watcher.Start();
                return true;
            }
            catch
            {
                s_Watcher = null;
                return false;
            }
        }

        public static void EndWMIRecieveEvent()
        {
            try
            {
                if (s_Watcher != null)
                {
                    s_Watcher.Stop();
                }
            }
            catch
            {
            }
            s_Watcher = null;
        }

        /// <summary>
        /// Puts the byte at address into data; false, with data untouched, when the BIOS can't be asked.
        /// </summary>
        public static bool WMIReadECRAM(ulong address, ref object data)
        {
            try
            {
                object[] args = { address, null };
                InvokeECMethod(WMI_READ_METHOD, args);
                data = args[1];
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool WMIWriteECRAM(ulong address, ulong value)
        {
            try
            {
                InvokeECMethod(WMI_WRITE_METHOD, new object[] { address, value });
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void InvokeECMethod(string method, object[] args)
        {
            using (ManagementClass ecClass = new ManagementClass(WMI_EC_CLASS_PATH))
            using (ManagementObjectCollection instances = ecClass.GetInstances())
            {
                foreach (ManagementObject instance in instances)
                {
                    instance.InvokeMethod(method, args);
                    return;
                }
            }
            throw new InvalidOperationException("No instance of " + WMI_EC_CLASS_PATH);
        }
    }
}
