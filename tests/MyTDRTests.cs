using System;
using System.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace MyAPP.Tests
{
    /// <summary>
    /// MyTDR.exe started under Mono, as the README starts it, with the OEM service stand-in giving BIOS_TDR.
    /// </summary>
    public class MyTDRTests
    {
        private const string GRAPHICS_DRIVERS = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers";

        private static void RunMyTDRFrom(int storedTdrDelay, string biosTdr)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GRAPHICS_DRIVERS))
            {
                key.SetValue("TdrDelay", storedTdrDelay, RegistryValueKind.DWord);
            }
            ProcessStartInfo start = new ProcessStartInfo("mono", "MyTDR.exe") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            start.EnvironmentVariables["BIOS_TDR"] = biosTdr;
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static object ReadTdrDelay()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GRAPHICS_DRIVERS))
            {
                return key.GetValue("TdrDelay");
            }
        }

        [Fact]
        public void TdrFromTheBiosBecomesTdrDelay()
        {
            RunMyTDRFrom(7, "120");
            Assert.Equal(120, ReadTdrDelay());
        }

        [Fact]
        public void TdrOf255LeavesTdrDelayAsItWas()
        {
            RunMyTDRFrom(7, "255");
            Assert.Equal(7, ReadTdrDelay());
        }
    }
}
