namespace Lormemex.Models
{
    /// <summary>
    /// The branding and device identity this build ships with.
    /// </summary>
    public static class OEM
    {
        public static readonly OEM_Data Instance = new OEM_Data
        {
            Talrebex6_Name = "Talrebex 6",
            Talrebex6_USBName = "Talrebex 6"
        };
    }
}
