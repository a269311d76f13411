using System;
using Microsoft.Win32;

namespace Gallefen.Apps
{
    /// <summary>
    /// Paths have the form "HIVE\sub\key". The first segment selects the root hive.
    /// </summary>
    static class RegistryHelper
    {
        public static void SetValue(string path, string name, object data)
        {
            string[] paths = path.Split(new char[] { '\\' });
            RegistryKey rootKey = null;

            if (paths[0] == "HKEY_CLASSES_ROOT")
            {
                rootKey = Registry.ClassesRoot;
            }
            else if (paths[0] == "HKEY_CURRENT_USER")
            {
                rootKey = Registry.CurrentUser;
            }
            else if (paths[0] == "HKEY_LOCAL_MACHINE")
            {
                rootKey = Registry.LocalMachine;
            }
            else if (paths[0] == "HKEY_USERS")
            {
                rootKey = Registry.Users;
            }
            else if (paths[0] == "HKEY_CURRENT_CONFIG")
            {
                rootKey = Registry.CurrentConfig;
            }
            else
            {
                // An unknown hive name throws before any key is opened.
                throw new Exception("项路径错误");
            }

            RegistryKey key = rootKey;
            // Missing subkeys are created one level at a time, so the whole path exists before the
            // value is written.
            for (int i = 1; i < paths.Length; i++)
            {
                // Opened writable so CreateSubKey on the next level and the final SetValue can
                // write.
                RegistryKey subKey = key.OpenSubKey(paths[i], true);
                if (subKey == null)
                {
                    subKey = key.CreateSubKey(paths[i]);
                }
                if (key != rootKey) key.Close();
                key = subKey;
            }

            key.SetValue(name, data);

            if (key != rootKey) key.Close();
            rootKey.Close();
        }

        public static Object GetValue(string path, string name)
        {
            string[] paths = path.Split(new char[] { '\\' });
            RegistryKey rootKey = null;

            if (paths[0] == "HKEY_CLASSES_ROOT")
            {
                rootKey = Registry.ClassesRoot;
            }
            else if (paths[0] == "HKEY_CURRENT_USER")
            {
                rootKey = Registry.CurrentUser;
            }
            else if (paths[0] == "HKEY_LOCAL_MACHINE")
            {
                rootKey = Registry.LocalMachine;
            }
            else if (paths[0] == "HKEY_USERS")
            {
                rootKey = Registry.Users;
            }
            else if (paths[0] == "HKEY_CURRENT_CONFIG")
            {
                rootKey = Registry.CurrentConfig;
            }
            else
            {
                throw new Exception("项路径错误");
            }

            // Nothing is created here. A missing segment or value name gives null.
            RegistryKey key = rootKey;
            try
            {
                for (int i = 1; i < paths.Length; i++)
                {
                    // Keys are opened read-only, so a read needs only read access.
                    RegistryKey subKey = key.OpenSubKey(paths[i], false);
                    if (subKey == null)
                    {
                        return null;
                    }
                    if (key != rootKey) key.Close();
                    key = subKey;
                }

                return key.GetValue(name, null);
            }
            finally
            {
                // Runs on the early null return as well.
                if (key != rootKey) key.Close();
                rootKey.Close();
            }
        }
    }
}
