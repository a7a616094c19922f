using System;
using LightBarAPP;
using Microsoft.Win32;
using Xunit;

namespace MyAPP.Tests
{
    /// <summary>
    /// UPS as MyAPP compiles it, on the stand-in's embedded controller and Mono's registry.
    /// </summary>
    public class UPSTests
    {
        private static byte ReadEC(ulong address)
        {
            object data = 0;
            Assert.True(WMIEC.WMIReadECRAM(address, ref data));
            return (byte)Convert.ToUInt64(data);
        }

        private static void StoreStatus(object status)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\OEM\MyApp"))
            {
                if (status == null)
                {
                    key.DeleteValue("UPSStatus", false);
                }
                else
                {
                    key.SetValue("UPSStatus", status, RegistryValueKind.DWord);
                }
            }
        }

        private static object ReadStoredStatus()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OEM\MyApp"))
            {
                return key.GetValue("UPSStatus");
            }
        }

        [Fact]
        public void UPSSetAPHPModeChangesOnlyBit7()
        {
            Assert.True(WMIEC.WMIWriteECRAM(0x476, 0x75));
            UPS.UPSSetAPHPMode(true);
            Assert.Equal(0xF5, ReadEC(0x476));
            UPS.UPSSetAPHPMode(false);
            Assert.Equal(0x75, ReadEC(0x476));
        }

        [Fact]
        public void PowerChecksReadTheirOwnBits()
        {
            WMIEC.WMIWriteECRAM(0x490, 0xFB);
            Assert.True(UPS.UPSCheckACMode());
            Assert.False(UPS.UPSCheckBatMode());
            WMIEC.WMIWriteECRAM(0x490, 0x04);
            Assert.False(UPS.UPSCheckACMode());
            Assert.True(UPS.UPSCheckBatMode());
            WMIEC.WMIWriteECRAM(0x768, 0xEF);
            Assert.False(UPS.UPSCheckPowerBat());
            WMIEC.WMIWriteECRAM(0x768, 0x10);
            Assert.True(UPS.UPSCheckPowerBat());
        }

        [Fact]
        public void LoadUPSRegistryTakesAnInvalidOrMissingStatusAsZero()
        {
            StoreStatus(5);
            UPS.UPSStatus = 1;
            UPS.LoadUPSRegistry();
            Assert.Equal(0, UPS.UPSStatus);
            Assert.Equal(0, ReadStoredStatus());

            StoreStatus(null);
            UPS.UPSStatus = 1;
            UPS.LoadUPSRegistry();
            Assert.Equal(0, UPS.UPSStatus);
        }

        [Fact]
        public void SetUPSRegistryKeepsUPSStatus()
        {
            StoreStatus(0);
            UPS.UPSStatus = 1;
            UPS.SetUPSRegistry();
            Assert.Equal(1, ReadStoredStatus());
            UPS.UPSStatus = 0;
            UPS.LoadUPSRegistry();
            Assert.Equal(1, UPS.UPSStatus);
        }
    }
}
