/*
 * Runs a hidden WPF settings window for a projection light that keeps brightness (0–4), color
 * level (0–9), power-save and breathing-effect settings in static fields, saves them under an HKLM
 * software key, and pushes them to embedded-controller RAM through WMIEC. Mouse handlers turn
 * click and drag positions into levels; the Set*Layout methods move the slider images and call
 * SetBrightnessLevel, SetColorLevel, SetPowerSaveMode or SetBreathingLightEffect, which write EC
 * RAM and then the registry. Startup and power resume read the registry and then replay every
 * setting to the hardware. Low-level mouse and keyboard hooks signal an event that a worker thread
 * waits on, so after ten minutes with no input it can set an idle bit in EC byte 0x748, and on the
 * next input an activity bit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Runtime.InteropServices;

namespace LightBarAPP
{
    /// <summary>
    /// ImageProjectionLight.xaml 的互動邏輯
    /// </summary>
    public partial class ImageProjectionLight : Window
    {
        //Color
        private static uint g_brightness_level = 4; //default high
        /// <summary>
        /// Valid range 0–9, enforced by LoadRegistry and by SetColorLayout, which ignores any other
        /// value. Default 6. It is multiplied by g_brightness_level to form the value written to EC
        /// bytes 0x749–0x74B.
        /// </summary>
        private static uint g_color_level = 6;
        /// <summary>
        /// 1 means on and 0 means off. The hook thread reads it on every wait timeout, so changing
        /// it from the UI takes effect at the next ten-minute check without restarting the thread.
        /// </summary>
        private static uint g_PowerSaveMode = 1;
        /// <summary>
        /// 1 means on and 0 means off. The EC bit is inverted relative to this value:
        /// SetBreathingLightEffect sets bit 3 of 0x748 for 0 and clears it for 1.
        /// </summary>
        private static uint g_BreathingLightEffect = 1;
        /// <summary>
        /// Loaded from the Support key by LoadRegistry with no range check. SetColorBarComponent
        /// handles out-of-range values by falling to its default case, which shows the neutral bar
        /// with an empty letter.
        /// </summary>
        private static uint g_projectLight_color = 2; //red:0; green:1 ; blue:2

        //ColorBall
        private static bool m_bColorBall_MouseDown = false;

        //Brightness
        private static bool m_bLightBall_MouseDown = false;

        //Hook Timer
        private static int s_MouseHookHandle = 0;
        /// <summary>
        /// A nonzero value means the hook is installed. CreateHookDelegate and DeleteHookDelegate
        /// use 0 as the "not installed" marker, so each handle must be reset to 0 after unhooking.
        /// </summary>
        private static int s_KeyboardHookHandle = 0;
        /// <summary>
        /// The delegates are kept in static fields so the garbage collector cannot reclaim them
        /// while the native hook chain still holds a pointer to them. If one were collected, the
        /// next input event would call freed memory.
        /// </summary>
        private static NativeMethod.HookProc s_MouseDelegate = null;
        private static NativeMethod.HookProc s_KeyBoardDelegate = null;

        /// <summary>
        /// An auto-reset event wakes one wait per Set and then resets itself. Any number of input
        /// events between two waits therefore collapse into a single wake-up.
        /// </summary>
        private static AutoResetEvent Hook_Event = new AutoResetEvent(false);
        /// <summary>
        /// Set by DeleteListenThread and polled by HookThreadProc both before and after each wait,
        /// so the loop ends either at its next iteration or right after the event wakes it.
        /// </summary>
        private static bool HookThread_Exit = false;
        /// <summary>
        /// Null whenever no listen thread is running. CreateListenThread starts a new thread only
        /// while this is null, and HookThreadProc clears it on exit.
        /// </summary>
        private static Thread HookThread = null;
        /// <summary>
        /// Starts as true, so the first idle timeout with power save on is the one that raises the
        /// idle bit.
        /// </summary>
        private static bool m_bHookLightBarOnOff = true;  // flag to show if light bar is on or off by using Hook

        /// <summary>
        /// Picks the UI language from a registry LCID rather than from the thread culture. A
        /// missing value yields the 0x804 default, and a read exception leaves lcid at its preset
        /// 0x804.
        /// </summary>
        private  void SetLanguageDictionary()
        {
            string strLang = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
            int lcid = 0x0804; //default ZH_CN
            try
            {
                lcid = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp", "LCID", 0x804);
            }
            catch
            {

            }
            // The dictionary is merged into this window's resources, so keys it defines override
            // the window defaults for bindings that look them up.
            ResourceDictionary langRd = new ResourceDictionary();
            switch (lcid)
            {
                case 0x409://EN_US
                    // Only the title is set in code for English; text_Explain1 keeps whatever the
                    // XAML or the merged dictionary supplies.
                    langRd.Source = new System.Uri(@"..\Language\en-US.xaml",
                        UriKind.Relative);
                    text_LogoTitle.Text = "Image Projection Light";
                    break;
                case 0x804://ZH_CN
                    langRd.Source = new System.Uri(@"..\Language\zh-CN.xaml",
                        UriKind.Relative);
                    text_LogoTitle.Text = "信仰灯";
                    // The ten-minute wording matches the 600000 ms wait timeout in HookThreadProc.
                    text_Explain1.Text = "当未使用键盘或触摸板10分钟后，自动关闭信仰灯";
                    break;
                default:
                    // Any LCID other than the two handled ones falls back to English.
                    langRd.Source = new System.Uri(@"..\Language\en-US.xaml",
                           UriKind.Relative);
                    text_LogoTitle.Text = "Image Projection Light";
                    break;
            }
            this.Resources.MergedDictionaries.Add(langRd);
        }

        /// <summary>
        /// Callback registered with WMIEC.StartWMIReceiveEvent in the constructor. It parses the
        /// event's ULong system property as an int; any exception from a missing property or a
        /// failed conversion is caught and written to the console, so a bad event never reaches the
        /// WMI caller.
        /// </summary>
        private void WMIHandleEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                int eventType = Convert.ToInt32(e.NewEvent.SystemProperties["ULong"].Value.ToString());

                Application.Current.Dispatcher.Invoke(() =>
                {
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// On resume it re-reads the registry, waits three seconds, then replays every setting to
        /// EC RAM. Because this is an async void handler, exceptions after the first await surface
        /// on the UI context rather than to the event source.
        /// </summary>
        private async void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            Utility.Log("SystemEvents_PowerModeChanged");
            if (e.Mode == Microsoft.Win32.PowerModes.Resume) //電源模式變更跳出
            {
                Utility.Log("Resume");
                // Reloads the statics from the registry so the replay below uses persisted values
                // and not anything changed in memory before suspend.
                LoadRegistry();
                // Awaited, not slept, so the UI thread keeps servicing the low-level input hooks.
                await System.Threading.Tasks.Task.Delay(3000);
                // Writes brightness × color to EC directly. The two layout calls that follow then
                // find the globals already equal to the requested levels, so they only reposition
                // the sliders and do not write EC or the registry again.
                SetBrightnessLevel(g_brightness_level, true);
                SetBrightnessLayout(g_brightness_level);
                SetColorLayout(g_color_level);
                // Unlike the slider layouts, these two layout methods have no equality guard, so
                // they always write the EC bits and the registry.
                SetPowerSaveModeLayout(g_PowerSaveMode);
                SetBreathingLightEffectLayout(g_BreathingLightEffect);
                Object val = 0;
                // If this read fails, the method returns before the delayed second write of the
                // power-save and breathing bits below, leaving only the writes already made by the
                // layout calls.
                if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                {
                    Console.WriteLine("[ImageProjectionLightAPP][SystemEvents_PowerModeChanged]WMIReadECRAM failed ");
                    return;
                }

                byte value1 = Convert.ToByte(Convert.ToUInt64(val) & 0xff);

                await System.Threading.Tasks.Task.Delay(500);
                // The power-save and breathing bits are written a second time half a second after
                // the first pass.
                SetPowerSaveMode(g_PowerSaveMode, true);
                SetBreathingLightEffect(g_BreathingLightEffect, true);
            }
        }


        /// <summary>
        /// Order matters here: InitializeComponent must run before SetLanguageDictionary and
        /// SetColorBarComponent touch named elements, and LoadRegistry must run before
        /// SetColorBarComponent and the layout calls, which read the statics it fills.
        /// </summary>
        public ImageProjectionLight()
        {
            Utility.Log("---------------" + GetTime() + "---------------");
            // The WMI and power-mode subscriptions are made before the window is built, so events
            // can arrive before any control exists.
            WMIEC.StartWMIReceiveEvent(WMIHandleEvent);
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            InitializeComponent();

            SetLanguageDictionary();
            LoadRegistry();
            LoadSetting();
            SetColorBarComponent();
            // Blocks the constructing thread for three seconds before the first EC writes, the
            // same delay the resume path uses.
            Thread.Sleep(3000);
            // The direct write and the following guarded layout calls work the same way as on
            // resume: brightness and color reach EC once, while power save and breathing are
            // written by their layout methods.
            SetBrightnessLevel(g_brightness_level, true);
            SetBrightnessLayout(g_brightness_level);
            SetColorLayout(g_color_level);
            SetPowerSaveModeLayout(g_PowerSaveMode);
            SetBreathingLightEffectLayout(g_BreathingLightEffect);

            //Create thread for detect mouse and keyboard event
            CreateListenThread();

            //Create keyboard hook and mouse hook
            CreateHookDelegate();
        }

        /// <summary>
        /// Read-modify-write of EC byte 0x748 that sets bit 0 and clears bit 7 while keeping the
        /// other bits. For example, a read of 0x86 becomes 0x87 after the OR and 0x07 after the
        /// mask. A failed read returns without writing anything.
        /// </summary>
        private void LoadSetting()
        {
            Utility.Log(string.Format("LoadSetting()"));
            Object val = 0;
            if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
            {
                Console.WriteLine("[ImageProjectionLightAPP][LoadSetting]WMIReadECRAM failed ");
                return;
            }

            byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) | 0x01); //set bit0 ,ESC side key function detect "ON"
            value1 &= 0x7F; //Clear bit7 ,Set side key function 1: Battery
            WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748

            Utility.Log(string.Format("0x0748.0 = 1"));
            Utility.Log(string.Format("0x0748.7 = 0"));
        }

        /// <summary>
        /// Clears bits 0–3 of EC byte 0x748 and keeps bits 4–7. For example, 0xFF becomes 0xF0 and
        /// 0x0B becomes 0x00. A failed read returns without writing anything.
        /// </summary>
        private void UnLoadSetting()
        {
            Utility.Log(string.Format("UnLoadSetting()"));
            Object val = 0;
            if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
            {
                Console.WriteLine("[ImageProjectionLightAPP][UnLoadSetting]WMIReadECRAM failed ");
                return;
            }

            byte value1 = Convert.ToByte(Convert.ToUInt64(val) & 0xff);
            value1 &= 0xfe; //clear bit0 ,ESC side key function detect "OFF"
            // The three following masks clear bits 1, 2 and 3 in turn.
            value1 &= 0xfd;
            value1 &= 0xfB;
            value1 &= 0xf7;
            WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748

            Utility.Log(string.Format("0x0748.0 = 0"));
            Utility.Log(string.Format("0x0748.1 = 0"));
            Utility.Log(string.Format("0x0748.2 = 0"));
            Utility.Log(string.Format("0x0748.3 = 0"));
        }

        private void ImageProjectionLight_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Lets the borderless window be dragged by its background. DragMove only works while the
        /// left mouse button is down.
        /// </summary>
        private void BackgroundGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btn_small_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btn_close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hides the window instead of closing it, so the hooks, the listen thread and the
            // message hook keep running, and WndProc can show the window again.
            this.Visibility = Visibility.Hidden;
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Restores the same defaults LoadRegistry falls back to (4, 6, 1, 1). The brightness and
        /// color calls write EC and the registry only if the current level differs, while the two
        /// check boxes always write.
        /// </summary>
        private void Btn_Default_Click(object sender, RoutedEventArgs e)
        {
            SetBrightnessLayout(4);
            SetColorLayout(6);
            SetPowerSaveModeLayout(1);
            SetBreathingLightEffectLayout(1);
        }

        //Use windows message
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Hiding here, before the first render, means the window starts invisible and stays
            // that way until a show message reaches WndProc.
            this.Visibility = Visibility.Hidden;

            base.OnSourceInitialized(e);
            // The HwndSource exists only once the Win32 window has been created, which is why the
            // message hook is attached in this override rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;//指出呼叫Windows訊息
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Handles only the custom WM_MSG_MYAPP message and switches on wParam. It never sets
        /// handled and always returns zero, so every message, this one included, continues through
        /// normal WPF processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)//Win32函式
        {
            if (msg == APMessage.WM_MSG_MYAPP)
            {
                Int32 command = (Int32)wParam;
                if (command == APMessage.MSG_MYLIGHTBAR2_AP_SHOW) //show window
                {
                    // Setting Topmost to true and then back to false brings the window in front of
                    // other windows without leaving it pinned on top.
                    this.Topmost = true;
                    this.Visibility = Visibility.Visible;
                    this.WindowState = WindowState.Normal;
                    this.ShowInTaskbar = true;
                    this.Topmost = false;
                }
                else if (command == APMessage.MSG_MYLIGHTBAR2_AP_HIDE) //hide window
                {
                    // The hide branch uses the same Topmost toggle and restores Normal state, so a
                    // window minimized before hiding comes back un-minimized when shown.
                    this.Topmost = true;
                    this.Visibility = Visibility.Hidden;
                    this.WindowState = WindowState.Normal;
                    this.ShowInTaskbar = true;
                    this.Topmost = false;
                }
            }
            return IntPtr.Zero;
        }

        //colorbar
        private void img_Color_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The X coordinate is measured in window coordinates, not relative to the bar image.
            // Each threshold is the left margin of the next level's ball position; for example, X
            // = 200 passes < 187 as false and < 218 as true, giving level 4. An X of 384 or more
            // fails every test and leaves level 0.
            Point position = e.GetPosition(this);
            double value = position.X;
            byte color_level = 0;
            if (value < 96)
            {
                color_level = 0;
            }
            else if (value < 127)
            {
                color_level = 1;
            }
            else if (value < 157)
            {
                color_level = 2;
            }
            else if (value < 187)
            {
                color_level = 3;
            }
            else if (value < 218)
            {
                color_level = 4;
            }
            else if (value < 248)
            {
                color_level = 5;
            }
            else if (value < 278)
            {
                color_level = 6;
            }
            else if (value < 309)
            {
                color_level = 7;
            }
            else if (value < 339)
            {
                color_level = 8;
            }
            else if (value < 384)
            {
                color_level = 9;
            }

            Utility.Log(string.Format("img_Color_bar_bg_MouseDown level = {0}", color_level));
            SetColorLayout(color_level);
            // Marking the event handled keeps the press from bubbling to BackgroundGrid_MouseDown,
            // which would otherwise start a window drag.
            e.Handled = true;

        }
        private void img_Color_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void img_Color_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture is taken so the matching MouseUp reaches this image and releases capture
            // even when the button is released elsewhere. Names 1–8 select that level; any other
            // sender name leaves level 0.
            Image img = (Image)sender;
            img.CaptureMouse();
            byte color_level = 0;
            if (img.Name == "img_Color_line_1")
            {
                color_level = 1;
            }
            else if (img.Name == "img_Color_line_2")
            {
                color_level = 2;
            }
            else if (img.Name == "img_Color_line_3")
            {
                color_level = 3;
            }
            else if (img.Name == "img_Color_line_4")
            {
                color_level = 4;
            }
            else if (img.Name == "img_Color_line_5")
            {
                color_level = 5;
            }
            else if (img.Name == "img_Color_line_6")
            {
                color_level = 6;
            }
            else if (img.Name == "img_Color_line_7")
            {
                color_level = 7;
            }
            else if (img.Name == "img_Color_line_8")
            {
                color_level = 8;
            }

            Utility.Log(string.Format("img_Color_line_MouseDown level = {0}", color_level));
            SetColorLayout(color_level);
            e.Handled = true;
        }

        private void img_Color_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            img.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void img_Color_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag arms dragging in img_Color_ball_MouseMove, and capture keeps move and up
            // events coming to the ball once the pointer leaves it.
            this.img_Color_ball.CaptureMouse();
            m_bColorBall_MouseDown = true;
            e.Handled = true;
        }

        private void img_Color_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bColorBall_MouseDown)
            {
                Point position = e.GetPosition(this);
                // Leaving the 90–150 vertical band disarms the drag, which freezes the ball.
                // Capture is still held until MouseUp, and MouseUp then snaps the ball from where
                // it stopped.
                if (position.Y > 150 || position.Y < 90)
                {
                    m_bColorBall_MouseDown = false;
                    return;
                }

                // Subtracting 15 turns the pointer X into the ball's left margin so the ball stays
                // centered under the pointer. The clamp range 66–339 equals the margins
                // SetColorLayout uses for levels 0 and 9.
                position.X -= 15; // fine tuning
                if (position.X > 339)
                {
                    position.X = 339;
                }
                else if (position.X < 66)
                {
                    position.X = 66;
                }
                // Top margin 120 matches the fixed vertical position SetColorLayout uses, so only
                // the horizontal position follows the drag.
                this.img_Color_ball.Margin = new Thickness(position.X, 120, 0, 0);

            }
        }

        private void img_Color_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.img_Color_ball.ReleaseMouseCapture();

            byte color_level = 0;
            // Adding 15 converts the ball's left margin back to the pointer coordinate so the same
            // thresholds as the bar click apply. For example, a margin of 200 gives 215, which
            // maps to level 4, and SetColorLayout then snaps the ball to 187.
            double value = this.img_Color_ball.Margin.Left;
            value += 15; // fine tuning

            if (value < 96)
            {
                color_level = 0;
            }
            else if (value < 127)
            {
                color_level = 1;
            }
            else if (value < 157)
            {
                color_level = 2;
            }
            else if (value < 187)
            {
                color_level = 3;
            }
            else if (value < 218)
            {
                color_level = 4;
            }
            else if (value < 248)
            {
                color_level = 5;
            }
            else if (value < 278)
            {
                color_level = 6;
            }
            else if (value < 309)
            {
                color_level = 7;
            }
            else if (value < 339)
            {
                color_level = 8;
            }
            else if (value < 384)
            {
                color_level = 9;
            }

            Utility.Log(string.Format("img_Color_ball_MouseUp level = {0}", color_level));
            SetColorLayout(color_level);
            m_bColorBall_MouseDown = false;
            e.Handled = true;
        }

        /// <summary>
        /// Maps a level to a fixed ball margin and calls SetColorLevel only when the level differs
        /// from g_color_level, so re-selecting the current level moves nothing in EC or the
        /// registry. Values above 9 change nothing at all.
        /// </summary>
        private void SetColorLayout(uint level)
        {
            if (level == 0)
            {
                this.img_Color_ball.Margin = new Thickness(66, 120, 0, 0);
                if (g_color_level != 0)
                {
                    SetColorLevel(0, true);
                }
            }
            else if (level == 1)
            {
                this.img_Color_ball.Margin = new Thickness(97, 120, 0, 0);
                if (g_color_level != 1)
                {
                    SetColorLevel(1, true);
                }
            }
            else if (level == 2)
            {
                this.img_Color_ball.Margin = new Thickness(127, 120, 0, 0);
                if (g_color_level != 2)
                {
                    SetColorLevel(2, true);
                }
            }
            else if (level == 3)
            {
                this.img_Color_ball.Margin = new Thickness(157, 120, 0, 0);
                if (g_color_level != 3)
                {
                    SetColorLevel(3, true);
                }
            }
            else if (level == 4)
            {
                this.img_Color_ball.Margin = new Thickness(187, 120, 0, 0);
                if (g_color_level != 4)
                {
                    SetColorLevel(4, true);
                }
            }
            else if (level == 5)
            {
                this.img_Color_ball.Margin = new Thickness(218, 120, 0, 0);
                if (g_color_level != 5)
                {
                    SetColorLevel(5, true);
                }
            }
            else if (level == 6)
            {
                this.img_Color_ball.Margin = new Thickness(248, 120, 0, 0);
                if (g_color_level != 6)
                {
                    SetColorLevel(6, true);
                }
            }
            else if (level == 7)
            {
                this.img_Color_ball.Margin = new Thickness(278, 120, 0, 0);
                if (g_color_level != 7)
                {
                    SetColorLevel(7, true);
                }
            }
            else if (level == 8)
            {
                this.img_Color_ball.Margin = new Thickness(309, 120, 0, 0);
                if (g_color_level != 8)
                {
                    SetColorLevel(8, true);
                }
            }
            else if (level == 9)
            {
                this.img_Color_ball.Margin = new Thickness(339, 120, 0, 0);
                if (g_color_level != 9)
                {
                    SetColorLevel(9, true);
                }
            }
        }

        private void img_Brightness_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both images capture the mouse, so whichever receives the release clears its own
            // capture and the other one's in img_Brightness_bar_bg_MouseUp.
            this.img_Brightness_bar.CaptureMouse();
            this.img_Brightness_bar_bg.CaptureMouse();
            byte light_level = 0;
            Point position = e.GetPosition(this);
            double value = position.X;

            // Thresholds are 47 px apart and each equals the next level's ball margin plus 39. For
            // example, X = 250 is not < 214 but is < 261, giving level 2. An X of 355 or more
            // fails every test and leaves level 0.
            if (value < 167)
            {
                light_level = 0;
            }
            else if (value < 214)
            {
                light_level = 1;
            }
            else if (value < 261)
            {
                light_level = 2;
            }
            else if (value < 308)
            {
                light_level = 3;
            }
            else if (value < 355)
            {
                light_level = 4;
            }
            Utility.Log(string.Format("img_Brightness_bar_bg_MouseDown level = {0}", light_level));
            SetBrightnessLayout(light_level);
            e.Handled = true;
        }

        private void img_Brightness_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.img_Brightness_bar_bg.ReleaseMouseCapture();
            this.img_Brightness_bar.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void img_Brightness_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            byte light_level = 0;
            Image img = (Image)sender;
            img.CaptureMouse();
            if (img.Name == "img_Brightness_line_1")
            {
                light_level = 1;
            }
            else if (img.Name == "img_Brightness_line_2")
            {
                light_level = 2;
            }
            else if (img.Name == "img_Brightness_line_3")
            {
                light_level = 3;
            }

            Utility.Log(string.Format("img_Brightness_line_MouseDown level = {0}", light_level));
            SetBrightnessLayout(light_level);
            e.Handled = true;
        }
        private void img_Brightness_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            img.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void img_Brightness_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Arms dragging for img_Brightness_ball_MouseMove and keeps mouse events routed to the
            // ball until MouseUp releases capture.
            this.img_Brightness_ball.CaptureMouse();
            m_bLightBall_MouseDown = true;
            e.Handled = true;
        }

        private void img_Brightness_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            byte light_level = 0;
            this.img_Brightness_ball.ReleaseMouseCapture();
            // The ball margin plus 15 is compared against the click thresholds. For example, a
            // margin of 240 gives 255, which is level 2, and SetBrightnessLayout then snaps the
            // ball to 222.
            double value = this.img_Brightness_ball.Margin.Left;
            value += 15; // fine tuning

            if (value < 167)
            {
                light_level = 0;
            }
            else if (value < 214)
            {
                light_level = 1;
            }
            else if (value < 261)
            {
                light_level = 2;
            }
            else if (value < 308)
            {
                light_level = 3;
            }
            else if (value < 355)
            {
                light_level = 4;
            }

            Utility.Log(string.Format("img_Brightness_ball_MouseUp level = {0}", light_level));
            SetBrightnessLayout(light_level);
            m_bLightBall_MouseDown = false;
            e.Handled = true;
        }

        private void img_Brightness_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bLightBall_MouseDown)
            {
                Point position = e.GetPosition(this);
                // Leaving the 193–253 vertical band disarms the drag, just as on the color slider.
                if (position.Y > 253 || position.Y < 193)
                {
                    m_bLightBall_MouseDown = false;
                    return;
                }

                position.X -= 15; // fine tuning
                // The clamp range 128–316 equals the ball margins for levels 0 and 4.
                if (position.X > 316)
                {
                    position.X = 316;
                }
                else if (position.X < 128)
                {
                    position.X = 128;
                }
                this.img_Brightness_ball.Margin = new Thickness(position.X, 213, 0, 0);
                // The fill bar's right margin is 385 minus the ball margin, so the filled width
                // grows as the ball moves right. For example, a ball at 222 gives a right margin
                // of 163.
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 400 - position.X - 15, 0);
            }
        }

        /// <summary>
        /// Places the ball at five positions 47 px apart and shrinks the fill bar's right margin by
        /// 47 per level. The EC and registry write is skipped when the level equals
        /// g_brightness_level, and values above 4 change nothing.
        /// </summary>
        private void SetBrightnessLayout(uint level)
        {
            if (level == 0)
            {
                this.img_Brightness_ball.Margin = new Thickness(128, 213, 0, 0);
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 267, 0);
                if (g_brightness_level != 0)
                {
                    SetBrightnessLevel(0, true);
                }
            }
            else if (level == 1)
            {
                this.img_Brightness_ball.Margin = new Thickness(175, 213, 0, 0);
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 220, 0);
                if (g_brightness_level != 1)
                {
                    SetBrightnessLevel(1, true);
                }
            }
            else if (level == 2)
            {
                this.img_Brightness_ball.Margin = new Thickness(222, 213, 0, 0);
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 173, 0);
                if (g_brightness_level != 2)
                {
                    SetBrightnessLevel(2, true);
                }
            }
            else if (level == 3)
            {
                this.img_Brightness_ball.Margin = new Thickness(269, 213, 0, 0);
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 126, 0);
                if (g_brightness_level != 3)
                {
                    SetBrightnessLevel(3, true);
                }
            }
            else if (level == 4)
            {
                this.img_Brightness_ball.Margin = new Thickness(316, 213, 0, 0);
                this.img_Brightness_bar.Margin = new Thickness(143, 223, 79, 0);
                if (g_brightness_level != 4)
                {
                    SetBrightnessLevel(4, true);
                }
            }
        }

        //Mode
        private void image_Checked_PowerSaveMode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles on the stored value, not on the image, so the check box always flips
            // relative to what was last written.
            if (g_PowerSaveMode != 1)
            {
                Utility.Log(string.Format("image_Checked_PowerSaveMode_MouseDown ON"));
                SetPowerSaveModeLayout(1);
            }
            else
            {
                Utility.Log(string.Format("image_Checked_PowerSaveMode_MouseDown OFF"));
                SetPowerSaveModeLayout(0);
            }
        }

        /// <summary>
        /// Swaps the check-box image and always writes EC and the registry, even when the mode is
        /// unchanged. Values other than 0 or 1 are ignored.
        /// </summary>
        private void SetPowerSaveModeLayout(uint mode)
        {
            if (mode == 0)
            {
                this.image_Checked_PowerSaveMode.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\btn_uncheck.png",
                            UriKind.Relative));
                SetPowerSaveMode(0, true);
            }
            else if (mode == 1)
            {
                this.image_Checked_PowerSaveMode.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\btn_checked.png",
                            UriKind.Relative));
                SetPowerSaveMode(1, true);
            }
        }

        private void image_Checked_BreathingLightEffect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same toggle pattern as power save, driven by g_BreathingLightEffect.
            if (g_BreathingLightEffect != 1)
            {
                Utility.Log(string.Format("image_Checked_BreathingLightEffect_MouseDown ON"));
                SetBreathingLightEffectLayout(1);
            }
            else
            {
                Utility.Log(string.Format("image_Checked_BreathingLightEffect_MouseDown OFF"));
                SetBreathingLightEffectLayout(0);
            }
        }

        /// <summary>
        /// Always writes, just like SetPowerSaveModeLayout. Values other than 0 or 1 are ignored.
        /// </summary>
        private void SetBreathingLightEffectLayout(uint mode)
        {
            if (mode == 0)
            {
                this.image_Checked_BreathingLightEffect.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\btn_uncheck.png",
                            UriKind.Relative));
                SetBreathingLightEffect(0, true);
            }
            else if (mode == 1)
            {
                this.image_Checked_BreathingLightEffect.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\btn_checked.png",
                            UriKind.Relative));
                SetBreathingLightEffect(1, true);
            }
        }


        /// <summary>
        /// Stores the level first, so the registry write and later color changes see it. With the
        /// write flag set, the same product brightness × color goes to all three bytes 0x749–0x74B;
        /// for example, level 3 with color 6 writes 18, and the largest possible value is 4 × 9 =
        /// 36. The registry is updated whether or not EC is written.
        /// </summary>
        private  void SetBrightnessLevel(uint level, bool bWriteToECRam)
        {
            ulong value = 0;
            g_brightness_level = level;
            if (bWriteToECRam)
            {
                value = (ulong)level * g_color_level;
                Utility.Log(string.Format("SetBrightnessLevel level = {0}", g_brightness_level));
                Utility.Log(string.Format("0x0749h = {0}", value));
                Utility.Log(string.Format("0x074Ah = {0}", value));
                Utility.Log(string.Format("0x074Bh = {0}", value));
                WMIEC.WMIWriteECRAM(0x749, value);
                WMIEC.WMIWriteECRAM(0x74a, value);
                WMIEC.WMIWriteECRAM(0x74b, value);
            }
            SetBrightnessLevelRegistry();
        }

        /// <summary>
        /// Mirror of SetBrightnessLevel: it writes the same product to the same three bytes, so
        /// changing either setting rewrites the combined value. For example, color 9 at brightness
        /// 2 writes 18.
        /// </summary>
        private  void SetColorLevel(uint level, bool bWriteToECRam)
        {
            ulong value = 0;
            g_color_level = level;
            if (bWriteToECRam)
            {
                value = (ulong)g_brightness_level * level;
                Utility.Log(string.Format("SetColorLevel level = {0}", g_color_level));
                Utility.Log(string.Format("0x0749h = {0}", value));
                Utility.Log(string.Format("0x074Ah = {0}", value));
                Utility.Log(string.Format("0x074Bh = {0}", value));
                WMIEC.WMIWriteECRAM(0x749, value);
                WMIEC.WMIWriteECRAM(0x74a, value);
                WMIEC.WMIWriteECRAM(0x74b, value);
            }
            SetColorLevelRegistry();
        }

        /// <summary>
        /// The global is updated before any EC access, so the hook thread sees the new mode even if
        /// the EC read fails. Mode 0 clears bit 1 of 0x748 (0x07 becomes 0x05) and mode 1 sets it.
        /// Any other mode writes no EC and only updates the global and the registry.
        /// </summary>
        private  void SetPowerSaveMode(uint mode, bool bWriteToECRam)
        {
            g_PowerSaveMode = mode;

            Object val = 0;
            if (mode == 0) //OFF
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetPowerSaveMode level = {0}", g_PowerSaveMode));
                    if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                    {
                        Console.WriteLine("[ImageProjectionLightAPP][SetPowerSaveMode]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Masking with 0xff before the AND keeps the result within a byte, so
                        // Convert.ToByte cannot overflow on a wider value read from EC.
                        byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) & 0xfd);
                        WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                        Utility.Log(string.Format("0x0748.1 = 0"));
                    }
                }
            }
            else if (mode == 1) //ON
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetPowerSaveMode level = {0}", g_PowerSaveMode));
                    if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                    {
                        Console.WriteLine("[ImageProjectionLightAPP][SetPowerSaveMode]WMIReadECRAM failed ");
                    }
                    else
                    {
                        byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) | 0x02);
                        WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                        Utility.Log(string.Format("0x0748.1 = 1"));
                    }
                }
            }
            SetPowerSaveModeRegistry();
        }

        /// <summary>
        /// The EC bit is inverted relative to the mode: mode 0 sets bit 3 (0x03 becomes 0x0B) and
        /// mode 1 clears it (0x0B becomes 0x03). A failed read skips the EC write, but the global
        /// and the registry are still updated.
        /// </summary>
        private  void SetBreathingLightEffect(uint mode, bool bWriteToECRam)
        {
            g_BreathingLightEffect = mode;

            Object val = 0;
            if (mode == 0)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetBreathingLightEffect level = {0}", g_BreathingLightEffect));
                    if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                    {
                        Console.WriteLine("[ImageProjectionLightAPP][SetBreathingLightEffect]WMIReadECRAM failed ");
                    }
                    else
                    {
                        byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) | 0x08);
                        WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                        Utility.Log(string.Format("0x0748.3 = 1"));
                    }
                }
            }
            else if (mode == 1)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetBreathingLightEffect level = {0}", g_BreathingLightEffect));
                    if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                    {
                        Console.WriteLine("[ImageProjectionLightAPP][SetBreathingLightEffect]WMIReadECRAM failed ");
                    }
                    else
                    {
                        byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) & 0xf7);
                        WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                        Utility.Log(string.Format("0x0748.3 = 0"));
                    }
                }
            }
            SetBreathingLightEffectRegistry();
        }

        /// <summary>
        /// Exceptions are swallowed, so if the registry write fails the in-memory value and EC RAM
        /// stay changed and only persistence is lost. The next LoadRegistry then restores the older
        /// stored value.
        /// </summary>
        private void SetBrightnessLevelRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BrightnessLevel", g_brightness_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same swallow-on-failure behavior as SetBrightnessLevelRegistry, for ColorLevel.
        /// </summary>
        private void SetColorLevelRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "ColorLevel", g_color_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same swallow-on-failure behavior, for PowerSaveMode.
        /// </summary>
        private void SetPowerSaveModeRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "PowerSaveMode", g_PowerSaveMode, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same swallow-on-failure behavior, for BreathingLightEffect.
        /// </summary>
        private void SetBreathingLightEffectRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BreathingLightEffect", g_BreathingLightEffect, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Fills the five statics from the registry, passing defaults for missing values. Each
        /// out-of-range setting is rewritten to its default in the registry before use, so a later
        /// read returns a valid value. Any exception during the reads or casts sends all settings
        /// to the catch block, which writes and applies every default.
        /// </summary>
        private void LoadRegistry()
        {
            try
            {
                int brightnessLevel = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BrightnessLevel", 4u);
                int colorLevel = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "ColorLevel", 6u);
                int powerSaveMode = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "PowerSaveMode", 1u);
                int breathingLightEffect = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BreathingLightEffect", 1u);
                // ProjectLightColor comes from a separate Support key and is never range-checked
                // or written back. The catch block resets it to 2 in memory only.
                int projectLightColor = (int)Utility.RegistrySoftwareKeyRead(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\Support", "ProjectLightColor", 2);
                if (brightnessLevel < 0x0 || brightnessLevel > 0x4)
                {
                    Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BrightnessLevel", 4u, Microsoft.Win32.RegistryValueKind.DWord);
                    brightnessLevel = 4;
                }
                if (colorLevel < 0x0 || colorLevel > 0x9)
                {
                    Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "ColorLevel", 6u, Microsoft.Win32.RegistryValueKind.DWord);
                    colorLevel = 6;
                }
                if (powerSaveMode < 0x0 || powerSaveMode > 0x1)
                {
                    Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "PowerSaveMode", 1u, Microsoft.Win32.RegistryValueKind.DWord);
                    powerSaveMode = 1;
                }
                if (breathingLightEffect < 0x0 || breathingLightEffect > 0x1)
                {
                    Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BreathingLightEffect", 1u, Microsoft.Win32.RegistryValueKind.DWord);
                    breathingLightEffect = 1;
                }

                // Nothing reaches the statics until every value has been read and validated, so a
                // failure partway through leaves none of them half-updated before the catch block
                // sets the defaults.
                g_brightness_level = (uint)brightnessLevel;
                g_color_level = (uint)colorLevel;
                g_PowerSaveMode = (uint)powerSaveMode;
                g_BreathingLightEffect = (uint)breathingLightEffect;
                g_projectLight_color = (uint)projectLightColor;
            }
            catch
            {
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BrightnessLevel", 4u, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "ColorLevel", 6u, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "PowerSaveMode", 1u, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(Microsoft.Win32.RegistryHive.LocalMachine, "\\OEM\\MyApp\\ImageProjectionLight", "BreathingLightEffect", 1u, Microsoft.Win32.RegistryValueKind.DWord);
                g_brightness_level = 4;
                g_color_level = 6;
                g_PowerSaveMode = 1;
                g_BreathingLightEffect = 1;
                g_projectLight_color = 2;
            }
        }

        private static string GetTime()
        {
            DateTime dataValue;
            dataValue = new System.DateTime();
            dataValue = System.DateTime.Now;
            // The hh specifier is a 12-hour clock with no AM/PM marker, so morning and afternoon
            // times print the same hour digits. The result is used only to mark log sections.
            string sTime = dataValue.ToString("yyyy-MM-dd_hh-mm-ss_fff");
            return sTime;
        }

        //Hook
        static int MouseHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            // Signals activity for every event, whatever nCode is, and then passes the event on
            // with CallNextHookEx so other hooks and the target window still receive the input.
            Hook_Event.Set();
            return NativeMethod.CallNextHookEx(s_MouseHookHandle, nCode, wParam, lParam);
        }

        static int KeyboardProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            // Same as MouseHookProc: any key event wakes the listen thread and then continues down
            // the hook chain.
            Hook_Event.Set();
            return NativeMethod.CallNextHookEx(s_KeyboardHookHandle, nCode, wParam, lParam);

        }

        /// <summary>
        /// Installs global low-level hooks (module IntPtr.Zero, thread 0) only when no handle is
        /// held. Low-level hook callbacks run on the installing thread, so that thread must keep
        /// pumping messages. On failure the handle stays 0 and the last Win32 error is logged, so a
        /// later call retries.
        /// </summary>
        static void CreateHookDelegate()
        {
            Utility.Log("[Trace]CreateHookDelegate start");
            if (s_MouseHookHandle == 0)
            {
                s_MouseDelegate = MouseHookProc; //must be static
                s_MouseHookHandle = NativeMethod.SetWindowsHookEx(NativeMethod.WH_MOUSE_LL, s_MouseDelegate, IntPtr.Zero, 0);
                if (s_MouseHookHandle == 0)
                {
                    Console.WriteLine("SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error()));
                }
            }

            if (s_KeyboardHookHandle == 0)
            {
                s_KeyBoardDelegate = KeyboardProc; //must be static
                s_KeyboardHookHandle = NativeMethod.SetWindowsHookEx(NativeMethod.WH_KEYBOARD_LL, s_KeyBoardDelegate, IntPtr.Zero, 0);
                if (s_KeyboardHookHandle == 0)
                {
                    Console.WriteLine("SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error()));
                }
            }
            Utility.Log("[Trace]CreateHookDelegate finished");
        }

        /// <summary>
        /// Each handle and delegate is cleared even when UnhookWindowsHookEx reports failure, so
        /// the next CreateHookDelegate installs fresh hooks instead of treating the old ones as
        /// still active.
        /// </summary>
        static void DeleteHookDelegate()
        {
            Utility.Log("[Trace]DeleteHookDelegate start");
            if (s_MouseHookHandle != 0)
            {
                int ret = NativeMethod.UnhookWindowsHookEx(s_MouseHookHandle);
                s_MouseHookHandle = 0;
                s_MouseDelegate = null;

                if (ret == 0)
                {
                    Console.WriteLine("UnhookWindowsHookEx failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]UnhookWindowsHookEx failed = {0}", Marshal.GetLastWin32Error()));
                }
            }

            if (s_KeyboardHookHandle != 0)
            {
                int ret = NativeMethod.UnhookWindowsHookEx(s_KeyboardHookHandle);
                s_KeyboardHookHandle = 0;
                s_KeyBoardDelegate = null;

                if (ret == 0)
                {
                    Console.WriteLine("UnhookWindowsHookEx failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]UnhookWindowsHookEx failed = {0}", Marshal.GetLastWin32Error()));
                }
            }
            Utility.Log("[Trace]DeleteHookDelegate finished");
        }

        /// <summary>
        /// Every wake-up from input restarts the ten-minute wait, so the idle branch runs only
        /// after a full ten minutes with no mouse or keyboard event at all. Bits 4 and 5 of 0x748
        /// are only ever set here, never cleared, and m_bHookLightBarOnOff decides which of the two
        /// a transition raises.
        /// </summary>
        static void HookThreadProc()
        {
            while (!HookThread_Exit)
            {
                // WaitOne returns true when a hook signaled and false when the timeout expires.
                if (Hook_Event.WaitOne(600000))  //wait for Event Hook_Event or 10 mins
                {
                    // Rechecking the flag right after waking lets DeleteListenThread's Set end the
                    // loop without it being treated as user input.
                    if (HookThread_Exit)
                        break;

                    // Activity only acts after an idle transition. A sequence of idle (bit 4 set,
                    // flag false) followed by a key press sets bit 5 and restores the flag.
                    // Further input while the flag is true does nothing.
                    if (!m_bHookLightBarOnOff)
                    {
                        Utility.Log("---------------" + GetTime() + "---------------");
                        Utility.Log("[ImageProjectionLight][HookThreadProc]KB or mouse is using ");
                        Object val = 0;
                        if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                        {
                            Console.WriteLine("[ImageProjectionLight][HookThreadProc]WMIReadECRAM failed ");
                        }
                        else
                        {
                            byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) | 0x20);
                            WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                            Utility.Log(string.Format("0x0748.5 = 1"));
                        }
                        m_bHookLightBarOnOff = true;

                    }
                }
                else if (g_PowerSaveMode == 0x1)
                {
                    if (m_bHookLightBarOnOff)   //Light bar is on
                    {
                        Utility.Log("---------------" + GetTime() + "---------------");
                        Utility.Log("[ImageProjectionLight][HookThreadProc]KB and mouse not used ");
                        Object val = 0;
                        if (!WMIEC.WMIReadECRAM(0x748, ref val)) //read ec ram 0x0748 
                        {
                            Console.WriteLine("[ImageProjectionLight][HookThreadProc]WMIReadECRAM failed ");
                        }
                        else
                        {
                            byte value1 = Convert.ToByte((Convert.ToUInt64(val) & 0xff) | 0x10);
                            WMIEC.WMIWriteECRAM(0x748, value1); //write ec ram 0x0748
                            Utility.Log(string.Format("0x0748.4 = 1"));
                        }
                        // The flag is cleared even if the EC read failed, so the next input still
                        // runs the activity branch.
                        m_bHookLightBarOnOff = false;

                    }
                }
            }
            // Clearing the field lets CreateListenThread start a new thread after this one has
            // exited.
            HookThread = null;
        }

        /// <summary>
        /// The thread keeps IsBackground at its default of false, so it is a foreground thread and
        /// keeps the process alive until its loop ends. Calling this while a thread exists only
        /// logs.
        /// </summary>
        private static void CreateListenThread()
        {
            Utility.Log("---------------" + GetTime() + "---------------");
            Utility.Log("[Trace]CreateListenThread start");
            if (HookThread == null)
            {
                HookThread_Exit = false;
                HookThread = new System.Threading.Thread(HookThreadProc);
                HookThread.Start();
            }
            Utility.Log("[Trace]CreateListenThread end");
        }

        private static void DeleteListenThread()
        {
            Utility.Log("[Trace]DeleteListenThread start");
            // The flag must be set before Set: the woken thread checks it right after WaitOne
            // returns and exits at once, instead of after up to ten minutes. The method returns
            // without waiting for the thread to end.
            HookThread_Exit = true;
            Hook_Event.Set();
            Utility.Log("[Trace]DeleteListenThread end");
        }
        private void SetColorBarComponent()
        {
            // Reads g_projectLight_color, so it must run after LoadRegistry. Values 0–2 pick the
            // matching letter and colored bar, and any other value shows the plain bar with an
            // empty letter.
            switch (g_projectLight_color)
            {
                case 0:
                    text_Color.Text = "R";
                    img_Color_bar.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\light-red.png",
                                UriKind.Relative));
                    break;
                case 1:
                    text_Color.Text = "G";
                    img_Color_bar.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\light-green.png",
                                UriKind.Relative));
                    break;
                case 2:
                    text_Color.Text = "B";
                    img_Color_bar.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\light-blue.png",
                                UriKind.Relative));
                    break;
                default:
                    text_Color.Text = "";
                    img_Color_bar.Source = new BitmapImage(new Uri(@"..\Image\ImageProjectionLight\bar.png",
                                UriKind.Relative));
                    break;
            }
        }
    }
}
