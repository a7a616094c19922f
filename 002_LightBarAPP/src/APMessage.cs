namespace LightBarAPP
{
    /// <summary>
    /// Defines the <see cref="APMessage" />
    /// </summary>
    internal static class APMessage
    {
        #region Public Fields

        /// <summary>
        /// Defines the WINDOW_NAME_MYAPP
        /// </summary>
        public const string WINDOW_NAME_MYAPP = "MyAPP";

        /// <summary>
        /// Defines the WINDOW_NAME_MYAPPTRAY
        /// </summary>
        public const string WINDOW_NAME_MYAPPTRAY = "MyAPPTray";

        /// <summary>
        /// Defines the WINDOW_NAME_MYCOLOR
        /// </summary>
        public const string WINDOW_NAME_MYCOLOR = "MyColor";

        /// <summary>
        /// Defines the WINDOW_NAME_MYCOLOR2
        /// </summary>
        public const string WINDOW_NAME_MYCOLOR2 = "MyColor2";

        /// <summary>
        /// Defines the WINDOW_NAME_MYFANBOOST
        /// </summary>
        public const string WINDOW_NAME_MYFANBOOST = "MyFanBoost";

        /// <summary>
        /// Defines the WINDOW_NAME_MYMACROKEY
        /// </summary>
        public const string WINDOW_NAME_MYMACROKEY = "MyMacrokey";

        /// <summary>
        /// Defines the WINDOW_NAME_OSD
        /// </summary>
        public const string WINDOW_NAME_OSD = "OEMOSD";

        /// <summary>
        /// Defines the WM_MSG_MYAPP
        /// </summary>
        public const int WM_MSG_MYAPP = 0x5447;

        /// <summary>
        /// Defines the WM_MSG_MYCOLOR2
        /// </summary>
        public const int WM_MSG_MYCOLOR2 = 0x5448;

        /// <summary>
        /// Defines the WM_MSG_OSD
        /// </summary>
        public const int WM_MSG_OSD = 0x04C9;

        /// <summary>
        /// Defines the MSG_MYAPP_AP_OPEN
        /// </summary>
        public const int MSG_MYAPP_AP_OPEN = 0x0001;

        /// <summary>
        /// Defines the MSG_MYAPP_AP_CLOSE
        /// </summary>
        public const int MSG_MYAPP_AP_CLOSE = 0x0002;

        /// <summary>
        /// Defines the MSG_MYAPP_AP_SHOW
        /// </summary>
        public const int MSG_MYAPP_AP_SHOW = 0x0003;

        /// <summary>
        /// Defines the MSG_MYAPP_AP_HIDE
        /// </summary>
        public const int MSG_MYAPP_AP_HIDE = 0x0004;

        /// <summary>
        /// Defines the MSG_MYAPP_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYAPP_AP_MINIMIZE = 0x0005;

        /// <summary>
        /// Defines the MSG_MYAPP_EVENT_WMI
        /// </summary>
        public const int MSG_MYAPP_EVENT_WMI = 0x20;

        /// <summary>
        /// Defines the MSG_MYCOLOR_AP_OPEN
        /// </summary>
        public const int MSG_MYCOLOR_AP_OPEN = 0x0101;

        /// <summary>
        /// Defines the MSG_MYCOLOR_AP_CLOSE
        /// </summary>
        public const int MSG_MYCOLOR_AP_CLOSE = 0x0102;

        /// <summary>
        /// Defines the MSG_MYCOLOR_AP_SHOW
        /// </summary>
        public const int MSG_MYCOLOR_AP_SHOW = 0x0103;

        /// <summary>
        /// Defines the MSG_MYCOLOR_AP_HIDE
        /// </summary>
        public const int MSG_MYCOLOR_AP_HIDE = 0x0104;

        /// <summary>
        /// Defines the MSG_MYCOLOR_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYCOLOR_AP_MINIMIZE = 0x0105;

        /// <summary>
        /// Defines the MSG_MYMACROKEY_AP_OPEN
        /// </summary>
        public const int MSG_MYMACROKEY_AP_OPEN = 0x0201;

        /// <summary>
        /// Defines the MSG_MYMACROKEY_AP_CLOSE
        /// </summary>
        public const int MSG_MYMACROKEY_AP_CLOSE = 0x0202;

        /// <summary>
        /// Defines the MSG_MYMACROKEY_AP_SHOW
        /// </summary>
        public const int MSG_MYMACROKEY_AP_SHOW = 0x0203;

        /// <summary>
        /// Defines the MSG_MYMACROKEY_AP_HIDE
        /// </summary>
        public const int MSG_MYMACROKEY_AP_HIDE = 0x0204;

        /// <summary>
        /// Defines the MSG_MYMACROKEY_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYMACROKEY_AP_MINIMIZE = 0x0205;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_AP_OPEN
        /// </summary>
        public const int MSG_MYFANBOOST_AP_OPEN = 0x0301;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_AP_CLOSE
        /// </summary>
        public const int MSG_MYFANBOOST_AP_CLOSE = 0x0302;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_AP_SHOW
        /// </summary>
        public const int MSG_MYFANBOOST_AP_SHOW = 0x0303;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_AP_HIDE
        /// </summary>
        public const int MSG_MYFANBOOST_AP_HIDE = 0x0304;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYFANBOOST_AP_MINIMIZE = 0x0305;

        /// <summary>
        /// Defines the MSG_MYFANBOOST_EVENT_POWER
        /// </summary>
        public const int MSG_MYFANBOOST_EVENT_POWER = 0x0320;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_OPEN
        /// </summary>
        public const int MSG_MYCOLOR2_AP_OPEN = 0x0401;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_CLOSE
        /// </summary>
        public const int MSG_MYCOLOR2_AP_CLOSE = 0x0402;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_SHOW
        /// </summary>
        public const int MSG_MYCOLOR2_AP_SHOW = 0x0403;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_HIDE
        /// </summary>
        public const int MSG_MYCOLOR2_AP_HIDE = 0x0404;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYCOLOR2_AP_MINIMIZE = 0x0405;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_RGBUP
        /// </summary>
        public const int MSG_MYCOLOR2_AP_RGBUP = 0x0406;

        /// <summary>
        /// Defines the MSG_MYCOLOR2_AP_RGBDOWN
        /// </summary>
        public const int MSG_MYCOLOR2_AP_RGBDOWN = 0x0407;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR_AP_OPEN
        /// </summary>
        public const int MSG_MYLIGHTBAR_AP_OPEN = 0x0501;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR_AP_CLOSE
        /// </summary>
        public const int MSG_MYLIGHTBAR_AP_CLOSE = 0x0502;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR_AP_SHOW
        /// </summary>
        public const int MSG_MYLIGHTBAR_AP_SHOW = 0x0503;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR_AP_HIDE
        /// </summary>
        public const int MSG_MYLIGHTBAR_AP_HIDE = 0x0504;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYLIGHTBAR_AP_MINIMIZE = 0x0505;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR1_AP_OPEN
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_OPEN = 0x0506;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR1_AP_CLOSE
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_CLOSE = 0x0507;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR1_AP_SHOW
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_SHOW = 0x0508;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR1_AP_HIDE
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_HIDE = 0x0509;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR1_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYLIGHTBAR1_AP_MINIMIZE = 0x0510;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR2_AP_OPEN
        /// </summary>
        public const int MSG_MYLIGHTBAR2_AP_OPEN = 0x0511;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR2_AP_CLOSE
        /// </summary>
        public const int MSG_MYLIGHTBAR2_AP_CLOSE = 0x0512;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR2_AP_SHOW
        /// </summary>
        public const int MSG_MYLIGHTBAR2_AP_SHOW = 0x0513;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR2_AP_HIDE
        /// </summary>
        public const int MSG_MYLIGHTBAR2_AP_HIDE = 0x0514;

        /// <summary>
        /// Defines the MSG_MYLIGHTBAR2_AP_MINIMIZE
        /// </summary>
        public const int MSG_MYLIGHTBAR2_AP_MINIMIZE = 0x0515;
        #endregion
    }
}
