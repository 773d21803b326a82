using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Launcher.Extension.Utils
{
    public static class RegistryExt
    {
        [DllImport("advapi32.dll", SetLastError = true)]
#pragma warning disable IDE1006 // Стили именования
        private static extern int RegQueryInfoKey(
#pragma warning restore IDE1006 // Стили именования
            UIntPtr hkey,
            out StringBuilder lpClass,
            ref uint lpcbClass,
            IntPtr lpReserved,
            out uint lpcSubKeys,
            out uint lpcbMaxSubKeyLen,
            out uint lpcbMaxClassLen,
            out uint lpcValues,
            out uint lpcbMaxValueNameLen,
            out uint lpcbMaxValueLen,
            out uint lpcbSecurityDescriptor,
            ref System.Runtime.InteropServices.FILETIME lpftLastWriteTime
            );

        [DllImport("advapi32.dll", SetLastError = true)]
#pragma warning disable IDE1006 // Стили именования
        private static extern int RegCloseKey(
#pragma warning restore IDE1006 // Стили именования
            UIntPtr hKey);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
#pragma warning disable IDE1006 // Стили именования
        private static extern int RegOpenKeyEx(
#pragma warning restore IDE1006 // Стили именования
            UIntPtr hKey,
            string subKey,
            int ulOptions,
            int samDesired,
            out UIntPtr hkResult);

        /// <summary>
        /// FILETIME is two 32-bit halves with the low half first. Copying it out and reading it
        /// back as one long gives the 100-ns count since 1601 that FromFileTime expects.
        /// </summary>
        private static DateTime ToDateTime(FILETIME ft)
        {
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                long[] longs = new long[1];
                intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(ft));
                Marshal.StructureToPtr(ft, intPtr, false);
                Marshal.Copy(intPtr, longs, 0, 1);
                // FromFileTime converts to local time, not UTC.
                return DateTime.FromFileTime(longs[0]);
            }
            finally
            {
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }
        }

        /// <summary>
        /// Returns the key's last write time in local time. Returns null when the key can't be
        /// opened, the query fails or anything throws. An opened handle is always closed in
        /// finally.
        /// </summary>
        public static DateTime? GetDateModified(RegistryHive registryHive, string path)
        {
            FILETIME lpftLastWriteTime = new FILETIME();
            uint lpcbClass = 0;
            StringBuilder lpClass;
            IntPtr lpReserved = new IntPtr();
            uint lpcSubKeys, lpcbMaxClassLen, lpcValues, lpcbMaxValueNameLen, lpcbMaxValueLen, securityDescriptor;
            UIntPtr hkResult = UIntPtr.Zero;
            try
            {
                // Casting works because RegistryHive values equal the predefined HKEY handles,
                // e.g. LocalMachine is 0x80000002. 0x20019 is KEY_READ. Any non-zero status, such
                // as a missing key or denied access, yields null.
                if (RegOpenKeyEx(new UIntPtr((uint)registryHive), path, 0, 0x20019, out hkResult) != 0)  //synchronize=1048576(0x100000), read=131097
                    return null;
                // Only the last-write time is used; every other output is discarded.
                if (RegQueryInfoKey(hkResult, out lpClass, ref lpcbClass, lpReserved, out lpcSubKeys, out _, out lpcbMaxClassLen, out lpcValues, out lpcbMaxValueNameLen, out lpcbMaxValueLen, out securityDescriptor, ref lpftLastWriteTime) != 0)
                    return null;
                return ToDateTime(lpftLastWriteTime);
            }
            catch (Exception) { return null; }
            finally
            {
                if (hkResult != UIntPtr.Zero)
                    RegCloseKey(hKey: hkResult);
            }
        }
    }
}
