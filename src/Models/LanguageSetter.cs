/*
 * Applies a named culture to the current thread's UI culture, the native Win32 thread UI language
 * and the default UI culture for threads created later.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lormemex.Models
{
    public static class LanguageSetter
    {
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        static private extern ushort SetThreadUILanguage(ushort _languageId);

        public static void SetLanguage(string uiLanguage)
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(uiLanguage);
            // The culture's LCID is narrowed to 16 bits for the native call, and the returned
            // value is ignored.
            SetThreadUILanguage((ushort)Thread.CurrentThread.CurrentUICulture.LCID);
            CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(uiLanguage);
        }
    }
}
