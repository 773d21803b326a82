using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace Launcher.Extension.Utils
{
    public static class ComputerInfo
    {
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr GetModuleHandle(string lpModuleName);

        static string SandBoxie = "Sbi";

        /// <summary>
        /// Keys are the lowercased manufacturer and the raw model, and each value says which one it
        /// is. A key already present is skipped, so the first entry wins.
        /// </summary>
        public static Dictionary<string, string> Get()
        {
            // Completes the module name on the first call only; later calls see the full name and
            // leave it alone.
            if (SandBoxie == "Sbi")
                SandBoxie += "eDll.dll";

            Dictionary<string, string> computerInfo = new Dictionary<string, string>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
            {
                using (var items = searcher.Get())
                {
                    foreach (var item in items)
                    {
                        string manufacturer = item["Manufacturer"].ToString().ToLower();//производитель
                        string model = item["Model"].ToString();//модель

                        if (!computerInfo.ContainsKey(manufacturer))
                            computerInfo.Add(manufacturer, "Manufacturer");
                        if (!computerInfo.ContainsKey(model))
                            computerInfo.Add(model, "Model");
                    }
                }
            }
            // A non-zero handle means that module is loaded into this very process, and only then
            // is it added with the value Module.
            if (GetModuleHandle(SandBoxie) != System.IntPtr.Zero)
                computerInfo.Add(SandBoxie, "Module");
            return computerInfo;
        }
    }
}
