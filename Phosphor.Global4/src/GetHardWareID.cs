/*
 * Builds a machine identifier by querying WMI for BIOS, processor, disk and network adapter
 * values, joining them into one string and returning Encrypt.Md532 of that string. Each query has
 * its own try with an empty catch, so a failing or missing value ends only that block, and the
 * later blocks still add to the string. The order of the blocks shapes the result. The processor
 * block assigns rather than appends, so when every query succeeds the string holds ProcessorId,
 * then the first disk serial twice, then the MAC of each IP-enabled adapter.
 */
using System;
using System.Management;
namespace Phosphor.Global4 {
    public class GetHardWareID {
        public GetHardWareID() { }
        public static string regencrypt() {
            string result = "";
                //BIOS序列号
                try {
                    ManagementClass mc;
                    mc = new ManagementClass("Win32_BIOS");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) {
                        // Only the first instance is read. A null SerialNumber throws at ToString,
                        // the catch swallows it, and result is left as it was.
                        result += mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                } catch {}
                //CPU序列号
                try {
                    ManagementClass mc;
                    mc = new ManagementClass("Win32_Processor");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) {
                        result = mo.Properties["ProcessorId"].Value.ToString();
                        break;
                    }
                    mc = new ManagementClass("Win32_PhysicalMedia");
                    moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) {
                        result += mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                } catch { }
                //硬盘序列号
                try {
                    ManagementClass mc;
                    mc = new ManagementClass("Win32_PhysicalMedia");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) {
                        result += mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                } catch { }
                //MAC号
                try {
                    ManagementClass mc;
                    mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) {
                        // No break here, so every IP-enabled adapter is appended, and enabling or
                        // disabling an adapter changes the final value.
                        if ((bool)mo["IPEnabled"]) {
                            result += mo["MacAddress"].ToString().Trim();
                        }
                    }
                } catch { }
            return Encrypt.Md532(result);
        }
    }
}
