using System;
using System.Runtime.InteropServices;

namespace MyTDR
{
    /// <summary>
    /// Defines the <see cref="NativeMethod" />
    /// </summary>
    internal static class NativeMethod
    {
        /// <summary>
        /// Runs a command of the OEM service library, given as argv, and writes its answer into data.
        /// </summary>
        /// <param name="argc">The argc<see cref="int"/></param>
        /// <param name="argv">The argv<see cref="string"/></param>
        /// <param name="data">The data<see cref="IntPtr"/></param>
        /// <param name="len">The len<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        [DllImport("OemService.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int OemSvcHook(int argc, string[] argv, IntPtr data, int len);
    }
}
