// Stand-in for the launcher maker's own Updater.exe, which InitilizationLauncher.CheckUpdate
// writes out from the Updater resource and runs as "version url processId". Updating a launcher is
// not rebuilt here: it says what it was asked to do and exits 0.
using System;

namespace Updater
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine($"Updater: version {args[0]}, address {args[1]}, process {args[2]}");
            return 0;
        }
    }
}
