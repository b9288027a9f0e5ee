// Stand-in for Windows' WMI (System.Management), which Mono does not implement: only the members that
// GetHardWareID calls. It answers four classes from this machine's own facts (Linux /sys, /proc and
// System.Net.NetworkInformation); a fact the machine does not expose stays null, as a missing value on Windows.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management {
    public class ManagementClass {
        private readonly string path;

        public ManagementClass(string path) {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances() {
            List<ManagementObject> list = new List<ManagementObject>();
            switch (path) {
                case "Win32_BIOS":
                    list.Add(new ManagementObject("SerialNumber", Read("/sys/class/dmi/id/product_serial")));
                    break;
                case "Win32_Processor":
                    list.Add(new ManagementObject("ProcessorId", ProcessorId()));
                    break;
                case "Win32_PhysicalMedia":
                    foreach (string disk in Directory.GetDirectories("/sys/block")) {
                        string serial = Read(Path.Combine(disk, "device/serial")) ?? Read(Path.Combine(disk, "serial"));
                        if (serial != null) list.Add(new ManagementObject("SerialNumber", serial));
                    }
                    break;
                case "Win32_NetworkAdapterConfiguration":
                    foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
                        byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                        // Interfaces with no address or an all-zero address are left out, whereas
                        // WMI lists every adapter configuration and gives a null MACAddress where
                        // there is none.
                        if (mac.Length == 0 || mac.All(b => b == 0)) continue;
                        ManagementObject mo = new ManagementObject("MacAddress", string.Join(":", mac.Select(b => b.ToString("X2"))));
                        mo.Properties.Add("IPEnabled", ni.OperationalStatus == OperationalStatus.Up && ni.GetIPProperties().UnicastAddresses.Count > 0);
                        list.Add(mo);
                    }
                    break;
                default:
                    // An unknown class throws a plain Exception here, where System.Management
                    // throws a ManagementException.
                    throw new Exception("Invalid class " + path);
            }
            return new ManagementObjectCollection(list);
        }

        private static string Read(string file) {
            try {
                string text = File.ReadAllText(file).Trim();
                return text.Length == 0 ? null : text;
            } catch {
                return null;
            }
        }

        // The first processor's identity from /proc/cpuinfo: on x86 the CPUID feature bits (EDX) and signature
        // (EAX) as Windows shows them; on Arm the Main ID Register.
        private static string ProcessorId() {
            Dictionary<string, string> cpu = new Dictionary<string, string>();
            foreach (string line in (Read("/proc/cpuinfo") ?? "").Split('\n').TakeWhile(l => l.Trim().Length > 0)) {
                int colon = line.IndexOf(':');
                if (colon > 0) cpu[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (cpu.ContainsKey("cpu family")) {
                int family = int.Parse(cpu["cpu family"]), model = int.Parse(cpu["model"]), stepping = int.Parse(cpu["stepping"]);
                long eax = stepping | (model & 0xF) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | Math.Max(family - 15, 0) << 20;
                string[] edxbits = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                    "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
                string[] flags = cpu.ContainsKey("flags") ? cpu["flags"].Split(' ') : new string[0];
                long edx = 0;
                for (int i = 0; i < 32; i++) {
                    if (edxbits[i].Length > 0 && flags.Contains(edxbits[i])) edx |= 1L << i;
                }
                return edx.ToString("X8") + eax.ToString("X8");
            }
            if (cpu.ContainsKey("CPU implementer")) {
                Func<string, long> hex = key => Convert.ToInt64(cpu[key], cpu[key].StartsWith("0x") ? 16 : 10);
                return (hex("CPU implementer") << 24 | hex("CPU variant") << 20 | 0xFL << 16 | hex("CPU part") << 4 | hex("CPU revision")).ToString("X8");
            }
            return null;
        }
    }

    public class ManagementObjectCollection : IEnumerable {
        private readonly List<ManagementObject> list;

        internal ManagementObjectCollection(List<ManagementObject> list) {
            this.list = list;
        }

        public IEnumerator GetEnumerator() {
            return list.GetEnumerator();
        }
    }

    public class ManagementObject {
        public PropertyDataCollection Properties = new PropertyDataCollection();

        internal ManagementObject(string name, object value) {
            Properties.Add(name, value);
        }

        public object this[string name] {
            get { return Properties[name].Value; }
        }
    }

    public class PropertyDataCollection {
        /// <summary>
        /// Names are matched case-sensitively here, unlike WMI property names, and a missing name
        /// throws a plain Exception instead of a ManagementException.
        /// </summary>
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        internal void Add(string name, object value) {
            properties[name] = new PropertyData { Value = value };
        }

        public PropertyData this[string name] {
            get {
                if (!properties.ContainsKey(name)) throw new Exception("Not found " + name);
                return properties[name];
            }
        }
    }

    public class PropertyData {
        public object Value { get; internal set; }
    }
}
