// Stand-in for the framework's System.Management (WMI), which Mono does not implement. It holds
// only the members that MachineIdentity calls, and reads the values from this machine's
// /proc/cpuinfo and /sys. A property that this machine does not show is null, as WMI gives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The one instance of the class on this machine; none for a class this stand-in does not know.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            var instances = new List<ManagementObject>();
            switch (path)
            {
                case "Win32_Processor":
                    instances.Add(new ManagementObject(new Dictionary<string, object>
                    {
                        { "Name", CpuInfo("model name") },
                        { "Manufacturer", CpuInfo("vendor_id") ?? CpuInfo("CPU implementer") },
                        { "MaxClockSpeed", MaxClockSpeed() },
                    }));
                    break;
                case "Win32_BIOS":
                    instances.Add(new ManagementObject(new Dictionary<string, object>
                    {
                        { "Manufacturer", Dmi("bios_vendor") },
                    }));
                    break;
                case "Win32_BaseBoard":
                    instances.Add(new ManagementObject(new Dictionary<string, object>
                    {
                        { "Manufacturer", Dmi("board_vendor") },
                        { "Name", Dmi("board_name") },
                        { "SerialNumber", Dmi("board_serial") },
                    }));
                    break;
            }
            return new ManagementObjectCollection(instances);
        }

        /// <summary>
        /// The value of the first "key : value" line of /proc/cpuinfo with this key.
        /// </summary>
        private static string CpuInfo(string key)
        {
            string text = ReadText("/proc/cpuinfo");
            if (text == null)
            {
                return null;
            }
            foreach (string line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim() == key)
                {
                    string value = line.Substring(colon + 1).Trim();
                    return value.Length > 0 ? value : null;
                }
            }
            return null;
        }

        /// <summary>
        /// The highest frequency of the first processor in MHz, as WMI gives it.
        /// </summary>
        private static object MaxClockSpeed()
        {
            string khz = ReadText("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");
            uint value;
            if (khz != null && uint.TryParse(khz.Trim(), out value))
            {
                return value / 1000;
            }
            return null;
        }

        private static string Dmi(string name)
        {
            string value = ReadText("/sys/class/dmi/id/" + name);
            return (value == null || value.Trim().Length == 0) ? null : value.Trim();
        }

        private static string ReadText(string file)
        {
            try
            {
                return File.ReadAllText(file);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return instances.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                properties.TryGetValue(propertyName, out value);
                return value;
            }
        }
    }
}
