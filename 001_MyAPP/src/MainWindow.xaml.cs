/*
 * Drives a borderless main window that reads feature flags and current device state at startup,
 * arranges and enables its feature buttons to match, and turns clicks into either a launched or
 * signalled helper program or a write through WMIEC. The constructor starts WMI event listening,
 * builds the XAML tree, loads the logo and language resources, then calls
 * InitializeMyAPPComponent, which fills the static fields from the registry and one or two bytes
 * read through WMIEC and sets the win-lock, light bar and UPS images from them. WMI events, power
 * resume and button clicks later update the same static status fields. Those fields use -1 for
 * unsupported, 0 for off and 1 for on. UPS toggle state lives in the UPS class and is redrawn by
 * UPSUpdateLayout after every change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32;
using MyAPP;
using System.Management;
using LightBarAPP;

namespace MyAPP
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Member
        /// <summary>
        /// Project selector read from the registry: 1 and 2 choose the projection-light texts and
        /// helper window, 3 chooses the light bar ones, and any other value shows the light bar
        /// text without a settings link.
        /// </summary>
        static int m_ProjectID = 0;

        /// <summary>
        /// Feature flags hold the values read from the registry; the code only compares them with
        /// 1, so any other value counts as unsupported. The initial values here match the fallback
        /// set used when a registry read throws.
        /// </summary>
        static int SuppoortRGBKeyboard = 0;
        static int SupportMacroKey = 0;
        static int SupportFanboost = 1;
        static int SupportWinKey = 1;
        static int SupportLightbar = 0;
        /// <summary>
        /// 0xFF is a sentinel meaning the light bar is driven through bit 1 of Status_Byte and
        /// offset 0x0767; any other value switches to the byte at offset 0x0748 and enables the
        /// settings link.
        /// </summary>
        static int SupportRGBLB = 0xFF;
        /// <summary>
        /// Gates the handling of WMI scan code 171, so UPS state is only re-checked at runtime when
        /// this was set during initialization.
        /// </summary>
        static bool SupportPwrBat = false;

        /// <summary>
        /// Cached copy of the byte at 0x0768: bit 0 gives the win-lock state and bit 1 the light
        /// bar state; it is set to 0 when the read fails, which shows both as off.
        /// </summary>
        static byte Status_Byte = 0;
        /// <summary>
        /// Cached copy of the byte at 0x0748, read only when SupportRGBLB is not 0xFF; bit 2 set
        /// means the RGB light bar is off.
        /// </summary>
        static byte RGBBLStatus_Byte = 0;


        /// <summary>
        /// Tri-state UI flags: -1 marks the feature unsupported so click handlers return early, 0
        /// is off and 1 is on.
        /// </summary>
        static int WinLockStatus = -1;
        static int LightBarStatus = -1;
        static int RGBBLStatus = -1;

        /// <summary>
        /// Chooses which color helper MyColorBtn_Click opens; this file only ever assigns 1
        /// (MyColor) or 4 (MyColor2).
        /// </summary>
        static int RGBKeyboardType = 0;
        /// <summary>
        /// Multiplier that widens and shifts the button captions in InitializeMainGridButtonMargin;
        /// with its value 0, every caption keeps a left offset of 0 and a width of 120.
        /// </summary>
        static int text_tune_ratio = 0;
        #endregion

        #region private function

        /// <summary>
        /// Loads the language resource dictionary for the LCID stored in the registry, enlarges or
        /// shrinks some caption fonts for languages with longer texts, and sets the customized
        /// title. It touches named controls, so it has to run after InitializeComponent.
        /// </summary>
        private void SetLanguageDictionary()
        {
            // Reset before layout so InitializeMainGridButtonMargin, which runs later, sees a
            // known ratio.
            text_tune_ratio = 0;
            int language_id = 1033;
            string language_name = "en-US";
            ResourceDictionary dict = new ResourceDictionary();

            try
            {
                // If the value is missing or not an int, the exception is swallowed and the 1033
                // (en-US) default stays.
                language_id = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", "LCID", 1033);
            }
            catch
            {
            }

            // Cases are Windows LCIDs. Example: 0x80a and 0xc0a both load es-ES.xaml, and any
            // unlisted LCID falls back to en-US.
            switch (language_id)
            {
                case 0x407:
                    dict.Source = new Uri("..\\Language\\de-DE.xaml", UriKind.Relative);
                    language_name = "de-DE";
                    break;
                case 0x409:
                    dict.Source = new Uri("..\\Language\\en-US.xaml", UriKind.Relative);
                    language_name = "en-US";
                    break;
                case 0x40e:
                    dict.Source = new Uri("..\\Language\\hu-HU.xaml", UriKind.Relative);
                    language_name = "hu-HU";
                    // Font sizes are only set in some cases, so the other languages keep whatever
                    // sizes the XAML defines.
                    TextMyColor.FontSize = 14;
                    TextMacroKey.FontSize = 10;
                    TextFanTool.FontSize = 12;
                    break;
                case 0x410:
                    dict.Source = new Uri("..\\Language\\it-IT.xaml", UriKind.Relative);
                    language_name = "it-IT";
                    break;
                case 0x411:
                    dict.Source = new Uri("..\\Language\\ja-JP.xaml", UriKind.Relative);
                    language_name = "ja-JP";
                    break;
                case 0x416:
                    dict.Source = new Uri("..\\Language\\pt-BR.xaml", UriKind.Relative);
                    language_name = "pt-BR";
                    TextMyColor.FontSize = 10;
                    TextMacroKey.FontSize = 10;
                    TextFanTool.FontSize = 10;
                    break;
                case 0x41f:
                    dict.Source = new Uri("..\\Language\\tr-TR.xaml", UriKind.Relative);
                    language_name = "tr-TR";
                    TextMyColor.FontSize = 12;
                    TextMacroKey.FontSize = 12;
                    TextFanTool.FontSize = 12;
                    TextLock.FontSize = 14;
                    TextLightBar.FontSize = 14;
                    TextProjectionLight.FontSize = 14;
                    TextUPS.FontSize = 14;
                    TextUPSDescription.FontSize = 9;
                    break;
                case 0x80c:
                    dict.Source = new Uri("..\\Language\\fr-BE.xaml", UriKind.Relative);
                    language_name = "fr-BE";
                    break;
                case 0x804:
                    dict.Source = new Uri("..\\Language\\zh-CN.xaml", UriKind.Relative);
                    language_name = "zh-CN";
                    break;
                case 0x813:
                    dict.Source = new Uri("..\\Language\\nl-BE.xaml", UriKind.Relative);
                    language_name = "nl-BE";
                    break;
                case 0x80a:
                case 0xc0a:
                    dict.Source = new Uri("..\\Language\\es-ES.xaml", UriKind.Relative);
                    language_name = "es-ES";
                    TextMyColor.FontSize = 14;
                    TextMacroKey.FontSize = 10;
                    TextFanTool.FontSize = 12;
                    TextLightBar.FontSize = 14;
                    TextProjectionLight.FontSize = 12;
                    break;
                default:
                    dict.Source = new Uri("..\\Language\\en-US.xaml", UriKind.Relative);
                    language_name = "en-US";
                    break;
            }
            // Merging into the window's own resources makes the language strings available to the
            // XAML bindings and to FindResource calls on this window.
            this.Resources.MergedDictionaries.Add(dict);

            try
            {
                string regname = "Title_" + language_name;
                // The registry value name depends on the chosen culture, for example Title_de-DE
                // for LCID 0x407. If the value is null, null + " " yields a single space; if the
                // read throws, the title text is left unchanged.
                string Curr_GroupName = (string)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", regname, null);

                //add " " between title string
                Text_CustomizeName.Text = Curr_GroupName + " ";
            }
            catch
            {

            }
        }

        /// <summary>
        /// Positions up to three feature buttons and their captions on fixed x-coordinates, then
        /// shows or hides each pair. Each caption sits 13 pixels left of its button and is 120
        /// wide, so that it is centred under the button.
        /// </summary>
        private void InitializeMainGridButtonMargin(bool bMyColor, bool bMyMacro, bool bMyFanboost)
        {
            // Encodes the three flags as a bitmask: MyColor 1, macro 2, fan boost 4. Example:
            // macro off and fan boost on gives 1 + 0 + 4 = 5, which places MyColor at x 153 and
            // the fan tool at x 353.
            int button_num = ((bMyColor) ? 1 : 0) + ((bMyMacro) ? 2 : 0) + ((bMyFanboost) ? 4 : 0);
            int text_left = text_tune_ratio * 10;
            int text_width = text_tune_ratio * 20;

            switch(button_num)
            {
                case 0:
                    // Only reachable when all three flags are false; InitializeMyAPPComponent
                    // always passes true for MyColor, so from there button_num is always odd.
                    TextError.Visibility = Visibility.Visible;
                    break;
                case 1:                     //Only MyColor
                    MyColorBtn.Margin = new Thickness(253, 85, 0, 0);
                    TextMyColor.Margin = new Thickness(240 - text_left, 200, 0, 0);
                    TextMyColor.Width = 120 + text_width;
                    break;
                case 2:                    //Only MyMacro
                    MacroKeyBtn.Margin = new Thickness(253, 85, 0, 0);
                    TextMacroKey.Margin = new Thickness(240 - text_left, 200, 0, 0);
                    TextMacroKey.Width = 120 + text_width;
                    break;
                case 3:                    //MyColor and MyMacro
                    MyColorBtn.Margin = new Thickness(153, 85, 0, 0);
                    TextMyColor.Margin = new Thickness(140 - text_left, 200, 0, 0);
                    TextMyColor.Width = 120 + text_width;
                    MacroKeyBtn.Margin = new Thickness(353, 85, 0, 0);
                    TextMacroKey.Margin = new Thickness(340 - text_tune_ratio * 10, 200, 0, 0);
                    TextMacroKey.Width = 120 + text_width;
                    break;
                case 4:                    //Only MyFanboost
                    FanToolBtn.Margin = new Thickness(253, 85, 0, 0);
                    TextFanTool.Margin = new Thickness(240 - text_left, 200, 0, 0);
                    TextFanTool.Width = 120 + text_width;
                    break;
                case 5:                    //MyColor and MyFanboost
                    MyColorBtn.Margin = new Thickness(153, 85, 0, 0);
                    TextMyColor.Margin = new Thickness(140 - text_left, 200, 0, 0);
                    TextMyColor.Width = 120 + text_width;
                    FanToolBtn.Margin = new Thickness(353, 85, 0, 0);
                    TextFanTool.Margin = new Thickness(340 - text_left, 200, 0, 0);
                    TextFanTool.Width = 120 + text_width;
                    break;
                case 6:                    //MyMacro and MyFanboost
                    MacroKeyBtn.Margin = new Thickness(153, 85, 0, 0);
                    TextMacroKey.Margin = new Thickness(140 - text_left, 200, 0, 0);
                    TextMacroKey.Width = 120 + text_width;
                    FanToolBtn.Margin = new Thickness(353, 85, 0, 0);
                    TextFanTool.Margin = new Thickness(340 - text_left, 200, 0, 0);
                    TextFanTool.Width = 120 + text_width;
                    break;
                case 7:                    //MyColor and MyMacro and MyFanboost
                    // With three buttons they are spaced 183 pixels apart (70, 253, 436); one
                    // button alone sits at the centre position 253.
                    MyColorBtn.Margin = new Thickness(70, 85, 0, 0);
                    TextMyColor.Margin = new Thickness(57 - text_left, 200, 0, 0);
                    TextMyColor.Width = 120 + text_width;
                    MacroKeyBtn.Margin = new Thickness(253, 85, 0, 0);
                    TextMacroKey.Margin = new Thickness(240 - text_left, 200, 0, 0);
                    TextMacroKey.Width = 120 + text_width;
                    FanToolBtn.Margin = new Thickness(436, 85, 0, 0);
                    TextFanTool.Margin = new Thickness(423 - text_left, 200, 0, 0);
                    TextFanTool.Width = 120 + text_width;
                    break;
            }

            // Hidden rather than Collapsed keeps the absent buttons in the layout, so the margins
            // set above are not disturbed.
            MyColorBtn.Visibility = (bMyColor)? Visibility.Visible : Visibility.Hidden;
            TextMyColor.Visibility = (bMyColor)? Visibility.Visible : Visibility.Hidden;
            MacroKeyBtn.Visibility = (bMyMacro) ? Visibility.Visible : Visibility.Hidden;
            TextMacroKey.Visibility = (bMyMacro) ? Visibility.Visible : Visibility.Hidden;
            FanToolBtn.Visibility = (bMyFanboost) ? Visibility.Visible : Visibility.Hidden;
            TextFanTool.Visibility = (bMyFanboost) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Shows logo.ico from the installer-recorded install folder when that file exists, and
        /// otherwise keeps the image from the XAML. Any failure, such as a missing registry value,
        /// is ignored.
        /// </summary>
        private void SetCustomerLogo()
        {
            try
            {
                string Curr_Dict = (string)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, @"\Microsoft\Windows\CurrentVersion\Uninstall\{B62409AB-421C-4004-BDFA-2CE25BDC9ECE}_is1", "InstallLocation", null);
                // The file name is appended with no separator, so the stored location has to end
                // with a backslash for File.Exists to find the file.
                Curr_Dict += "logo.ico";

                if (System.IO.File.Exists(Curr_Dict) == false)
                {
                    return;
                }

                Uri uri;
                uri = new Uri(Curr_Dict);
                ImgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(uri);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-reads every feature flag and the device state bytes, then rebuilds the button layout,
        /// the toggle images and the UPS controls. It runs from the constructor and again on every
        /// resume from sleep, so it has to stay safe to repeat.
        /// </summary>
        private void InitializeMyAPPComponent()
        {
            try
            {
                // The casts to int throw if a value has another type; any throw in this block
                // jumps to the catch.
                m_ProjectID = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", "ProjectID", 0);
                SuppoortRGBKeyboard = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "RGBKeyboard", 0);
                SupportMacroKey = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "MacroKey", 0);
                SupportFanboost = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "FanBoost", 0);
                SupportWinKey = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "WinKey", 0);
                SupportLightbar = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "LightBar", 0);
                SupportRGBLB = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "RGBLB", 0xff);
            }
            catch
            {
                // One failing read resets every flag, including ones already read successfully,
                // and the fallback enables fan boost and win key although the default arguments
                // above are 0.
                m_ProjectID = 0;
                SuppoortRGBKeyboard = 0;
                SupportMacroKey = 0;
                SupportFanboost = 1;
                SupportWinKey = 1;
                SupportLightbar = 0;
                SupportRGBLB = 0xFF;

            }

            // read 0x0768
            try
            {
                object returnData = 0;
                // A false return and an exception are both treated as 0, which later shows win
                // lock and the light bar as off.
                if (WMIEC.WMIReadECRAM(0x0768, ref returnData) == false)
                {
                    Status_Byte = 0;
                }
                else
                {
                    // Only the low byte of the returned value is kept.
                    Status_Byte = (byte)(Convert.ToUInt64(returnData) & 0xFF);
                }
            }
            catch
            {
                Status_Byte = 0;
            }

            // The second byte is only needed for the RGB light bar path, so it is read only when
            // SupportRGBLB is not the 0xFF sentinel.
            if (SupportRGBLB != 0xFF)
            {
                try
                {
                    object returnData = 0;
                    if (WMIEC.WMIReadECRAM(0x0748, ref returnData) == false)
                    {
                        RGBBLStatus_Byte = 0;
                    }
                    else
                    {
                        RGBBLStatus_Byte = (byte)(Convert.ToUInt64(returnData) & 0xFF);
                    }
                }
                catch
                {
                    RGBBLStatus_Byte = 0;
                }
            }

            // Any value other than 1, including a failed read, selects the MyColor2 helper.
            if (SuppoortRGBKeyboard == 1)
            {
                RGBKeyboardType = 1;
            }
            else
            {
                RGBKeyboardType = 4;
            }

            // MyColor is always shown; macro and fan boost appear only when their flags are
            // exactly 1.
            InitializeMainGridButtonMargin(true, SupportMacroKey == 1, SupportFanboost == 1);


            if (SupportWinKey == 1)
            {
                // Example: Status_Byte 0x03 sets bit 0, so win lock starts as on and shows
                // WinLock_Img_On.
                WinLockStatus = ((Status_Byte & 1) == 1) ? 1 : 0;
                if (WinLockStatus == 1)
                {
                    WinLockScrollBtn.Content = this.FindResource("WinLock_Img_On");
                }
                else
                {
                    WinLockScrollBtn.Content = this.FindResource("WinLock_Img_Off");
                }
            }
            else
            {
                WinLockStatus = -1;
                WinLockScrollBtn.Content = this.FindResource("WinLock_Img_Disable");
            }

            if (SupportLightbar == 1)
            {
                // The project ID picks which caption is shown; the settings link appears only for
                // IDs 1 to 3, and only on the RGB light bar path.
                if (m_ProjectID == 1 || m_ProjectID == 2)
                {
                    TextLightBar.Visibility = Visibility.Collapsed;
                    TextProjectionLight.Visibility = Visibility.Visible;
                    if (SupportRGBLB == 0xFF) TextLightBarSetting.Visibility = Visibility.Collapsed;
                    else TextLightBarSetting.Visibility = Visibility.Visible;
                }
                else if (m_ProjectID == 3)
                {
                    TextProjectionLight.Visibility = Visibility.Collapsed;
                    TextLightBar.Visibility = Visibility.Visible;
                    if (SupportRGBLB == 0xFF) TextLightBarSetting.Visibility = Visibility.Collapsed;
                    else TextLightBarSetting.Visibility = Visibility.Visible;
                }
                else
                {
                    TextProjectionLight.Visibility = Visibility.Collapsed;
                    TextLightBar.Visibility = Visibility.Visible;
                    TextLightBarSetting.Visibility = Visibility.Collapsed;
                }
                // Two state sources: the sentinel path takes bit 1 of Status_Byte, and the RGB
                // path takes an inverted bit 2 of RGBBLStatus_Byte.
                if (SupportRGBLB == 0xFF)
                {
                    LightBarStatus = ((Status_Byte & 2) == 2) ? 1 : 0;
                    if (LightBarStatus == 1)
                    {
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_On");
                    }
                    else
                    {
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_Off");
                    }
                }
                else
                {
                    // Bit 2 set means off. Example: 0x04 gives status 0 and a gray settings link,
                    // while 0x00 gives status 1 and a white link that accepts clicks.
                    RGBBLStatus = ((RGBBLStatus_Byte & 4) == 4) ? 0 : 1;
                    if (RGBBLStatus == 1)
                    {
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_On");
                        TextLightBarSetting.Foreground = Brushes.White;
                    }
                    else
                    {
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_Off");
                        TextLightBarSetting.Foreground = Brushes.Gray;
                    }
                }
            }
            else
            {
                // Both status fields are set to -1 so LightBarScrollBtn_Click returns early on
                // either path.
                LightBarStatus = -1;
                RGBBLStatus = -1;
                LightBarScrollBtn.Content = this.FindResource("LightBar_Img_Disable");
                LightBarScrollBtn.Visibility = Visibility.Hidden;
                TextLightBar.Visibility = Visibility.Hidden;
                TextLightBarSetting.Visibility = Visibility.Hidden;
            }

            //UPS
            UPS.LoadUPSRegistry();
            // Both checks must pass to enable the UPS toggle. The AP/HP mode is then pushed to
            // match the saved UPSStatus, so a resume re-applies the user's choice.
            if (UPS.UPSCheckPowerBat() == true && UPS.UPSCheckBatMode() == true)
            {
                UPS.UPSEnable = 1;
                SupportPwrBat = true;
                if (UPS.UPSStatus == 1)
                {
                    UPS.UPSSetAPHPMode(true);
                }
                else
                {
                    UPS.UPSSetAPHPMode(false);
                }
            }
            else
            {
                // Outside battery mode the toggle is disabled and the mode forced off, but
                // SupportPwrBat still follows UPSCheckPowerBat alone, so later 171 events can
                // enable the toggle.
                UPS.UPSEnable = 0;
                UPS.UPSSetAPHPMode(false);
                // Bit 4 alone decides whether scan code 171 re-checks UPS later, so a start
                // outside battery mode can still enable it when battery mode begins.
                SupportPwrBat = UPS.UPSCheckPowerBat();
            }

            // Called in both branches so the UPS controls always match the UPSEnable value just
            // set.
            UPSUpdateLayout();

        }

        #endregion

        #region Public function
        /// <summary>
        /// Builds the window in a set order: the XAML tree comes before the language, logo and
        /// state setup because those touch named controls.
        /// </summary>
        public MainWindow()
        {
            #region System Parameter Initialize
            // A borderless, fixed-size window; MainWindow_MouseLeftButtonDown supplies the
            // dragging that the missing title bar would give.
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            #endregion

            //WMI need busy waiting in some case, pls call this first
            WMIEC.StartWMIReceiveEvent(WMIHandleEvent);

            //If any resume event, reload all config
            Microsoft.Win32.SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            // Creates the named controls; every later call in this constructor depends on them.
            InitializeComponent();

            //check expired process in windows task manager
            Utility.CheckProcessExistAndCreate("MyAPPTray", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName);

            // Starts the tray program from the executable's folder, then loads the logo.
            SetCustomerLogo();

            // Runs before InitializeMyAPPComponent because it resets text_tune_ratio, which the
            // button layout reads.
            SetLanguageDictionary();

            #region Custom change call here

            // Reads state and sets up the controls last, after the language resources have been
            // merged.
            InitializeMyAPPComponent();

            #endregion
        }

        #region Instance and event function
        // static instance
        static MainWindow instance = null;

        /// <summary>
        /// Creates the window on first access and returns the same object afterwards; the
        /// constructor itself does not set this field.
        /// </summary>
        public static MainWindow Instance
        {
            get
            {
                if (instance == null)
                    instance = new MainWindow();

                return instance;
            }
        }

        // Listen when resume
        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only Resume re-reads state; the device may have changed while suspended, and the
            // other power mode changes are ignored.
            if (e.Mode == PowerModes.Resume)
            {
                InitializeMyAPPComponent();
            }
        }

        #region listen WMI event

        /// <summary>
        /// Reacts to WMI hardware events keyed by a number in the event's ULong property: 57/58 set
        /// the light bar state, 64/65 the win-lock state, and 171 re-checks UPS availability.
        /// </summary>
        private void WMIHandleEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // A missing property or a non-numeric value throws here and is only written to the
                // console.
                int scancode = Convert.ToInt32(e.NewEvent.SystemProperties["ULong"].Value.ToString());
                // The handler updates WPF controls, which may only be touched on the UI thread, so
                // the work runs synchronously through the application's dispatcher.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    switch (scancode)
                    {
                        // These cases update LightBarStatus regardless of SupportRGBLB, so on the
                        // RGB path they change the icon but not RGBBLStatus.
                        case 57: // Lightbar on
                            LightBarStatus = 1;
                            LightBarScrollBtn.Content = this.FindResource("LightBar_Img_On");
                            break;
                        case 58: // Lightbar off
                            LightBarStatus = 0;
                            LightBarScrollBtn.Content = this.FindResource("LightBar_Img_Off");
                            break;
                        case 64: // win key on
                            WinLockStatus = 1;
                            WinLockScrollBtn.Content = this.FindResource("WinLock_Img_On");
                            break;
                        case 65: // win key off
                            WinLockStatus = 0;
                            WinLockScrollBtn.Content = this.FindResource("WinLock_Img_Off");
                            break;
                        // Repeats the UPS decision from InitializeMyAPPComponent, but only when
                        // the power/battery check passed during initialization.
                        case 171:
                            if (SupportPwrBat == false)
                            {
                                break;
                            }

                            if (UPS.UPSCheckPowerBat() == true && UPS.UPSCheckBatMode() == true)
                            {
                                UPS.UPSEnable = 1;
                                if (UPS.UPSStatus == 1)
                                {
                                    UPS.UPSSetAPHPMode(true);
                                }
                                else
                                {
                                    UPS.UPSSetAPHPMode(false);
                                }
                            }
                            else
                            {
                                UPS.UPSEnable = 0;
                                UPS.UPSSetAPHPMode(false);
                            }
                            UPSUpdateLayout();
                            break;

                        default:
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Exceptions from the dispatched action propagate out of Invoke and end up here as
                // well.
                Console.WriteLine(ex.Message);
            }
        }
        #endregion
        #endregion

        #endregion

        #region Closed Event
        /// <summary>
        /// Stops the WMI event listening started in the constructor, so no more events are handled
        /// after the window closes.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WMIEC.EndWMIRecieveEvent();
        }
        #endregion

        #region btn Event

        /// <summary>
        /// Lets the user drag the borderless window by pressing anywhere that does not handle the
        /// click itself.
        /// </summary>
        private void MainWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        // Minimize Button
        private void SmallBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        // Close Button
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Brings up the color helper: it looks for the window by title, starts the helper from its
        /// subfolder if none is found, then posts the show message to the handle.
        /// </summary>
        private void MyColorBtn_Click(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = IntPtr.Zero;
            // Types 2 and 3 are accepted here although this file only assigns 1 or 4.
            if (RGBKeyboardType == 1)
            {
                hWnd = MyAPP.NativeMethod.FindWindow(null, "MyColor");
                // The second FindWindow runs right after the launch, so it can still return zero
                // if the new window does not exist yet.
                if (hWnd == IntPtr.Zero)
                {
                    Utility.CheckProcessExistAndCreate("MyColor", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyColor");
                    hWnd = MyAPP.NativeMethod.FindWindow(null, "MyColor");
                }
                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYCOLOR_AP_SHOW, 0);
            }
            else if (RGBKeyboardType == 2 || RGBKeyboardType == 3 || RGBKeyboardType == 4)
            {
                hWnd = MyAPP.NativeMethod.FindWindow(null, "MyColor2");
                if (hWnd == IntPtr.Zero)
                {
                    Utility.CheckProcessExistAndCreate("MyColor2", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyColor2");
                    hWnd = MyAPP.NativeMethod.FindWindow(null, "MyColor2");
                }
                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYCOLOR2_AP_SHOW, 0);
            }
        }

        /// <summary>
        /// Same find, start and post pattern as MyColorBtn_Click, for the macro key helper. The
        /// window title is matched as "MyMacrokey" while the folder is "MyMacroKey".
        /// </summary>
        private void MacroKeyBtn_Click(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = IntPtr.Zero;
            hWnd = MyAPP.NativeMethod.FindWindow(null, "MyMacrokey");
            if (hWnd == IntPtr.Zero)
            {
                Utility.CheckProcessExistAndCreate("MyMacrokey", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyMacroKey");
                hWnd = MyAPP.NativeMethod.FindWindow(null, "MyMacrokey");
            }

            NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYMACROKEY_AP_SHOW, 0);
        }

        /// <summary>
        /// Same pattern for fan boost: the process name and the window title are MyFanBoost, but
        /// the folder is MyFan.
        /// </summary>
        private void FanToolBtn_Click(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = IntPtr.Zero;

            hWnd = MyAPP.NativeMethod.FindWindow(null, "MyFanBoost");

            if (hWnd == IntPtr.Zero)
            {
                Utility.CheckProcessExistAndCreate("MyFanBoost", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyFan");
                hWnd = MyAPP.NativeMethod.FindWindow(null, "MyFanBoost");
            }
            NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYFANBOOST_AP_SHOW, 0);
        }

        /// <summary>
        /// Opens the light bar settings helper whose window title matches the project: "LightBar"
        /// for ID 3, "ImageProjectionLight" for IDs 1 and 2.
        /// </summary>
        private void TextLightBarSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The link only works while the RGB light bar is on; it is gray otherwise.
            if (RGBBLStatus != 1) return;
            IntPtr hWnd = IntPtr.Zero;
            // Both titles belong to the same MyLightBar program, so the launch arguments are
            // identical and only the window title and message differ.
            if (m_ProjectID == 3)
            {
                hWnd = MyAPP.NativeMethod.FindWindow(null, "LightBar");
                if (hWnd == IntPtr.Zero)
                {
                    Utility.CheckProcessExistAndCreate("MyLightBar", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyLightBar");
                    hWnd = MyAPP.NativeMethod.FindWindow(null, "LightBar");
                }
                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYLIGHTBAR1_AP_SHOW, 0);
            }
            else if (m_ProjectID == 1 || m_ProjectID == 2)
            {
                hWnd = MyAPP.NativeMethod.FindWindow(null, "ImageProjectionLight");
                if (hWnd == IntPtr.Zero)
                {
                    Utility.CheckProcessExistAndCreate("MyLightBar", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyLightBar");
                    hWnd = MyAPP.NativeMethod.FindWindow(null, "ImageProjectionLight");
                }
                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYLIGHTBAR2_AP_SHOW, 0);
            }
            // Marks the click handled so it stops bubbling up the element tree.
            e.Handled = true;
        }

        #region WinLock
        /// <summary>
        /// Requests a win-lock toggle by writing to offset 0x0767. The icon is not changed here; it
        /// changes only when WMIHandleEvent receives scan code 64 or 65.
        /// </summary>
        private void WinLockScrollBtn_Click(object sender, RoutedEventArgs e)
        {
            // -1 means win key support is off, so clicks are ignored.
            if (WinLockStatus == -1) return;

            try
            {
                object returnData = 0;
                WMIEC.WMIReadECRAM(0x0767, ref returnData);
                // Only bit 7 of the current value is kept. Example: a read of 0x85 keeps 0x80, so
                // 0x81 is written.
                ulong BootLogo_data = Convert.ToUInt64(returnData) & 0x80;
                // The read's return value is not checked; if the read fails, returnData stays 0,
                // so only 1 is written.
                WMIEC.WMIWriteECRAM(0x0767, 1 + BootLogo_data);
            }
            catch
            {
                Console.WriteLine("WinLockScrollBtn_Click failed");
            }
        }
        #endregion

        #region LightBar
        /// <summary>
        /// Handles the light bar toggle on two paths chosen by SupportRGBLB: the sentinel path
        /// writes a request to 0x0767 like the win-lock button, and the RGB path flips bit 2 of
        /// 0x0748 and updates the UI at once.
        /// </summary>
        private void LightBarScrollBtn_Click(object sender, RoutedEventArgs e)
        {
            // On the sentinel path the icon changes only through WMI scan codes 57 and 58.
            if (SupportRGBLB == 0xFF)
            {
                if (LightBarStatus == -1) return;

                try
                {
                    object returnData = 0;
                    WMIEC.WMIReadECRAM(0x0767, ref returnData);
                    ulong BootLogo_data = Convert.ToUInt64(returnData) & 0x80;
                    WMIEC.WMIWriteECRAM(0x0767, 2 + BootLogo_data);
                }
                catch
                {
                    Console.WriteLine("LightBarScrollBtn_Click failed");
                }
            }
            else
            {
                // The RGB path reads the current byte instead of trusting RGBBLStatus, so a change
                // made elsewhere is noticed.
                if (RGBBLStatus == -1) return;

                try
                {
                    object returnData = 0;
                    WMIEC.WMIReadECRAM(0x0748, ref returnData);
                    byte data = (byte)(Convert.ToUInt64(returnData) & 0xFF);
                    // Bit 2 set means the light is off, so this branch turns it on.
                    byte check = (byte)(data & 0x4);
                    if (check == 0x4)
                    {
                        // 0xFB clears only bit 2. Example: 0x06 becomes 0x02 and the link turns
                        // white.
                        data &= 0xFB;
                        RGBBLStatus = 1;
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_On");
                        TextLightBarSetting.Foreground = Brushes.White;
                        WMIEC.WMIWriteECRAM(0x0748, data);
                    }
                    else if(check == 0x0)
                    {
                        // Sets bit 2 to turn the light off. Example: 0x02 becomes 0x06.
                        data |= 0x4;
                        RGBBLStatus = 0;
                        LightBarScrollBtn.Content = this.FindResource("LightBar_Img_Off");
                        TextLightBarSetting.Foreground = Brushes.Gray;
                        {
                            // Before the write, the settings helper matching the project is sent a
                            // hide message, launching it first if its window is not found.
                            IntPtr hWnd = IntPtr.Zero;
                            if (m_ProjectID == 3)
                            {
                                hWnd = MyAPP.NativeMethod.FindWindow(null, "LightBar");
                                if (hWnd == IntPtr.Zero)
                                {
                                    Utility.CheckProcessExistAndCreate("MyLightBar", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyLightBar");
                                    hWnd = MyAPP.NativeMethod.FindWindow(null, "LightBar");
                                }
                                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYLIGHTBAR1_AP_HIDE, 0);
                            }
                            else if (m_ProjectID == 1 || m_ProjectID == 2)
                            {
                                hWnd = MyAPP.NativeMethod.FindWindow(null, "ImageProjectionLight");
                                if (hWnd == IntPtr.Zero)
                                {
                                    Utility.CheckProcessExistAndCreate("MyLightBar", new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\MyLightBar");
                                    hWnd = MyAPP.NativeMethod.FindWindow(null, "ImageProjectionLight");
                                }
                                NativeMethod.PostMessage(hWnd, APMessage.WM_MSG_MYAPP, APMessage.MSG_MYLIGHTBAR2_AP_HIDE, 0);
                            }
                        }
                        // The byte is written after the helper has been told to hide.
                        WMIEC.WMIWriteECRAM(0x0748, data);
                    }
                }
                catch
                {
                    Console.WriteLine("LightBarScrollBtn_Click failed(RGBBL)");
                }
            }
        }
        #endregion

        #region UPS
        /// <summary>
        /// Flips the saved UPS choice, applies the matching AP/HP mode, saves it to the registry
        /// and redraws the controls; it does nothing while UPS is disabled.
        /// </summary>
        private void UPSBarScrollBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UPS.UPSEnable == 0) return;

            // Any nonzero status becomes 0 and 0 becomes 1.
            UPS.UPSStatus = (UPS.UPSStatus != 0) ? 0 : 1;

            UPS.UPSSetAPHPMode((UPS.UPSStatus == 1) ? true : false);
            // Saving here lets the next start and resume re-apply the same choice through
            // UPS.UPSStatus.
            UPS.SetUPSRegistry();
            UPSUpdateLayout();
        }
        #endregion

        #region UPS Layout
        /// <summary>
        /// Shows the UPS button, title and description only while UPSEnable is 1, with the on or
        /// off image taken from UPSStatus. Every other combination, including status values other
        /// than 0 or 1, collapses all three.
        /// </summary>
        private void UPSUpdateLayout()
        {
            if (UPS.UPSStatus == 1 && UPS.UPSEnable == 1)
            {
                UPSScrollBtn.Content = this.FindResource("UPS_Img_On_Enable");
                UPSScrollBtn.Visibility = Visibility.Visible;
                TextUPS.Visibility = Visibility.Visible;
                TextUPSDescription.Visibility = Visibility.Visible;
            }
            else if (UPS.UPSStatus == 1 && UPS.UPSEnable == 0)
            {
                // Collapsed, unlike the Hidden feature buttons, so the space is released.
                UPSScrollBtn.Visibility = Visibility.Collapsed;
                TextUPS.Visibility = Visibility.Collapsed;
                TextUPSDescription.Visibility = Visibility.Collapsed;
            }
            else if (UPS.UPSStatus == 0 && UPS.UPSEnable == 1)
            {
                UPSScrollBtn.Content = this.FindResource("UPS_Img_Off_Enable");
                UPSScrollBtn.Visibility = Visibility.Visible;
                TextUPS.Visibility = Visibility.Visible;
                TextUPSDescription.Visibility = Visibility.Visible;
            }
            else
            {
                UPSScrollBtn.Visibility = Visibility.Collapsed;
                TextUPS.Visibility = Visibility.Collapsed;
                TextUPSDescription.Visibility = Visibility.Collapsed;
            }

        }
        #endregion
        #endregion



        /// <summary>
        /// Hover effect that marks the settings text as a link; MouseLeave sets the size back to 12
        /// and removes the underline.
        /// </summary>
        private void TextLightBarSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            TextLightBarSetting.FontSize = 13;
            TextLightBarSetting.TextDecorations = TextDecorations.Underline;
        }

        /// <summary>
        /// Sets the size back to 12 and removes the underline that MouseEnter added.
        /// </summary>
        private void TextLightBarSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            TextLightBarSetting.FontSize = 12;
            TextLightBarSetting.TextDecorations = null;
        }

    }

}
