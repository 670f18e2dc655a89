/*
 * Reads and writes strings under one fixed per-user registry key.
 */
using Microsoft.Win32;

namespace BellNotifier
{
    static class Settings
    {
        public static string GetValue(string name, string defaultValue = "")
        {
            object val = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Cydatra\\BellNotifier", name, defaultValue);
            // Registry.GetValue returns null when the key itself is missing, and defaultValue when
            // only the value is missing.
            if (val == null)
            {
                val = defaultValue;
            }
            return val.ToString();
        }

        public static void SetValue(string name, string value)
        {
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Cydatra\\BellNotifier", name, value);
        }
    }
}
