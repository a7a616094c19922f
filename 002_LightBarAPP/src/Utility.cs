using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace LightBarAPP
{
    /// <summary>
    /// Registry, log and process helpers shared by MyAPP, MyLightBar and MyTDR.
    /// </summary>
    public static class Utility
    {
        private const string LOG_FILE_NAME = "Log.txt";

        /// <summary>
        /// Appends the line to Log.txt in the executable's folder; a failed write is ignored.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LOG_FILE_NAME), message + Environment.NewLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a value under SOFTWARE + subKey, or returns defaultValue where the key or the value is missing.
        /// </summary>
        public static object RegistrySoftwareKeyRead(RegistryHive hive, string subKey, string name, object defaultValue)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey key = baseKey.OpenSubKey("SOFTWARE" + subKey))
            {
                return (key == null) ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        /// <summary>
        /// Writes a value under SOFTWARE + subKey, creating the key where it is missing.
        /// </summary>
        public static void RegistrySoftwareKeyWrite(RegistryHive hive, string subKey, string name, object value, RegistryValueKind kind)
        {
            RegistryKeyWrite(hive, "SOFTWARE" + subKey, name, value, kind);
        }

        /// <summary>
        /// Writes a value under the whole subKey, creating the key where it is missing.
        /// </summary>
        public static void RegistryKeyWrite(RegistryHive hive, string subKey, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey key = baseKey.CreateSubKey(subKey))
            {
                key.SetValue(name, value, kind);
            }
        }

        /// <summary>
        /// Starts folder\processName.exe when no process of that name runs, and waits until it is ready for input,
        /// so that its window can be looked for right after. A missing program is left alone.
        /// </summary>
        public static void CheckProcessExistAndCreate(string processName, string folder)
        {
            if (Process.GetProcessesByName(processName).Length > 0)
            {
                return;
            }

            string path = Path.Combine(folder, processName + ".exe");
            if (File.Exists(path) == false)
            {
                return;
            }

            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(path) { WorkingDirectory = folder }))
                {
                    process.WaitForInputIdle();
                }
            }
            catch (Exception ex)
            {
                Log("CheckProcessExistAndCreate " + processName + " failed: " + ex.Message);
            }
        }
    }
}
