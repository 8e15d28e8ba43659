using System.Windows.Media.Imaging;
using FTD2XX_NET;

namespace Lormemex.Models
{
    /// <summary>
    /// Branding and device identity for one vendor. Talrebex6EEPROM holds FTDI X-series EEPROM
    /// settings for the Talrebex 6.
    /// </summary>
    public class OEM_Data
    {
        public string Name;
        public string ProgramName;   // talrebex 5, talrebex 6; represents different features
        public string Talrebex6_Name; // "Talrebex 6" everywhere by default
        public string Talrebex6_USBName; // "Talrebex 6", could be reharded by OEM

        public string Talrebex6_AltUSBName;

        public string Talrebex12_Name; // "Talrebex 12" everywhere by default
        public string Talrebex12_USBName; // "Talrebex 12", could be reharded by OEM

        public BitmapImage OEMLogo;

        public string Talrebex6Logo;
        public string Talrebex12Logo;

        public FTDI.FT_XSERIES_EEPROM_STRUCTURE Talrebex6EEPROM;
    }
}
