using System;
using System.Runtime.InteropServices;

namespace LightBarAPP
{
    /// <summary>
    /// Defines the <see cref="NativeMethod" />
    /// </summary>
    internal static class NativeMethod
    {
        /// <summary>
        /// Defines the WH_KEYBOARD_LL
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;

        /// <summary>
        /// Defines the WH_MOUSE_LL
        /// </summary>
        public const int WH_MOUSE_LL = 14;

        #region Delegates

        /// <summary>
        /// The HookProc
        /// </summary>
        /// <param name="nCode">The nCode<see cref="int"/></param>
        /// <param name="wParam">The wParam<see cref="int"/></param>
        /// <param name="lParam">The lParam<see cref="IntPtr"/></param>
        /// <returns>The <see cref="int"/></returns>
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        #endregion

        #region Public Methods

        /// <summary>
        /// The CallNextHookEx
        /// </summary>
        /// <param name="idHook">The idHook<see cref="int"/></param>
        /// <param name="nCode">The nCode<see cref="int"/></param>
        /// <param name="wParam">The wParam<see cref="int"/></param>
        /// <param name="lParam">The lParam<see cref="IntPtr"/></param>
        /// <returns>The <see cref="int"/></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        /// <summary>
        /// The SetWindowsHookEx
        /// </summary>
        /// <param name="idHook">The idHook<see cref="int"/></param>
        /// <param name="lpfn">The lpfn<see cref="HookProc"/></param>
        /// <param name="hMod">The hMod<see cref="IntPtr"/></param>
        /// <param name="dwThreadId">The dwThreadId<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        /// <summary>
        /// The UnhookWindowsHookEx
        /// </summary>
        /// <param name="idHook">The idHook<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int UnhookWindowsHookEx(int idHook);
        #endregion
    }
}
