/*
 * Keeps a UPS on/off flag in the static UPSStatus field, loading it from and saving it to the
 * UPSStatus DWORD under the OEM\MyApp software key of the local machine hive. It also reports
 * power state by reading single bits of embedded-controller RAM through WMIEC. LoadUPSRegistry
 * should run before UPSStatus is relied on, since the field starts at 0 and only that method syncs
 * it from the registry; SetUPSRegistry writes back whatever the field holds. UPSSetAPHPMode does a
 * read-modify-write of bit 7 at the same address UPSGetHPMode reads. The remaining classes hold
 * only constants: status and enable values, and a height with fixed x positions for each slider
 * level.
 */
using System;
using Microsoft.Win32;
using System.Threading;

namespace LightBarAPP
{
    public static class UPS
    {
        /// <summary>
        /// After LoadUPSRegistry this holds MyDefine.enable or MyDefine.disable; SetUPSRegistry
        /// saves it without checking its range.
        /// </summary>
        public static int UPSStatus = 0;
        public static int UPSEnable = 0;

        public static void LoadUPSRegistry()
        {
            try {
                int reg_val;
                // The result is cast to int, so a value of another type throws and lands in the
                // catch below.
                reg_val = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", "UPSStatus", 0);
                // Any value other than 0 or 1, say 5, is reset to 0 in the registry and treated as
                // disabled, so UPSStatus only ever becomes 0 or 1 here.
                if (reg_val != (int)MyDefine.disable && reg_val != (int)MyDefine.enable) {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp", "UPSStatus", 0, RegistryValueKind.DWord);
                    reg_val = (int)MyDefine.disable;
                }
                UPSStatus = reg_val;
            }
            catch {
                // On any exception the value is rewritten as 0; this write sits outside a try, so
                // if it throws too, the exception reaches the caller.
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp", "UPSStatus", 0, RegistryValueKind.DWord);
                UPSStatus = (int)MyDefine.disable;
            }
                return;
        }

        public static void SetUPSRegistry()
        {
            try {
                // Exceptions are swallowed, so a failed save leaves the registry unchanged with no
                // sign to the caller.
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp", "UPSStatus", UPSStatus, RegistryValueKind.DWord);
            }
            catch {

            }
            return;
        }

        #region check battery
        public static bool UPSCheckPowerBat()
        {
            bool power_bat = false;
            object data = 0;

            WMIEC.WMIReadECRAM(0x768, ref data);
            // Masking with 0xFF and then 0x10 leaves only bit 4, so a byte of 0x3A gives true and
            // 0x2A gives false.
            if ((System.Convert.ToUInt64(data) & 0xFF & 0x10) == 0x10) {
                power_bat = true;
            }
            else {
                power_bat = false;
            }
            return power_bat;
        }
        #endregion

        #region check adapter
        public static bool UPSCheckACMode()
        {
            bool AC_mode = false;
            ulong reg;
            object data = 0;

            WMIEC.WMIReadECRAM(0x490, ref data);
            reg = (System.Convert.ToUInt64(data));

            // Only bit 0 survives, so reg is 0 or 1 and one of the two branches always runs.
            reg &= 0x0001;
            if (reg == 1) {
                AC_mode = true;
            }
            else if (reg == 0) {
                AC_mode = false;
            }
            return AC_mode;
        }
        #endregion

        #region check battery
        public static bool UPSCheckBatMode()
        {
            bool Bat_mode = false;
            ulong reg = 0;
            object data = 0;

            WMIEC.WMIReadECRAM(0x490, ref data);
            // Reads bit 2 of the same byte UPSCheckACMode tests bit 0 of, but through its own
            // separate read.
            reg = (System.Convert.ToUInt64(data) & 0x04);

            if (reg == 0x4)
            {
                Bat_mode = true;
            }
            else if (reg == 0)
            {
                Bat_mode = false;
            }
            return Bat_mode;
        }
        #endregion

        #region Get BIOS HP mode status
        public static bool UPSGetHPMode()
        {
            bool HP_Mode = false;
            object data = 0;

            WMIEC.WMIReadECRAM(0x476, ref data);
            // Bit 7 of the byte at 0x476 is the flag that UPSSetAPHPMode sets or clears.
            if ((System.Convert.ToUInt64(data) & 0x80) == 0x80)
            {
                HP_Mode = true;
            }
            else
            {
                HP_Mode = false;
            }
            return HP_Mode;
        }
        #endregion

        public static void UPSSetAPHPMode(bool Enable)
        {
            ulong reg;
            object data = 0;

            WMIEC.WMIReadECRAM(0x476, ref data);
            reg = (System.Convert.ToUInt64(data));
            // Bits 0 to 6 are kept as read and any bits above 7 are dropped before bit 7 is set
            // again below.
            reg &= 0x7F;    //bit7 is the HP mode control,0:disable
            if (Enable == true) {
                reg |= 0x80;    //bit7 is the HP mode control,0:disable
            }
            // The caller blocks for 500 ms, and the byte written is the one read before this
            // pause.
            Thread.Sleep(500);
            WMIEC.WMIWriteECRAM(0x476, reg);
            return;
        }
    }

    /// <summary>
    /// enable and disable are the only two values LoadUPSRegistry keeps for UPSStatus.
    /// </summary>
    public class MyDefine
    {
        public const int status_disable = -1;

        public const int status_on = 1;
        public const int status_off = 0;

        public const int enable = 1;
        public const int disable = 0;
    }

    /// <summary>
    /// The five levels sit 47 apart on x, from 128 to 316, all at height 300.
    /// </summary>
    public class brightness_ball_margin
    {
        public const double height = 300;

        public const double level0_x = 128;
        public const double level1_x = 175;
        public const double level2_x = 222;
        public const double level3_x = 269;
        public const double level4_x = 316;
    }

    /// <summary>
    /// Same x positions as brightness_ball_margin, at height 213 instead of 300.
    /// </summary>
    public class brightness_ball_margin2
    {
        public const double height = 213;

        public const double level0_x = 128;
        public const double level1_x = 175;
        public const double level2_x = 222;
        public const double level3_x = 269;
        public const double level4_x = 316;
    }

    /// <summary>
    /// Ten levels from 66 to 339, spaced 30 or 31 apart; the red, green and blue classes share
    /// these x values and differ only in height (117, 164, 208).
    /// </summary>
    public class red_ball_margin
    {
        public const double height = 117;

        public const double level0_x = 66;
        public const double level1_x = 97;
        public const double level2_x = 127;
        public const double level3_x = 157;
        public const double level4_x = 187;
        public const double level5_x = 218;
        public const double level6_x = 248;
        public const double level7_x = 278;
        public const double level8_x = 309;
        public const double level9_x = 339;
    }

    public class green_ball_margin
    {
        public const double height = 164;

        public const double level0_x = 66;
        public const double level1_x = 97;
        public const double level2_x = 127;
        public const double level3_x = 157;
        public const double level4_x = 187;
        public const double level5_x = 218;
        public const double level6_x = 248;
        public const double level7_x = 278;
        public const double level8_x = 309;
        public const double level9_x = 339;
    }

    public class blue_ball_margin
    {
        public const double height = 208;

        public const double level0_x = 66;
        public const double level1_x = 97;
        public const double level2_x = 127;
        public const double level3_x = 157;
        public const double level4_x = 187;
        public const double level5_x = 218;
        public const double level6_x = 248;
        public const double level7_x = 278;
        public const double level8_x = 309;
        public const double level9_x = 339;
    }

    /// <summary>
    /// Same ten x positions as the red, green and blue classes, at height 120.
    /// </summary>
    public class color_ball_margin
    {
        public const double height = 120;

        public const double level0_x = 66;
        public const double level1_x = 97;
        public const double level2_x = 127;
        public const double level3_x = 157;
        public const double level4_x = 187;
        public const double level5_x = 218;
        public const double level6_x = 248;
        public const double level7_x = 278;
        public const double level8_x = 309;
        public const double level9_x = 339;
    }
}
