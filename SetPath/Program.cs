/*
 * Appends a fixed directory to the current user's Path environment variable if it is not already
 * there, and reports the result as the exit code. Main reads the raw value, tests for the
 * directory, appends it and writes it back. A failed read or write prints the exception and yields
 * 1.
 */
using System;
using Microsoft.Win32;

namespace SetPath
{
    class Program
    {
        private static readonly string Mypath = @"C:\Program Files (x86)\Zentalio\DePboTools\bin";

        enum ExitCode : int
        {
            Success = 0,
            Error = 1,
            SuccessNeedsReboot = 2
        }

        // Returns: the register key value. Or null in case of error.
        static Object GetRegistryKeyValues()
        {
            try
            {
                using (RegistryKey EnvironmentKey = Registry.CurrentUser.OpenSubKey("Environment"))
                {
                    // A missing Path value gives the empty string, so null means the Environment
                    // key itself is missing; reading unexpanded keeps %VAR% references intact.
                    return (EnvironmentKey == null) ? null : EnvironmentKey.GetValue("Path", "", RegistryValueOptions.DoNotExpandEnvironmentNames);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }
        
        static bool ContainsPath(Object o)
        {
            return o.ToString().Contains(Mypath);
        }

        static Object AddPathToRegistryValue(Object o)
        {
            string result = o.ToString();
            // Example: "A;B" becomes "A;B;" plus the directory, "A;" gets no extra separator, and
            // an empty value becomes just the directory.
            if (result.Length > 0 && result.Substring(result.Length - 1) != ";")
            {
                result += ";";
            }
            result += Mypath;
            return result;
        }
        
        static bool SaveRegistryValue(Object o)
        {
            try
            {
                using (RegistryKey EnvironmentKey = Registry.CurrentUser.OpenSubKey("Environment", true))
                {
                    // ExpandString keeps those %VAR% references expandable; a missing key makes
                    // this throw, so false is returned.
                    EnvironmentKey.SetValue("Path", o.ToString(), RegistryValueKind.ExpandString);
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }
        
        // returns: a ExitCode: 0 if already set, 1 if error, 2 if success need reboot
        static int Main(string[] args)
        {
            Object o = GetRegistryKeyValues();
            if (o is null)
            {
                return (int)ExitCode.Error;
            }

            if (ContainsPath(o))
            {
                return (int)ExitCode.Success;
            }

            o = AddPathToRegistryValue(o);
            return SaveRegistryValue(o) ? (int)ExitCode.SuccessNeedsReboot : (int)ExitCode.Error;
        }
    }
}
