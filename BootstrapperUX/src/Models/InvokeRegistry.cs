/*
 * Writes string values into HKEY_LOCAL_MACHINE and deletes keys from it, always through the 64-bit
 * registry view, so a 32-bit process is not redirected to WOW6432Node. Each method opens the hive,
 * does one operation, logs any exception through Log.Error and reports success as a bool. Every
 * handle it opened is closed in finally.
 */
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Win32;
using System;
using System.IO;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Class for providing an interface to register in the registry
    /// </summary>
    public class InvokeRegistry
    {
        /// <summary>
        /// Write registry value using the application arguments
        /// </summary>
        /// <returns>True when successful, false when not</returns>
        public static bool RegistryWriteValue(string key, string name, string value)
        {
            bool isSuccess = false;
            RegistryKey baseKey = null;
            RegistryKey genKey = null;

            try
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                // Opens the key writable and creates any missing levels of the path. SetValue with
                // a string stores a REG_SZ value and replaces an existing value of that name.
                genKey = baseKey.CreateSubKey(key, true);
                genKey.SetValue(name, value);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                isSuccess = false;
            }
            finally
            {
                if (genKey != null)
                {
                    genKey.Close();
                }
                if (baseKey != null)
                {
                    baseKey.Close();
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Deletes registry key(reg delete) using application arguments
        /// </summary>
        /// <returns>True when successful, false when not</returns>
        public static bool RegistryDeleteKey(string key)
        {
            bool isSuccess = false;
            RegistryKey baseKey = null;
            RegistryKey genKey = null;

            try
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                // The path is split at its last separator, so "SOFTWARE\A\B" opens the parent
                // "SOFTWARE\A" writable and deletes the leaf "B". A missing parent leaves genKey
                // null, so the next call throws and the method returns false. It also returns
                // false when the leaf is missing or still has subkeys.
                genKey = baseKey.OpenSubKey(Path.GetDirectoryName(key), true);
                genKey.DeleteSubKey(Path.GetFileName(key));
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                isSuccess = false;
            }
            finally
            {
                if (genKey != null)
                {
                    genKey.Close();
                }
                if (baseKey != null)
                {
                    baseKey.Close();
                }
            }
            return isSuccess;
        }
    }
}
