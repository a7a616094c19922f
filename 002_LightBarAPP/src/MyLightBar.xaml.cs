/*
 * Lets the user choose a brightness level, red, green and blue levels and two on/off modes, and
 * applies them by writing bytes at offsets 0x0748 to 0x074B through WMIEC.WMIWriteECRAM, saving
 * each value in the registry as well. The constructor loads the saved values into static fields,
 * writes them out after a three-second wait and moves the slider images to match. Slider handlers
 * turn a pointer x position into a level, and each SetXLayout places the image and calls the
 * matching setter, which computes the byte, writes it and saves the registry value. A power-resume
 * handler replays the stored settings. Low-level mouse and keyboard hooks signal an auto-reset
 * event on every input, and a separate thread waits on it with a ten-minute timeout to set one bit
 * of the 0x0748 byte when the user goes idle and another when input returns.
 */
using Microsoft.Win32;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Threading;
using System.Management;
using System.Windows.Media.Imaging;

using System.Runtime.InteropServices;

namespace LightBarAPP
{

    /// <summary>
    /// MyLightBar.xaml 的互動邏輯
    /// </summary>
    public partial class MyLightBar : Window
    {
        /// <summary>
        /// Native hook handles returned by SetWindowsHookEx; 0 means the hook is not installed,
        /// which CreateHookDelegate checks before installing and DeleteHookDelegate resets after
        /// unhooking.
        /// </summary>
        static int s_MouseHookHandle;
        static int s_KeyboardHookHandle;
        /// <summary>
        /// The hook delegates are held in static fields so they stay reachable for as long as
        /// native code holds a pointer to them; a collected delegate would leave the hook calling
        /// freed code.
        /// </summary>
        static NativeMethod.HookProc s_MouseDelegate;
        static NativeMethod.HookProc s_KeyBoardDelegate;
        /// <summary>
        /// Null when no listen thread is running; HookThreadProc sets it back to null on exit so
        /// CreateListenThread can start a fresh one.
        /// </summary>
        static Thread HookThread;

        /// <summary>
        /// Current brightness level in the range 0 to 4; it multiplies each colour level to give
        /// the byte written at 0x0749, 0x074A and 0x074B.
        /// </summary>
        private static uint g_brightness_level = 4;
        /// <summary>
        /// Colour levels for red, green and blue, each in the range 0 to 9; the defaults here match
        /// the ones LoadRegistry falls back to.
        /// </summary>
        private static uint g_red_level = 6;
        private static uint g_green_level = 6;
        private static uint g_blue_level = 6;
        /// <summary>
        /// 1 turns on idle dimming in HookThreadProc and sets bit 1 of the 0x0748 byte; 0 clears
        /// that bit.
        /// </summary>
        private static uint g_PowerSaveMode = 1;
        /// <summary>
        /// 0 sets bit 3 of the 0x0748 byte and 1 clears it, as SetBreathingLightEffect shows.
        /// </summary>
        private static uint g_BreathingLightEffect = 1;

        /// <summary>
        /// Each flag is true from a ball's MouseDown until its MouseUp, or until the pointer leaves
        /// that slider's vertical band; MouseMove only drags the ball while its flag is true.
        /// </summary>
        private static bool m_bRedBall_MouseDown = false;
        private static bool m_bGreenBall_MouseDown = false;
        private static bool m_bBlueBall_MouseDown = false;
        private static bool m_bLightBall_MouseDown = false;

        /// <summary>
        /// Signalled by both hook callbacks on every input event and by DeleteListenThread; being
        /// auto-reset, any number of Set calls between waits wake the listen thread once.
        /// </summary>
        private static AutoResetEvent Hook_Event = new AutoResetEvent(false);
        /// <summary>
        /// Set by DeleteListenThread before signalling Hook_Event, and checked by the listen loop
        /// both at the top and right after each wake.
        /// </summary>
        private static bool HookThread_Exit = false;
        /// <summary>
        /// True while the bar is treated as active; the listen thread sets it false after writing
        /// the idle bit and true after writing the activity bit, so each bit is written once per
        /// state change.
        /// </summary>
        private static bool m_bHookLightBarOnOff = true;

        /// <summary>
        /// set language dictionary
        /// </summary>
        private void SetLanguageDictionary()
        {
            string cultureName = Thread.CurrentThread.CurrentCulture.ToString();
            int curLCID = 0x0804; //default Simplified Chinese

            // If the registry read throws, the catch leaves curLCID at 0x0804, so the zh-CN
            // dictionary loads.
            try
            {
                curLCID = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", "LCID", 0x0804);

            }
            catch
            {
            }

            ResourceDictionary rd = new ResourceDictionary();

            // 0x0409 picks en-US.xaml and 0x0804 picks zh-CN.xaml; any other stored value also
            // falls back to en-US.xaml, which differs from the 0x0804 used when the read fails.
            switch (curLCID)
            {
                case 0x0409:
                    {
                        rd.Source = new Uri(@"..\Language\en-US.xaml", UriKind.Relative);
                        break;
                    }
                case 0x0804:
                    {
                        rd.Source = new Uri(@"..\Language\zh-CN.xaml", UriKind.Relative);
                        break;
                    }
                default:
                    {
                        rd.Source = new Uri(@"..\Language\en-US.xaml", UriKind.Relative);
                        break;
                    }
            }
            // Adding to the window's merged dictionaries makes the chosen language's resources
            // available for lookup from this window's elements.
            this.Resources.MergedDictionaries.Add(rd);
        }

        /// <summary>
        /// Handler for events delivered through WMIEC.StartWMIReceiveEvent; it runs on the thread
        /// that delivers the event.
        /// </summary>
        private void WMIHandleEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // The ULong system property goes through its string form into an int; a missing
                // property or a value too large for int throws, and the catch below writes the
                // message to the console instead of letting it escape the event thread.
                int ULong = Convert.ToInt32(e.NewEvent.SystemProperties["ULong"].Value.ToString());
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        // restore the settings after wake up
        private async void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)                       
        {
            // Logs every power mode change, but only a resume does further work; suspend and
            // status-change notifications stop after this log line.
            Utility.Log("SystemEvents_PowerModeChanged");
            if (e.Mode == PowerModes.Resume)
            {
                Utility.Log("---------------" + GetTime() + "---------------");
                Utility.Log("Resume");

                // Reloads the persisted values into the static fields, so the replay below uses
                // what was saved before sleep, with out-of-range values replaced by defaults.
                LoadRegistry();

                // Waits three seconds before any controller write after wake. The constructor uses
                // the same delay before its first writes. The wait is awaited, not slept, so the UI
                // thread keeps servicing the low-level input hooks.
                await System.Threading.Tasks.Task.Delay(3000);
                // SetBrightnessLevel with a write sends all three colour bytes, each brightness
                // times colour; the layout calls after it compare against fields LoadRegistry just
                // set, so they only move images, except the power-save and breathing layouts,
                // which always write their bit.
                SetBrightnessLevel(g_brightness_level,true);
                SetBrightnessLayout(g_brightness_level);
                SetRedLayout(g_red_level);
                SetGreenLayout(g_green_level);
                SetBlueLayout(g_blue_level);
                SetPowerSaveModeLayout(g_PowerSaveMode);
                SetBreathingLightEffectLayout(g_BreathingLightEffect);

                Object obj = 0;
                // A successful read of the 0x0748 byte is needed to go on; if it fails, the
                // handler returns before the delayed power-save and breathing writes below.
                if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                {
                    Console.WriteLine("[LightBarAPP][SystemEvents_PowerModeChanged]WMIReadECRAM failed ");
                    return;
                }
                UInt64 ECCmdRet = Convert.ToUInt64(obj);

                    // After another half second the power-save and breathing bits are written
                    // again, on top of the writes the two layout calls above already made.
                    await System.Threading.Tasks.Task.Delay(500);
                    SetPowerSaveMode(g_PowerSaveMode, true);

                SetBreathingLightEffect(g_BreathingLightEffect, true);
                
                return;
            }
        }

        /// <summary>
        /// //constructure
        /// </summary>
        public MyLightBar()
        {
            // Order matters here: controls must exist before the language and layout calls, the
            // registry must be loaded before anything is written, and the listen thread is started
            // before the hooks begin signalling it.
            Utility.Log("---------------" + GetTime() + "---------------");

                // Registers WMIHandleEvent with WMIEC before the window's own components are
                // created.
                WMIEC.StartWMIReceiveEvent(new EventArrivedEventHandler(WMIHandleEvent));

            // Subscribes to system power changes so SystemEvents_PowerModeChanged can replay
            // settings after resume.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            // Creates the named images such as img_Red_ball and the window's Resources that the
            // following calls use; calling them earlier would find those controls null.
            InitializeComponent();
            SetLanguageDictionary();
            // Fills the static level and mode fields from the registry, falling back to defaults
            // 4, 6, 6, 6, 1, 1.
            LoadRegistry();
            // Sets bit 0 and clears bit 7 of the 0x0748 byte before any colour bytes are written.
            LoadSetting();
            // Blocks the constructing thread for the full three seconds, before the window is
            // shown and before the hooks are installed.
            System.Threading.Thread.Sleep(3000);

            // Writes all three colour bytes at once; the layout calls that follow see fields equal
            // to their arguments and only place images, apart from the two mode layouts, which
            // write their bits unconditionally.
            SetBrightnessLevel(g_brightness_level, true);
            SetBrightnessLayout(g_brightness_level);
            SetRedLayout(g_red_level);
            SetGreenLayout(g_green_level);
            SetBlueLayout(g_blue_level);
            SetPowerSaveModeLayout(g_PowerSaveMode);
            SetBreathingLightEffectLayout(g_BreathingLightEffect);

            // The listen thread starts first and waits on Hook_Event; installing the hooks next is
            // what starts signalling it.
            CreateListenThread();
            CreateHookDelegate();
        }

        /// <summary>
        /// LoadSetting
        /// </summary>
        private void LoadSetting()
        {
            // Read-modify-write of the 0x0748 byte; if the read fails nothing is written and the
            // method returns.
            Utility.Log(string.Format("LoadSetting()"));
            Object obj = 0;
            if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
            {
                Console.WriteLine("[LightBarAPP][LoadSetting]WMIReadECRAM failed ");
                return;
            }
            // Keeps the low byte of the read value and sets bit 0; for a read value of 0x80 this
            // gives 0x81.
            byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) | 0x01);
            // Clears bit 7, so the 0x81 from the example becomes 0x01 before it is written back.
            data &= unchecked((byte)(~(1 << 7)));
            WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
            Utility.Log(string.Format("0x0748.0 = 1"));
            Utility.Log(string.Format("0x0748.7 = 0"));
        }

        /// <summary>
        /// UnLoadSetting
        /// </summary>
        private void UnLoadSetting()
        {
            // Read-modify-write of the 0x0748 byte that clears bits 0 to 3 and leaves bits 4 to 7
            // as read; a failed read skips the write.
            Utility.Log(string.Format("UnLoadSetting()"));
            Object obj = 0;
            if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
            {
                Console.WriteLine("[LightBarAPP][UnLoadSetting]WMIReadECRAM failed ");
                return;
            }
            // Clears bit 0 of the low byte; together with the next three lines a read value of
            // 0xFF ends up as 0xF0 and 0x0F ends up as 0x00.
            byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) & (~(1 << 0)));         
            data &= unchecked((byte)(~(1 << 1)));
            data &= unchecked((byte)(~(1 << 2)));
            data &= unchecked((byte)(~(1 << 3)));
            WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
            Utility.Log(string.Format("0x0748.0 = 0"));
            Utility.Log(string.Format("0x0748.1 = 0"));
            Utility.Log(string.Format("0x0748.2 = 0"));
            Utility.Log(string.Format("0x0748.3 = 0"));
        }

        //-----------------------------------------------------------------


        /// <summary>
        /// LightBar_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LightBar_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Normal Interface
        // Interface
        private void BackgroundGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves the window with the pointer; slider handlers mark their MouseDown events
            // handled so they do not bubble on to ancestor handlers.
            DragMove();
        }



        /// <summary>
        /// btn_small_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_small_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Minimises the window without hiding it.
            this.WindowState = WindowState.Minimized;
        }


        /// <summary>
        /// btn_close_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hides instead of closing, so the window object, hooks and listen thread stay alive
            // and a later show message can bring it back.
            this.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Btn_Cancel_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the window; levels changed while it was open have already been written
            // and saved, and they stay in effect.
            this.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Btn_Default_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Default_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the layout methods so the images move as well as the values. For
            // example, with brightness 2 and red 9, SetBrightnessLayout(4) first writes red as 4 x
            // 9 = 36, then SetRedLayout(6) writes 4 x 6 = 24.
            SetBrightnessLayout(4);
            SetRedLayout(6);
            SetGreenLayout(6);
            SetBlueLayout(6);
            SetPowerSaveModeLayout(1);
            SetBreathingLightEffectLayout(1);
        }

        /// <summary>
        /// funcion: hide window at startup and hook window messages
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window starts hidden and appears only when WM_MSG_MYAPP arrives with
            // MSG_MYLIGHTBAR1_AP_SHOW.
            this.Visibility = Visibility.Hidden;
            // The window handle exists only once the source is initialised, so the message hook
            // can be attached here and not in the constructor.
            base.OnSourceInitialized(e);
            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(WndProc);
        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_MSG_MYAPP carries a command in wParam. MSG_MYLIGHTBAR1_AP_SHOW shows and
            // restores the window, MSG_MYLIGHTBAR1_AP_HIDE hides it, and other values are ignored.
            if (msg == APMessage.WM_MSG_MYAPP)
            {
                // The command arrives in wParam; only the two values below are acted on.
                switch ((int)wParam)
                {
                    case APMessage.MSG_MYLIGHTBAR1_AP_SHOW:
                        // Setting Topmost on and then off brings the window to the front without
                        // leaving it always on top.
                        this.Topmost = true;
                        this.Visibility = Visibility.Visible;
                        this.WindowState = WindowState.Normal;
                        // The taskbar button is turned on in both cases, including when the window
                        // is hidden.
                        this.ShowInTaskbar = true;
                        this.Topmost = false;
                        break;
                    case APMessage.MSG_MYLIGHTBAR1_AP_HIDE:
                        this.Topmost = true;
                        this.Visibility = Visibility.Hidden;
                        this.WindowState = System.Windows.WindowState.Normal;
                        this.ShowInTaskbar = true;
                        this.Topmost = false;
                        break;
                }
            }
            // handled is never set, so WPF still passes every message, including WM_MSG_MYAPP, on
            // to its normal processing.
            return IntPtr.Zero;
        }

        #endregion
        #region Red

        /// <summary>
        /// img_Red_bar_bg_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Maps a click on the red track to a level 0 to 9 using x in window coordinates.
            Point point = e.GetPosition(this);
            double x = point.X;
            byte level_num = 0;
            // Each branch takes the first bound the x value is below; for example x = 200 is not
            // below 187 but is below 218, so the level is 4. A point at 384 or beyond matches no
            // branch and keeps the initial 0.
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }
            Utility.Log(string.Format("img_Red_bar_bg_MouseDown level = {0}", level_num));
            // SetRedLayout snaps the ball to the level's position and writes only if the level
            // changed.
            SetRedLayout(level_num);
            // Marking the event handled stops it from bubbling to ancestor MouseDown handlers.
            e.Handled = true;
        }

        /// <summary>
        /// img_Red_bar_bg_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Handled so the release on the track does not reach ancestor handlers.
            e.Handled = true;
        }

        /// <summary>
        /// img_Red_line_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is one of the tick images between levels; its name decides the level.
            Image red_line = (Image)sender;

            // Capturing makes this image get the matching MouseUp even if the pointer moves off
            // it, so img_Red_line_MouseUp can release the capture.
            red_line.CaptureMouse();
            byte level_num = 0;
            // Names img_Red_line_1 to img_Red_line_8 give levels 1 to 8; any other sender name
            // leaves the level at 0.
            if (red_line.Name == "img_Red_line_1")
            {
                level_num = 1;
            }
            else if (red_line.Name == "img_Red_line_2")
            {
                level_num = 2;
            }
            else if (red_line.Name == "img_Red_line_3")
            {
                level_num = 3;
            }
            else if (red_line.Name == "img_Red_line_4")
            {
                level_num = 4;
            }
            else if (red_line.Name == "img_Red_line_5")
            {
                level_num = 5;
            }
            else if (red_line.Name == "img_Red_line_6")
            {
                level_num = 6;
            }
            else if (red_line.Name == "img_Red_line_7")
            {
                level_num = 7;
            }
            else if (red_line.Name == "img_Red_line_8")
            {
                level_num = 8;
            }
            Utility.Log(string.Format("img_Red_line_MouseDown level = {0}", level_num));
            SetRedLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Red_line_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image red_line = (Image)sender;
            // Ends the capture taken in img_Red_line_MouseDown.
            red_line.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// img_Red_ball_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps MouseMove and MouseUp coming to the ball while the pointer is dragged
            // across the window.
            img_Red_ball.CaptureMouse();
            m_bRedBall_MouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// img_Red_ball_MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bRedBall_MouseDown)
            {
                Point point = e.GetPosition(this);
                // The drag stays live only while the pointer is between y 110 and 170; leaving
                // that band clears the flag, so the ball stays where it is and later moves are
                // ignored, but the capture remains and MouseUp still snaps from that position.
                if ((point.Y > 170) || (point.Y < 110))
                {
                    m_bRedBall_MouseDown = false;
                    return;
                }
                // Subtracting 15 keeps the ball's left margin 15 pixels left of the pointer; the
                // level tests in MouseUp add the same 15 back.
                point.X = point.X - 15;
                // Clamps the margin to 66 to 339, the ball positions SetRedLayout uses for levels
                // 0 and 9.
                if (point.X > 339)
                {
                    point.X = 339;
                }
                else if (point.X < 66)
                {
                    point.X = 66;
                }
                // Only the image moves during the drag; no level is written until MouseUp.
                img_Red_ball.Margin = new System.Windows.Thickness(point.X, 117, 0, 0);
            }
        }

        /// <summary>
        /// img_Red_ball_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Red_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases the capture taken in img_Red_ball_MouseDown before the level is applied.
            img_Red_ball.ReleaseMouseCapture();
            byte level_num = 0;

            // Adding 15 back turns the ball margin into the pointer x the track thresholds use;
            // the clamped range 66 to 339 becomes 81 to 354, so a drag always lands on a level
            // from 0 to 9.
            double x = img_Red_ball.Margin.Left;
            x = x + 15;
            // Same thresholds as the track click; for example a margin of 200 gives x = 215, below
            // 218, so level 4.
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }

            Utility.Log(string.Format("img_Red_ball_MouseUp level = {0}", level_num));
            SetRedLayout(level_num);
            // The flag is cleared after the level is applied, ending the drag even if it was still
            // active.
            m_bRedBall_MouseDown = false;
            e.Handled = true;
        }

        /// <summary>
        /// SetRedLayout
        /// </summary>
        /// <param name="level"></param>
        private void SetRedLayout(uint level)
        {
            // Places the red ball at the left margin for the level (66, 97, 127, 157, 187, 218,
            // 248, 278, 309, 339 for levels 0 to 9) and calls SetRedLevel only when the stored
            // level differs, so re-selecting the current level writes nothing. Each margin plus 15
            // falls back into its own level's range, for example 97 + 15 = 112 gives level 1.
            // Levels above 9 do nothing.
            if (level == 0)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(66, 117, 0, 0);
                if (g_red_level != 0)
                {
                    SetRedLevel(0, true);
                }
            }
            else if (level == 1)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(97, 117, 0, 0);
                if (g_red_level != 1)
                {
                    SetRedLevel(1, true);
                }
            }
            else if (level == 2)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(127, 117, 0, 0);
                if (g_red_level != 2)
                {
                    SetRedLevel(2, true);
                }
            }
            else if (level == 3)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(157, 117, 0, 0);
                if (g_red_level != 3)
                {
                    SetRedLevel(3, true);
                }
            }
            else if (level == 4)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(187, 117, 0, 0);
                if (g_red_level != 4)
                {
                    SetRedLevel(4, true);
                }
            }
            else if (level == 5)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(218, 117, 0, 0);
                if (g_red_level != 5)
                {
                    SetRedLevel(5, true);
                }
            }
            else if (level == 6)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(248, 117, 0, 0);
                if (g_red_level != 6)
                {
                    SetRedLevel(6, true);
                }
            }
            else if (level == 7)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(278, 117, 0, 0);
                if (g_red_level != 7)
                {
                    SetRedLevel(7, true);
                }
            }
            else if (level == 8)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(309, 117, 0, 0);
                if (g_red_level != 8)
                {
                    SetRedLevel(8, true);
                }
            }
            else if (level == 9)
            {
                img_Red_ball.Margin = new System.Windows.Thickness(339, 117, 0, 0);
                if (g_red_level != 9)
                {
                    SetRedLevel(9, true);
                }
            }
        }
        #endregion
        #region Green

        /// <summary>
        /// img_Green_bar_bg_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same mapping as the red track, using the green ball's row; for example x = 90 is
            // below 96, so level 0.
            Point point = e.GetPosition(this);
            double x = point.X;
            byte level_num = 0;
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }
            Utility.Log(string.Format("img_Green_bar_bg_MouseDown level = {0}", level_num));
            // SetGreenLayout writes SetGreenLevel only when the level differs from g_green_level.
            SetGreenLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Green_bar_bg_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// img_Green_line_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Tick images img_Green_line_1 to img_Green_line_8 give levels 1 to 8, any other name
            // gives 0; the image takes capture until its MouseUp.
            Image green_line = (Image)sender;
            green_line.CaptureMouse();
            byte level_num = 0;
            if (green_line.Name == "img_Green_line_1")
            {
                level_num = 1;
            }
            else if (green_line.Name == "img_Green_line_2")
            {
                level_num = 2;
            }
            else if (green_line.Name == "img_Green_line_3")
            {
                level_num = 3;
            }
            else if (green_line.Name == "img_Green_line_4")
            {
                level_num = 4;
            }
            else if (green_line.Name == "img_Green_line_5")
            {
                level_num = 5;
            }
            else if (green_line.Name == "img_Green_line_6")
            {
                level_num = 6;
            }
            else if (green_line.Name == "img_Green_line_7")
            {
                level_num = 7;
            }
            else if (green_line.Name == "img_Green_line_8")
            {
                level_num = 8;
            }
            Utility.Log(string.Format("img_Green_line_MouseDown level = {0}", level_num));
            SetGreenLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Green_line_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image green_line = (Image)sender;
            // Ends the capture taken in img_Green_line_MouseDown.
            green_line.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// img_Green_ball_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag of the green ball; MouseMove acts only while m_bGreenBall_MouseDown is
            // true.
            img_Green_ball.CaptureMouse();
            m_bGreenBall_MouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// img_Green_ball_MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bGreenBall_MouseDown)
            {
                Point point = e.GetPosition(this);
                // The green drag band is y 144 to 204; leaving it clears the flag, while capture
                // is kept until MouseUp.
                if ((point.Y > 204) || (point.Y < 144))
                {
                    m_bGreenBall_MouseDown = false;
                    return;
                }

                // Same 15-pixel offset and 66 to 339 clamp as the red ball, with the ball's top
                // fixed at 164.
                point.X = point.X - 15;
                if (point.X > 339)
                {
                    point.X = 339;
                }
                else if (point.X < 66)
                {
                    point.X = 66;
                }
                img_Green_ball.Margin = new System.Windows.Thickness(point.X, 164, 0, 0);
            }
        }

        /// <summary>
        /// img_Green_ball_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Green_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            img_Green_ball.ReleaseMouseCapture();
            byte level_num = 0;

            // The margin plus 15 is tested against the same thresholds; for example margin 339
            // gives 354, below 384, so level 9.
            double x = img_Green_ball.Margin.Left;
            x = x + 15;
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }

            Utility.Log(string.Format("img_Green_ball_MouseUp level = {0}", level_num));
            SetGreenLayout(level_num);
            m_bGreenBall_MouseDown = false;
            e.Handled = true;
        }

        /// <summary>
        /// SetGreenLayout
        /// </summary>
        /// <param name="level"></param>
        private void SetGreenLayout(uint level)
        {
            // Same positions as SetRedLayout on the green row at top 164; SetGreenLevel runs only
            // when the level changes, and levels above 9 do nothing.
            if (level == 0)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(66, 164, 0, 0);
                if (g_green_level != 0)
                {
                    SetGreenLevel(0, true);
                }
            }
            else if (level == 1)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(97, 164, 0, 0);
                if (g_green_level != 1)
                {
                    SetGreenLevel(1, true);
                }
            }
            else if (level == 2)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(127, 164, 0, 0);
                if (g_green_level != 2)
                {
                    SetGreenLevel(2, true);
                }
            }
            else if (level == 3)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(157, 164, 0, 0);
                if (g_green_level != 3)
                {
                    SetGreenLevel(3, true);
                }
            }
            else if (level == 4)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(187, 164, 0, 0);
                if (g_green_level != 4)
                {
                    SetGreenLevel(4, true);
                }
            }
            else if (level == 5)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(218, 164, 0, 0);
                if (g_green_level != 5)
                {
                    SetGreenLevel(5, true);
                }
            }
            else if (level == 6)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(248, 164, 0, 0);
                if (g_green_level != 6)
                {
                    SetGreenLevel(6, true);
                }
            }
            else if (level == 7)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(278, 164, 0, 0);
                if (g_green_level != 7)
                {
                    SetGreenLevel(7, true);
                }
            }
            else if (level == 8)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(309, 164, 0, 0);
                if (g_green_level != 8)
                {
                    SetGreenLevel(8, true);
                }
            }
            else if (level == 9)
            {
                img_Green_ball.Margin = new System.Windows.Thickness(339, 164, 0, 0);
                if (g_green_level != 9)
                {
                    SetGreenLevel(9, true);
                }
            }
        }

        #endregion
        #region Blue

        /// <summary>
        /// img_Blue_bar_bg_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same mapping as the red track, for the blue row; for example x = 300 is below 309,
            // so level 7.
            Point point = e.GetPosition(this);
            double x = point.X;
            byte level_num = 0;
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }
            Utility.Log(string.Format("img_Blue_bar_bg_MouseDown level = {0}", level_num));
            SetBlueLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Blue_bar_bg_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// img_Blue_line_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Tick images img_Blue_line_1 to img_Blue_line_8 give levels 1 to 8, any other name
            // gives 0; the image keeps capture until img_Blue_line_MouseUp releases it.
            Image blue_line = (Image)sender;

            blue_line.CaptureMouse();
            byte level_num = 0;
            if (blue_line.Name == "img_Blue_line_1")
            {
                level_num = 1;
            }
            else if (blue_line.Name == "img_Blue_line_2")
            {
                level_num = 2;
            }
            else if (blue_line.Name == "img_Blue_line_3")
            {
                level_num = 3;
            }
            else if (blue_line.Name == "img_Blue_line_4")
            {
                level_num = 4;
            }
            else if (blue_line.Name == "img_Blue_line_5")
            {
                level_num = 5;
            }
            else if (blue_line.Name == "img_Blue_line_6")
            {
                level_num = 6;
            }
            else if (blue_line.Name == "img_Blue_line_7")
            {
                level_num = 7;
            }
            else if (blue_line.Name == "img_Blue_line_8")
            {
                level_num = 8;
            }
            Utility.Log(string.Format("img_Blue_line_MouseDown level = {0}", level_num));
            SetBlueLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Blue_line_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image blue_line = (Image)sender;
            blue_line.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// img_Blue_ball_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag of the blue ball; the flag gates img_Blue_ball_MouseMove.
            img_Blue_ball.CaptureMouse();
            m_bBlueBall_MouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// img_Blue_ball_MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bBlueBall_MouseDown)
            {
                Point point = e.GetPosition(this);
                // The blue drag band is y 188 to 248; leaving it ends the drag without releasing
                // capture.
                if ((point.Y > 248) || (point.Y < 188))
                {
                    m_bBlueBall_MouseDown = false;
                    return;
                }
                // Same 15-pixel offset and 66 to 339 clamp as the other colours, with the ball's
                // top fixed at 208.
                point.X = point.X - 15;
                if (point.X > 339)
                {
                    point.X = 339;
                }
                else if (point.X < 66)
                {
                    point.X = 66;
                }
                img_Blue_ball.Margin = new System.Windows.Thickness(point.X, 208, 0, 0);
            }
        }

        /// <summary>
        /// img_Blue_ball_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Blue_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            img_Blue_ball.ReleaseMouseCapture();
            byte level_num = 0;

            // The margin plus 15 picks the level; for example margin 66 gives 81, below 96, so
            // level 0.
            double x = img_Blue_ball.Margin.Left;
            x = x + 15;
            if (x < 96)
            {
                level_num = 0;
            }
            else if (x < 127)
            {
                level_num = 1;
            }
            else if (x < 157)
            {
                level_num = 2;
            }
            else if (x < 187)
            {
                level_num = 3;
            }
            else if (x < 218)
            {
                level_num = 4;
            }
            else if (x < 248)
            {
                level_num = 5;
            }
            else if (x < 278)
            {
                level_num = 6;
            }
            else if (x < 309)
            {
                level_num = 7;
            }
            else if (x < 339)
            {
                level_num = 8;
            }
            else if (x < 384)
            {
                level_num = 9;
            }

            Utility.Log(string.Format("img_Blue_ball_MouseUp level = {0}", level_num));
            SetBlueLayout(level_num);
            m_bBlueBall_MouseDown = false;
            e.Handled = true;
        }

        /// <summary>
        /// SetBlueLayout
        /// </summary>
        /// <param name="level"></param>
        private void SetBlueLayout(uint level)
        {
            // Same positions as the other colour layouts on the blue row at top 208; SetBlueLevel
            // runs only when the level changes, and levels above 9 do nothing.
            if (level == 0)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(66, 208, 0, 0);
                if (g_blue_level != 0)
                {
                    SetBlueLevel(0, true);
                }
            }
            else if (level == 1)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(97, 208, 0, 0);
                if (g_blue_level != 1)
                {
                    SetBlueLevel(1, true);
                }
            }
            else if (level == 2)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(127, 208, 0, 0);
                if (g_blue_level != 2)
                {
                    SetBlueLevel(2, true);
                }
            }
            else if (level == 3)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(157, 208, 0, 0);
                if (g_blue_level != 3)
                {
                    SetBlueLevel(3, true);
                }
            }
            else if (level == 4)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(187, 208, 0, 0);
                if (g_blue_level != 4)
                {
                    SetBlueLevel(4, true);
                }
            }
            else if (level == 5)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(218, 208, 0, 0);
                if (g_blue_level != 5)
                {
                    SetBlueLevel(5, true);
                }
            }
            else if (level == 6)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(248, 208, 0, 0);
                if (g_blue_level != 6)
                {
                    SetBlueLevel(6, true);
                }
            }
            else if (level == 7)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(278, 208, 0, 0);
                if (g_blue_level != 7)
                {
                    SetBlueLevel(7, true);
                }
            }
            else if (level == 8)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(309, 208, 0, 0);
                if (g_blue_level != 8)
                {
                    SetBlueLevel(8, true);
                }
            }
            else if (level == 9)
            {
                img_Blue_ball.Margin = new System.Windows.Thickness(339, 208, 0, 0);
                if (g_blue_level != 9)
                {
                    SetBlueLevel(9, true);
                }
            }
        }

        #endregion
        #region Brightness

        /// <summary>
        /// img_Brightness_bar_bg_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_bar_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF lets one element hold mouse capture at a time, so after these two calls capture
            // sits with img_Brightness_bar_bg, which its MouseUp releases along with the bar.
            img_Brightness_bar.CaptureMouse();
            img_Brightness_bar_bg.CaptureMouse();

            byte level_num = 0;
            Point point = e.GetPosition(this);
            double x = point.X;
            // Five brightness levels with bounds 167, 214, 261, 308 and 355; for example x = 250
            // is below 261, so level 2. A point at 355 or beyond keeps the initial 0.
            if (x < 167)
            {
                level_num = 0;
            }
            else if (x < 214)
            {
                level_num = 1;
            }
            else if (x < 261)
            {
                level_num = 2;
            }
            else if (x < 308)
            {
                level_num = 3;
            }
            else if (x < 355)
            {
                level_num = 4;
            }

            Utility.Log(string.Format("img_Brightness_bar_bg_MouseDown level = {0}", level_num));
            SetBrightnessLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_bar_bg_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_bar_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            img_Brightness_bar_bg.ReleaseMouseCapture();
            img_Brightness_bar.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_line_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            byte level_num = 0;
            Image brightness_line = (Image)sender;
            brightness_line.CaptureMouse();

            // Only img_Brightness_line_1 to img_Brightness_line_3 map to levels 1 to 3; any other
            // name gives level 0.
            if (brightness_line.Name == "img_Brightness_line_1")
            {
                level_num = 1;
            }
            else if (brightness_line.Name == "img_Brightness_line_2")
            {
                level_num = 2;
            }
            else if (brightness_line.Name == "img_Brightness_line_3")
            {
                level_num = 3;
            }
            Utility.Log(string.Format("img_Brightness_line_MouseDown level = {0}", level_num));
            SetBrightnessLayout(level_num);
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_line_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_line_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image brightness_line = (Image)sender;
            brightness_line.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_ball_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_ball_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a brightness drag; capture keeps MouseUp coming to the ball even if the
            // pointer leaves it.
            img_Brightness_ball.CaptureMouse();
            m_bLightBall_MouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_ball_MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_ball_MouseUp(object sender, MouseButtonEventArgs e)
        {
            byte level_num = 0;

            img_Brightness_ball.ReleaseMouseCapture();
            // The margin plus 15 is tested against the brightness bounds; the layout positions
            // 128, 175, 222, 269, 316 give 143, 190, 237, 284, 331, each inside its own level's
            // range.
            double x = img_Brightness_ball.Margin.Left;
            x = x + 15;
            if (x < 167)
            {
                level_num = 0;
            }
            else if (x < 214)
            {
                level_num = 1;
            }
            else if (x < 261)
            {
                level_num = 2;
            }
            else if (x < 308)
            {
                level_num = 3;
            }
            else if (x < 355)
            {
                level_num = 4;
            }

            Utility.Log(string.Format("img_Brightness_ball_MouseUp level = {0}", level_num));
            SetBrightnessLayout(level_num);
            // Clears the drag flag after the level is applied.
            m_bLightBall_MouseDown = false;
            e.Handled = true;
        }

        /// <summary>
        /// img_Brightness_ball_MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_Brightness_ball_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bLightBall_MouseDown)
            {
                Point point = e.GetPosition(this);
                // The brightness drag band is y 290 to 340; leaving it clears the flag and freezes
                // the ball and fill bar where they are.
                if ((point.Y > 340) || (point.Y < 290))
                {
                    m_bLightBall_MouseDown = false;
                    return;
                }
                // The margin is the pointer x minus 15, clamped to 128 to 316, the ball positions
                // for levels 0 and 4.
                point.X = point.X - 15;
                if (point.X > 316)
                {
                    point.X = 316;
                }
                else if (point.X < 128)
                {
                    point.X = 128;
                }
                img_Brightness_ball.Margin = new System.Windows.Thickness(point.X, 300, 0, 0);
                // The fill bar's right margin follows the ball as 400 minus margin minus 15; for
                // example margin 222 gives a right margin of 163.
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 400 - point.X - 15, 0);
            }
        }

        /// <summary>
        /// SetBrightnessLayout
        /// </summary>
        /// <param name="level"></param>
        private void SetBrightnessLayout(uint level)
        {
            // Places the ball and sets the fill bar's right margin for each level (267, 220, 173,
            // 126, 79, falling by 47 per level), then calls SetBrightnessLevel only when the level
            // changed. That call rewrites all three colour bytes, since each is brightness times
            // colour. Levels above 4 do nothing.
            if (level == 0)
            {
                img_Brightness_ball.Margin = new System.Windows.Thickness(128, 300, 0, 0);
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 267, 0);
                if (g_brightness_level != 0)
                {
                    SetBrightnessLevel(0, true);
                }
            }
            else if (level == 1)
            {
                img_Brightness_ball.Margin = new System.Windows.Thickness(175, 300, 0, 0);
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 220, 0);
                if (g_brightness_level != 1)
                {
                    SetBrightnessLevel(1, true);
                }
            }
            else if (level == 2)
            {
                img_Brightness_ball.Margin = new System.Windows.Thickness(222, 300, 0, 0);
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 173, 0);
                if (g_brightness_level != 2)
                {
                    SetBrightnessLevel(2, true);
                }
            }
            else if (level == 3)
            {
                img_Brightness_ball.Margin = new System.Windows.Thickness(269, 300, 0, 0);
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 126, 0);
                if (g_brightness_level != 3)
                {
                    SetBrightnessLevel(3, true);
                }
            }
            else if (level == 4)
            {
                img_Brightness_ball.Margin = new System.Windows.Thickness(316, 300, 0, 0);
                img_Brightness_bar.Margin = new System.Windows.Thickness(143, 310, 79, 0);
                if (g_brightness_level != 4)
                {
                    SetBrightnessLevel(4, true);
                }
            }
        }

        #endregion
        #region PowerSaveMode

        /// <summary>
        /// image_Checked_PowerSaveMode_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_Checked_PowerSaveMode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles on the stored mode: any value other than 1 switches to 1, and 1 switches to
            // 0.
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
        /// SetPowerSaveModeLayout
        /// </summary>
        /// <param name="mode"></param>
        private void SetPowerSaveModeLayout(uint mode)
        {
            // Swaps the check image and calls SetPowerSaveMode with a write each time, with no
            // check against the current mode, so the bit is written even when it is unchanged.
            // Modes other than 0 and 1 do nothing.
            if (mode == 0)
            {
                image_Checked_PowerSaveMode.Source = (new BitmapImage(new Uri(@"..\Image\MyLightBar\btn_uncheck.png", UriKind.Relative)));
                SetPowerSaveMode(0, true);
            }
            else if (mode == 1)
            {
                image_Checked_PowerSaveMode.Source = (new BitmapImage(new Uri(@"..\Image\MyLightBar\btn_checked.png", UriKind.Relative)));
                SetPowerSaveMode(1, true);
            }
        }
        #endregion
        #region BreathingLightEffect

        /// <summary>
        /// image_Checked_BreathingLightEffect_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_Checked_BreathingLightEffect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles like the power-save checkbox: a stored 1 becomes 0, anything else becomes 1.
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
        /// SetBreathingLightEffectLayout
        /// </summary>
        /// <param name="mode"></param>
        private void SetBreathingLightEffectLayout(uint mode)
        {
            // Swaps the check image and writes the mode through SetBreathingLightEffect on every
            // call; values other than 0 and 1 do nothing.
            if (mode == 0)
            {
                image_Checked_BreathingLightEffect.Source = (new BitmapImage(new Uri(@"..\Image\MyLightBar\btn_uncheck.png", UriKind.Relative)));
                SetBreathingLightEffect(0, true);
            }
            else if (mode == 1)
            {
                image_Checked_BreathingLightEffect.Source = (new BitmapImage(new Uri(@"..\Image\MyLightBar\btn_checked.png", UriKind.Relative)));
                SetBreathingLightEffect(1, true);
            }
        }
        #endregion
        #region set function                       

        /// <summary>
        /// SetBrightnessLevel
        /// </summary>
        /// <param name="level"></param>
        private void SetBrightnessLevel(uint level,bool bWriteToECRam)
        {
            // Stores the level even when bWriteToECRam is false, and always saves it to the
            // registry at the end.
            UInt64 red_data = 0;
            UInt64 green_data = 0;
            UInt64 blue_data = 0;
            g_brightness_level = level;
            if (bWriteToECRam) 
            {            
                // Each byte is brightness times colour level; for example brightness 4 with red 6
                // gives 24 at 0x0749, the range is 0 to 36, and brightness 0 zeroes all three.
                red_data = (UInt64)(level * g_red_level);
                green_data = (UInt64)(level * g_green_level);
                blue_data = (UInt64)(level * g_blue_level);
                Utility.Log(string.Format("SetBrightnessLevel level = {0}", g_brightness_level));
                Utility.Log(string.Format("0x0749h = {0}", red_data));
                Utility.Log(string.Format("0x074Ah = {0}", green_data));
                Utility.Log(string.Format("0x074Bh = {0}", blue_data));
                // Offsets 0x0748 + 1, + 2 and + 3 hold the red, green and blue bytes, matching the
                // logged 0x0749h, 0x074Ah and 0x074Bh.
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 1, red_data);
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 2, green_data);
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 3, blue_data);
            }
            SetBrightnessLevelRegistry();
        }

        /// <summary>
        /// SetRedLevel
        /// </summary>
        /// <param name="level"></param>
        private void SetRedLevel(uint level, bool bWriteToECRam)
        {
            // Only the red byte is rewritten, as the new red level times the current brightness;
            // for example red 9 at brightness 3 writes 27 to 0x0749.
            UInt64 red_data = 0;
            g_red_level = level;
            if (bWriteToECRam)
            {
                Utility.Log(string.Format("SetRedLevel level = {0}", g_red_level));
                red_data = (UInt64)(level * g_brightness_level);
                Utility.Log(string.Format("0x0749h = {0}", red_data));
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 1, red_data);
            }
            // Saved whether or not the byte was written.
            SetRedLevelRegistry();
        }

        /// <summary>
        /// SetGreenLevel
        /// </summary>
        /// <param name="level"></param>
        private void SetGreenLevel(uint level, bool bWriteToECRam)
        {
            // Writes green times the current brightness to 0x074A; for example green 5 at
            // brightness 4 gives 20.
            UInt64 green_data = 0;
            g_green_level = level;
            if (bWriteToECRam)
            {
                Utility.Log(string.Format("SetGreenLevel level = {0}", g_green_level));
                green_data = (UInt64)(level * g_brightness_level);
                Utility.Log(string.Format("0x074Ah = {0}", green_data));
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 2, green_data);
            }
            SetGreenLevelRegistry();
        }

        /// <summary>
        /// SetBlueLevel
        /// </summary>
        /// <param name="level"></param>
        private void SetBlueLevel(uint level, bool bWriteToECRam)
        {
            // Writes blue times the current brightness to 0x074B; for example blue 0 writes 0
            // whatever the brightness.
            UInt64 blue_data = 0;
            g_blue_level = level;
            if (bWriteToECRam)
            {
                Utility.Log(string.Format("SetBlueLevel level = {0}", g_blue_level));
                blue_data = (UInt64)(level * g_brightness_level);
                Utility.Log(string.Format("0x074Bh = {0}", blue_data));
                WMIEC.WMIWriteECRAM((UInt64)0x0748 + 3, blue_data);
            }
            SetBlueLevelRegistry();
        }

        /// <summary>
        /// SetPowerSaveMode
        /// </summary>
        /// <param name="mode"></param>
        private void SetPowerSaveMode(uint mode, bool bWriteToECRam)
        {
            // The field is updated before any write so HookThreadProc sees the new mode at once; a
            // mode other than 0 or 1 is only stored and saved.
            g_PowerSaveMode = mode;
            Object obj = 0;
            if (mode == 0)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetPowerSaveMode level = {0}", g_PowerSaveMode));
                    if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                    {
                        Console.WriteLine("[LightBarAPP][SetPowerSaveMode]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Mode 0 clears bit 1 of the read byte; for example 0x03 becomes 0x01. A
                        // failed read skips the write but the mode is still stored and saved.
                        byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) & (~(1 << 1)));
                        WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                        Utility.Log(string.Format("0x0748.1 = 0"));
                    }
                }
            }
            else if (mode == 1)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetPowerSaveMode level = {0}", g_PowerSaveMode));
                    if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                    {
                        Console.WriteLine("[LightBarAPP][SetPowerSaveMode]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Mode 1 sets bit 1 with OR 0x02; for example 0x01 becomes 0x03.
                        byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) | 0x02);
                        WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                        Utility.Log(string.Format("0x0748.1 = 1"));
                    }
                }
            }
            // Saves the mode to the registry in every case, including when the read failed.
            SetPowerSaveModeRegistry();
        }

        /// <summary>
        /// SetBreathingLightEffect
        /// </summary>
        /// <param name="mode"></param>
        private void SetBreathingLightEffect(uint mode, bool bWriteToECRam)
        {
            // Stores the mode first; values other than 0 and 1 are stored and saved without
            // touching the byte.
            g_BreathingLightEffect = mode;
            Object obj = 0;
            if (mode == 0)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetBreathingLightEffect level = {0}", g_BreathingLightEffect));
                    if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                    {
                        Console.WriteLine("[LightBarAPP][SetBreathingLightEffect]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Mode 0 sets bit 3 with OR 0x08; for example 0x03 becomes 0x0B.
                        byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) | 0x08);
                        WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                        Utility.Log(string.Format("0x0748.3 = 1"));
                    }
                }
            }
            else if (mode == 1)
            {
                if (bWriteToECRam)
                {
                    Utility.Log(string.Format("SetBreathingLightEffect level = {0}", g_BreathingLightEffect));
                    if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                    {
                        Console.WriteLine("[LightBarAPP][SetBreathingLightEffect]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Mode 1 clears bit 3; for example 0x0B becomes 0x03.
                        byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) & (~(1 << 3)));
                        WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                        Utility.Log(string.Format("0x0748.3 = 0"));
                    }
                }
            }
            SetBreathingLightEffectRegistry();
        }

        #endregion


        /// <summary>
        /// SetBrightnessLevelRegistry
        /// </summary>
        private void SetBrightnessLevelRegistry()
        {
            // Saves the brightness level as a DWORD under \OEM\MyApp\MyLightBar in the
            // LocalMachine hive; a failed write is swallowed, leaving the in-memory value and any
            // byte already written in place.
            try
            {
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BrightnessLevel", g_brightness_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// SetRedLevelRegistry
        /// </summary>
        private void SetRedLevelRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "RedLevel", g_red_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// SetGreenLevelRegistry
        /// </summary>
        private void SetGreenLevelRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "GreenLevel", g_green_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// SetBlueLevelRegistry
        /// </summary>
        private void SetBlueLevelRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BlueLevel", g_blue_level, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// SetPowerSaveModeRegistry
        /// </summary>
        private void SetPowerSaveModeRegistry()
        {
            try
            {
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "PowerSaveMode", g_PowerSaveMode, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        private void SetBreathingLightEffectRegistry()
        {
            try
            {
                // Saves the breathing mode the same way as the other registry setters; any failure
                // is ignored.
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BreathingLightEffect", (UInt32)g_BreathingLightEffect, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch
            {
            }
        }

        /// <summary>
        /// LoadRegistry
        /// </summary>
        private void LoadRegistry()
        {
            try
            {
                // Each value is read with its default (4, 6, 6, 6, 1, 1) and cast to int, so it
                // can be range-checked below.
                int curBrightnessLevel = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BrightnessLevel", (uint)4);
                int curRedLevel = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "RedLevel", (uint)6);
                int curGreenLevel = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "GreenLevel", (uint)6);
                int curBlueLevel = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BlueLevel", (uint)6);
                int curPowerSaveMode = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "PowerSaveMode", (uint)1);
                int curBreathingLightEffect = (int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BreathingLightEffect", (uint)1);


                // An out-of-range value is overwritten in the registry with the default and
                // replaced in memory; for example a stored RedLevel of 12 becomes 6 in both
                // places.
                if ((curBrightnessLevel < 0) || (curBrightnessLevel > 4))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BrightnessLevel", (uint)4, Microsoft.Win32.RegistryValueKind.DWord);
                    curBrightnessLevel = 4;
                }
                if ((curRedLevel < 0)||(curRedLevel>9))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "RedLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                    curRedLevel = 6;
                }
                if ((curGreenLevel < 0) || (curGreenLevel > 9))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "GreenLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                    curGreenLevel = 6;
                }
                if ((curBlueLevel < 0) || (curBlueLevel > 9))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BlueLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                    curBlueLevel = 6;
                }
                if ((curPowerSaveMode < 0) || (curPowerSaveMode > 1))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "PowerSaveMode", (uint)1, Microsoft.Win32.RegistryValueKind.DWord);
                    curPowerSaveMode = 1;
                }
                if ((curBreathingLightEffect < 0) || (curBreathingLightEffect > 1))
                {
                    Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BreathingLightEffect", (uint)1, Microsoft.Win32.RegistryValueKind.DWord);
                    curBreathingLightEffect = 1;
                }
                // The fields are assigned only after all six values have been read and checked, so
                // a failure part way through leaves them for the catch to set.
                g_brightness_level = (uint)curBrightnessLevel;
                g_red_level = (uint)curRedLevel;
                g_green_level = (uint)curGreenLevel;
                g_blue_level = (uint)curBlueLevel;
                g_PowerSaveMode = (uint)curPowerSaveMode;
                g_BreathingLightEffect = (uint)curBreathingLightEffect;
            }
            catch
            {
                // Any exception from the reads, casts or corrective writes lands here, which
                // rewrites all six defaults to the registry and resets every field to 4, 6, 6, 6,
                // 1, 1.
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BrightnessLevel", (uint)4, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "RedLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "GreenLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BlueLevel", (uint)6, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "PowerSaveMode", (uint)1, Microsoft.Win32.RegistryValueKind.DWord);
                Utility.RegistrySoftwareKeyWrite(RegistryHive.LocalMachine, "\\OEM\\MyApp\\MyLightBar", "BreathingLightEffect", (uint)1, Microsoft.Win32.RegistryValueKind.DWord);
                g_brightness_level = 4;
                g_red_level = 6;
                g_green_level = 6;
                g_blue_level = 6;
                g_PowerSaveMode = 1;
                g_BreathingLightEffect = 1;
            }
        }

        /// <summary>
        /// GetTime
        /// </summary>
        /// <returns></returns>
        private static string GetTime()
        {
            DateTime now;

            now = new DateTime();
            now = DateTime.Now;

            // hh is the 12-hour clock with no AM or PM marker, so 01:00 and 13:00 print the same
            // hour; fff adds milliseconds.
            return now.ToString("yyyy-MM-dd_hh-mm-ss_fff");
        }

        /// <summary>
        /// Low-level mouse callback: it wakes the listen thread and passes the event on without
        /// changing or blocking it.
        /// </summary>
        private static int MouseHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            // Every mouse event sets the event; the auto-reset event merges any burst of calls
            // into one wake of HookThreadProc.
            Hook_Event.Set();

            // Passing the event on lets other hooks and normal input handling still receive it.
            return NativeMethod.CallNextHookEx(s_MouseHookHandle, nCode, wParam, lParam);
        }

        /// <summary>
        /// Keyboard counterpart of MouseHookProc: it signals Hook_Event for every key event and
        /// forwards it unchanged.
        /// </summary>
        private static int KeyboardProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            Hook_Event.Set();

            return NativeMethod.CallNextHookEx(s_KeyboardHookHandle, nCode, wParam, lParam);

        }

        private static void CreateHookDelegate()
        {
            Utility.Log("[Trace]CreateHookDelegate start");

            // Installs only when no handle is held, so repeated calls do not stack hooks; after a
            // failure the handle stays 0 and a later call will try again.
            if (s_MouseHookHandle == 0)
            {
                // The delegate goes into a static field before SetWindowsHookEx so native code
                // never holds the only reference.
                s_MouseDelegate = new NativeMethod.HookProc(MouseHookProc);
                // With thread id 0 the hook sees mouse input for the whole desktop.
                s_MouseHookHandle = NativeMethod.SetWindowsHookEx(NativeMethod.WH_MOUSE_LL, s_MouseDelegate, IntPtr.Zero, 0);
                // A zero handle means the hook was not installed; the error is logged and the
                // method goes on to the keyboard hook.
                if (s_MouseHookHandle == 0)
                {
                    Console.WriteLine("SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error()));
                }
            }

            // Same pattern for the keyboard: install only when the handle is 0, keep the delegate
            // in a static field, and log on failure.
            if (s_KeyboardHookHandle == 0)
            {
                s_KeyBoardDelegate = new NativeMethod.HookProc(KeyboardProc);
                // The low-level keyboard hook for the whole desktop.
                s_KeyboardHookHandle = NativeMethod.SetWindowsHookEx(NativeMethod.WH_KEYBOARD_LL, s_KeyBoardDelegate, IntPtr.Zero, 0);
                if (s_KeyboardHookHandle == 0)
                {
                    Console.WriteLine("SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error());
                    Utility.Log(string.Format("[Error]SetWindowsHookEx Failed {0}", Marshal.GetLastWin32Error()));
                }
            }
            Utility.Log("[Trace]CreateHookDelegate finished");
        }

        private static void DeleteHookDelegate()
        {
            Utility.Log("[Trace]DeleteHookDelegate start");
            // Unhooks whichever hooks are installed; a handle of 0 is skipped.
            if (s_MouseHookHandle != 0)
            {
                int ret = NativeMethod.UnhookWindowsHookEx(s_MouseHookHandle);
                // The handle and delegate are cleared even if UnhookWindowsHookEx fails, so
                // CreateHookDelegate will install fresh hooks next time.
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

        private static void HookThreadProc()
        {

            // Runs until HookThread_Exit is set; each wait lasts at most 600000 ms, that is ten
            // minutes.
            while (HookThread_Exit == false)
            {
                // True when input or DeleteListenThread signalled the event, false when ten
                // minutes passed with no signal, which is how idle time is measured.
                if (Hook_Event.WaitOne(600000))            
                {                                                                              
                    // Checked right after the wake so the signal DeleteListenThread sends ends the
                    // loop without treating it as user input.
                    if (HookThread_Exit == true)
                    {
                        break;
                    }
                    // Acts only on the first input after an idle write; while already active,
                    // further wakes do nothing.
                    if (m_bHookLightBarOnOff == false)
                    {
                        Utility.Log("---------------" + GetTime() + "---------------");
                        Utility.Log("[MyLightBar][HookThreadProc]KB or mouse is using ");
                        Object obj = 0;
                        if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                        {
                            Console.WriteLine("[MyLightBar][HookThreadProc]WMIReadECRAM failed ");
                        }
                        else
                        {
                            // Sets bit 5 with OR 0x20 and leaves the other bits as read; for
                            // example 0x13 becomes 0x33.
                            byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) | 0x20);
                            WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                            Utility.Log(string.Format("0x0748.5 = 1"));
                        }
                        // Marked active even when the read failed, so the write is not retried on
                        // the next input.
                        m_bHookLightBarOnOff = true;
                    }
                }
                else if ((g_PowerSaveMode == 1) && (m_bHookLightBarOnOff == true))
                {
                    // Taken on a ten-minute timeout only when power-save mode is 1 and the bar is
                    // marked active.
                    Utility.Log("---------------" + GetTime() + "---------------");
                    Utility.Log("[MyLightBar][HookThreadProc]KB and mouse not used ");
                    Object obj = 0;
                    if (!WMIEC.WMIReadECRAM((UInt64)0x0748, ref obj))
                    {
                        Console.WriteLine("[MyLightBar][HookThreadProc]WMIReadECRAM failed ");
                    }
                    else
                    {
                        // Sets bit 4 with OR 0x10 and leaves the other bits as read; for example
                        // 0x03 becomes 0x13.
                        byte data = (byte)((byte)(Convert.ToUInt64(obj) & 0xFF) | 0x10);
                        WMIEC.WMIWriteECRAM((UInt64)0x0748, (UInt64)(data));
                        Utility.Log(string.Format("0x0748.4 = 1"));
                    }
                    // Marked idle even if the read failed, so the next input takes the activity
                    // branch.
                    m_bHookLightBarOnOff = false;
                }
            }
            // Clearing the field lets CreateListenThread start a new thread after this one ends.
            HookThread = null;
        }

        private static void CreateListenThread()
        {
            Utility.Log("---------------" + GetTime() + "---------------");
            Utility.Log("[Trace]CreateListenThread start");
            // Starts a thread only if none is recorded, so repeated calls do not start a second
            // listener.
            if (HookThread == null)
            {
                HookThread_Exit = false;
                HookThread = new Thread(new ThreadStart(HookThreadProc));
                // A thread made this way is a foreground thread, so the process keeps running
                // until the loop ends through DeleteListenThread.
                HookThread.Start();
            }
            Utility.Log("[Trace]CreateListenThread end");
        }

        private static void DeleteListenThread()
        {
            Utility.Log("[Trace]DeleteListenThread start");

            // The flag is set before signalling: the woken thread reads it straight after WaitOne,
            // and with the order reversed it could see false and go back to waiting for up to ten
            // minutes.
            HookThread_Exit = true;
            // Wakes the thread at once rather than after its ten-minute timeout; the method
            // returns without waiting for the thread to finish.
            Hook_Event.Set();
            Utility.Log("[Trace]DeleteListenThread end");
        }

    }
}
