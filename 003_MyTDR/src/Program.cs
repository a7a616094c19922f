/*
 * Reads a three-character decimal value from a native OEM service hook and stores it as the
 * TdrDelay DWORD under the local machine's GraphicsDrivers registry key. Exceptions are caught and
 * printed.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32; 
using LightBarAPP;

namespace MyTDR
{

    class Program
    {

        /// <summary>
        /// Sums the first len entries and subtracts the total from 255; for example {1, 2} gives
        /// 252.
        /// </summary>
        uint CalculateCS(UInt32[] data, UInt32 len)
        {
            UInt32 i;
            UInt32 cs = 0;
            for (i = 0; i < len; ++i)
            {
                cs += data[i];
            }
            return (255 - cs);
        }

        static void Main(string[] args)
        {
            try
            {
                string[] functionargv = { "OemServiceWinApp.exe", "OemTdr", "/GetTdr" };
                IntPtr data = Marshal.AllocHGlobal(3);
                NativeMethod.OemSvcHook(3, functionargv, data, 3);

                int len = 3;
                byte[] read = new byte[len];
                Marshal.Copy(data, read, 0, read.Length);
                Console.WriteLine("Raw Data {0}, {1}, {2}", read[0], read[1], read[2]);
                // Each byte is taken as an ASCII digit (48 is '0'), so bytes 49, 48, 48 become
                // 100.
                int tdr = (read[0] - 48) * 100 +
                             (read[1] - 48) * 10 +
                             (read[2] - 48);
                Console.WriteLine("Cal Data {0}", tdr);

                Marshal.FreeHGlobal(data);
                // Only values 1 through 254 are written; a result of 0 or 255 skips the registry
                // write.
                if (tdr <= 0 || tdr >= 255)
                    return;
                Utility.RegistryKeyWrite(RegistryHive.LocalMachine,
                    @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers\",
                    @"TdrDelay",
                    tdr, RegistryValueKind.DWord);

             }catch(Exception e)
            {
                Console.WriteLine("Get OemService Data Failed {0}", e.ToString());
            }
        }
    }
}
