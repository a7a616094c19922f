// Stand-in for System.Management on machines without WMI (Mono's own throws NotImplementedException).
// It plays the laptop's BIOS: one instance of root\WMI:OEM_ECRAM whose ReadECRAM and WriteECRAM methods
// read and write a byte of the embedded controller's RAM, which this assembly holds for its process.
// Event watchers start and stop, but no BIOS is here to raise an event.
// Only the members that WMIEC and the suite's windows call are here.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent { get; private set; }
    }

    public class PropertyData
    {
        public object Value { get; private set; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly PropertyDataCollection systemProperties = new PropertyDataCollection();

        public PropertyDataCollection SystemProperties
        {
            get { return systemProperties; }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private const int EC_RAM_SIZE = 0x10000;
        private static readonly byte[] s_ECRam = new byte[EC_RAM_SIZE];

        /// <summary>
        /// ReadECRAM(Address, out Data) and WriteECRAM(Address, Data) of the BIOS's OEM_ECRAM instance; the
        /// controller keeps the low byte of what is written.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            int address = checked((int)Convert.ToUInt64(args[0]));
            lock (s_ECRam)
            {
                switch (methodName)
                {
                    case "ReadECRAM":
                        args[1] = (ulong)s_ECRam[address];
                        return null;
                    case "WriteECRAM":
                        s_ECRam[address] = (byte)(Convert.ToUInt64(args[1]) & 0xFF);
                        return null;
                    default:
                        throw new ArgumentException("No method " + methodName);
                }
            }
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (string.Equals(path, "root\\WMI:OEM_ECRAM", StringComparison.OrdinalIgnoreCase) == false)
            {
                throw new ArgumentException("Not found: " + path);
            }
            return new ManagementObjectCollection(new ManagementObject());
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementBaseObject[] objects;

        internal ManagementObjectCollection(params ManagementBaseObject[] objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementEventWatcher
    {
        public ManagementEventWatcher(string scope, string query)
        {
        }

#pragma warning disable 67 // no BIOS here raises the event
        public event EventArrivedEventHandler EventArrived;
#pragma warning restore 67

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
