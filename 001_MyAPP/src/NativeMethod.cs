using System;
using System.Runtime.InteropServices;

namespace MyAPP
{
    /// <summary>
    /// Defines the <see cref="NativeMethod" />
    /// </summary>
    internal static class NativeMethod
    {
        #region Public Methods

        /// <summary>
        /// The FindWindow
        /// </summary>
        /// <param name="lpClassName">The lpClassName<see cref="string"/></param>
        /// <param name="lpWindowName">The lpWindowName<see cref="string"/></param>
        /// <returns>The <see cref="IntPtr"/></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// The PostMessage
        /// </summary>
        /// <param name="hWnd">The hWnd<see cref="IntPtr"/></param>
        /// <param name="Msg">The Msg<see cref="uint"/></param>
        /// <param name="wParam">The wParam<see cref="int"/></param>
        /// <param name="lParam">The lParam<see cref="int"/></param>
        /// <returns>The <see cref="bool"/></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        #endregion
    }
}
