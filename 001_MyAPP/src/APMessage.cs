/*
 * Holds constant window titles, message identifiers and command codes shared across the program.
 * Titles name windows, the WM_MSG_ values are message numbers, and the MSG_ values are command
 * codes. All are compile-time constants.
 */
namespace MyAPP
{
    internal static class APMessage
    {
        /// <summary>
        /// Titles compare as exact text, so a changed value no longer matches a window that still
        /// uses the old title.
        /// </summary>
        public const string WINDOW_NAME_MYAPPTRAY = "MyAPPTray";
        public const string WINDOW_NAME_MYAPP = "MyAPP";
        public const string WINDOW_NAME_MYCOLOR = "MyColor";
        public const string WINDOW_NAME_MYMACROKEY = "MyMacrokey";
        public const string WINDOW_NAME_MYFANBOOST = "MyFanBoost";
        public const string WINDOW_NAME_MYCOLOR2 = "MyColor2";
        public const string WINDOW_NAME_OSD = "OEMOSD";
        public const string WINDOW_NAME_MYLIGHTBAR = "MyLightBar";
        public const string WINDOW_NAME_MYLIGHTBAR1 = "LightBar";
        public const string WINDOW_NAME_MYLIGHTBAR2 = "ImageProjectionLight";

        /// <summary>
        /// Each message number must stay distinct from the others so a receiver can tell them
        /// apart.
        /// </summary>
        public const int WM_MSG_MYAPP = 0x5447;
        public const int WM_MSG_MYCOLOR2 = 0x5448;
        public const int WM_MSG_OSD = 0x4C9;

        /// <summary>
        /// Command codes are grouped by the high byte, 0x00 through 0x05. The low bytes 0x01 to
        /// 0x05 of each group hold open, close, show, hide and minimize.
        /// </summary>
        public const int MSG_MYAPP_AP_OPEN = 0x0001;
        public const int MSG_MYAPP_AP_CLOSE = 0x0002;
        public const int MSG_MYAPP_AP_SHOW = 0x0003;
        public const int MSG_MYAPP_AP_HIDE = 0x0004;
        public const int MSG_MYAPP_AP_MINIMIZE = 0x0005;
        /// <summary>
        /// Sits at low byte 0x20, apart from the window actions, and 0x0320 uses the same offset in
        /// its own group.
        /// </summary>
        public const int MSG_MYAPP_EVENT_WMI = 0x0020;

        public const int MSG_MYCOLOR_AP_OPEN = 0x0101;
        public const int MSG_MYCOLOR_AP_CLOSE = 0x0102;
        public const int MSG_MYCOLOR_AP_SHOW = 0x0103;
        public const int MSG_MYCOLOR_AP_HIDE = 0x0104;
        public const int MSG_MYCOLOR_AP_MINIMIZE = 0x0105;

        public const int MSG_MYMACROKEY_AP_OPEN = 0x0201;
        public const int MSG_MYMACROKEY_AP_CLOSE = 0x0202;
        public const int MSG_MYMACROKEY_AP_SHOW = 0x0203;
        public const int MSG_MYMACROKEY_AP_HIDE = 0x0204;
        public const int MSG_MYMACROKEY_AP_MINIMIZE = 0x0205;

        public const int MSG_MYFANBOOST_AP_OPEN = 0x0301;
        public const int MSG_MYFANBOOST_AP_CLOSE = 0x0302;
        public const int MSG_MYFANBOOST_AP_SHOW = 0x0303;
        public const int MSG_MYFANBOOST_AP_HIDE = 0x0304;
        public const int MSG_MYFANBOOST_AP_MINIMIZE = 0x0305;
        public const int MSG_MYFANBOOST_EVENT_POWER = 0x0320;

        public const int MSG_MYCOLOR2_AP_OPEN = 0x0401;
        public const int MSG_MYCOLOR2_AP_CLOSE = 0x0402;
        public const int MSG_MYCOLOR2_AP_SHOW = 0x0403;
        public const int MSG_MYCOLOR2_AP_HIDE = 0x0404;
        public const int MSG_MYCOLOR2_AP_MINIMIZE = 0x0405;
        /// <summary>
        /// Extra codes for this group continue right after minimize, at low bytes 0x06 and 0x07.
        /// </summary>
        public const int MSG_MYCOLOR2_AP_RGBUP = 0x0406;
        public const int MSG_MYCOLOR2_AP_RGBDOWN = 0x0407;

        public const int MSG_MYLIGHTBAR_AP_OPEN = 0x0501;
        public const int MSG_MYLIGHTBAR_AP_CLOSE = 0x0502;
        public const int MSG_MYLIGHTBAR_AP_SHOW = 0x0503;
        public const int MSG_MYLIGHTBAR_AP_HIDE = 0x0504;
        public const int MSG_MYLIGHTBAR_AP_MINIMIZE = 0x0505;

        /// <summary>
        /// These two further sets share the 0x05 group with the set above, so a new code there must
        /// avoid all fifteen values already taken.
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_OPEN = 0x0506;
        public const int MSG_MYLIGHTBAR1_AP_CLOSE = 0x0507;
        public const int MSG_MYLIGHTBAR1_AP_SHOW = 0x0508;
        public const int MSG_MYLIGHTBAR1_AP_HIDE = 0x0509;
        public const int MSG_MYLIGHTBAR1_AP_MINIMIZE = 0x0510;

        public const int MSG_MYLIGHTBAR2_AP_OPEN = 0x0511;
        public const int MSG_MYLIGHTBAR2_AP_CLOSE = 0x0512;
        public const int MSG_MYLIGHTBAR2_AP_SHOW = 0x0513;
        public const int MSG_MYLIGHTBAR2_AP_HIDE = 0x0514;
        public const int MSG_MYLIGHTBAR2_AP_MINIMIZE = 0x0515;
    }
}
