using System;

namespace Lormemex.Models
{
    /// <summary>
    /// The temperature unit shown. Readings arrive in °C; Format converts one for display and
    /// FormatDiff scales a difference of two.
    /// </summary>
    public sealed class Units
    {
        private static readonly Lazy<Units> lazy = new Lazy<Units>(() => new Units());

        public static Units Instance { get { return lazy.Value; } }

        /// <summary>
        /// True for Celsius, false for Fahrenheit.
        /// </summary>
        public bool DegC = true;

        private Units()
        {
        }

        public float Format(float celsius)
        {
            if (DegC)
                return celsius;
            else
                return celsius * 9 / 5 + 32;
        }

        public float FormatDiff(float difference)
        {
            if (DegC)
                return difference;
            else
                return difference * 9 / 5;
        }

        public string UnitString
        {
            get
            {
                if (DegC)
                    return "°C";
                else
                    return "°F";
            }
        }
    }
}
