using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;

namespace Gallefen.Apps
{
    /// <summary>
    /// Cookie access through WinINet and the per-executable browser emulation setting stored in the
    /// registry.
    /// </summary>
    static class BrowserHelper
    {
        /// <summary>
        /// Enum of IE kernels.
        /// </summary>
        public enum IEKernel
        {
            /// <summary>
            ///  IE7 emulation.
            /// </summary>
            IE7 = 7000,

            /// <summary>
            /// IE8 emulation.
            /// </summary>
            IE8 = 8000,

            /// <summary>
            /// IE8 compatible mode emulation.
            /// </summary>
            IE8Compatible = 8888,

            /// <summary>
            /// IE9 emulation.
            /// </summary>
            IE9 = 9000,

            /// <summary>
            /// IE9 compatible mode emulation.
            /// </summary>
            IE9Compatible = 9999,

            /// <summary>
            /// IE10 emulation.
            /// </summary>
            IE10 = 10000
        }

        /// <summary>
        /// These values are passed as the flags argument of the WinINet cookie calls.
        /// </summary>
        enum InternetFlags
        {
            /// <summary>
            /// Cookie 只在http/https时有效
            /// </summary>
            INTERNET_COOKIE_HTTPONLY = 0x00002000,

            /// <summary>
            /// Cookie 在P3P策略安全级别选择为“中”时被接受
            /// </summary>
            INTERNET_COOKIE_THIRD_PARTY = 0x00020000,

            INTERNET_FLAG_RESTRICTED_ZONE = 0x00000010
        }

        /// <summary>
        /// Win32 error codes compared with Marshal.GetLastWin32Error, which carries a value only
        /// because the imports set SetLastError = true.
        /// </summary>
        enum ErrorFlags
        {
            ERROR_INSUFFICIENT_BUFFER = 0x7A,
            ERROR_INVALID_PARAMETER = 0x57,
            ERROR_NO_MORE_ITEMS = 0x103
        }

#pragma warning disable 618
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool InternetGetCookieEx([In] String url, [In] String cookieName, [Out] StringBuilder cookieData, [In, Out] ref uint pchCookieData, uint flags, IntPtr reserved);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool InternetSetCookieEx(string url, string cookieName, string cookieData, uint flags, IntPtr reserved);

        /// <summary> 获取Cookie
        /// 
        /// </summary>
        /// <param name="domain">Url</param>
        /// <returns></returns>
        public static string GetCookie(string domain)
        {
            // Determine the size of the cookie
            uint datasize = 0;
            StringBuilder cookieData = new StringBuilder();

            // With a null buffer the call only reports the required size in datasize. HttpOnly
            // cookies are included in what it returns.
            if (InternetGetCookieEx(domain, null, null, ref datasize, (uint)InternetFlags.INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                // One extra slot for the terminating character before the buffer is sized.
                datasize += 1;
                cookieData.Capacity = (int)datasize;
                if (InternetGetCookieEx(domain, null, cookieData, ref datasize, (uint)InternetFlags.INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                {
                    return cookieData.ToString();
                }
            }

            // Reached when either call fails. ERROR_NO_MORE_ITEMS means the URL has no cookie, so
            // null is returned; any other error throws.
            int lastError = Marshal.GetLastWin32Error();
            if (lastError != (int)ErrorFlags.ERROR_NO_MORE_ITEMS)
            {
                throw new Win32Exception(lastError);
            }

            return null;
        }
        /// <summary>
        /// 设置Cookie
        /// </summary>
        /// <param name="domain">Url</param>
        /// <param name="cookie">格式“name=value; name=value”</param>
        public static void SetCookie(string domain, string cookie)
        {
            // Splits only on "; " with the space, so "a=1;b=2" stays one entry. Empty entries are
            // dropped, and each pair is set on its own.
            string[] cookies = cookie.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string c in cookies)
            {
                // An error other than ERROR_NO_MORE_ITEMS stops the loop, and the pairs already
                // set stay set.
                if (!InternetSetCookieEx(domain, null, c, (uint)InternetFlags.INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    if (lastError != (int)ErrorFlags.ERROR_NO_MORE_ITEMS)
                    {
                        throw new Win32Exception(lastError);
                    }
                }
            }
        }
#pragma warning restore 618

        public static IEKernel? GetWebBrowserKernel(string programName)
        {
            // The value name is the executable file name and the data is the emulation number.
            string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            object value = RegistryHelper.GetValue(path, programName);
            if (value != null)
            {
                try
                {
                    // Data that Convert.ToInt32 cannot convert gives null. Any integer is cast,
                    // even one that is not a named IEKernel member.
                    return (IEKernel)Convert.ToInt32(value);
                }
                catch
                {
                }
            }

            return null;
        }

        public static void SetWebBrowserKernel(string programName, IEKernel kernel)
        {
            string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            // Stored as an int, so the registry receives a DWORD.
            RegistryHelper.SetValue(path, programName, (int)kernel);
        }
    }
}
