/*
 * Checks the Translation singleton without any transport: switching CurrentLanguage changes its
 * strings, raises one PropertyChanged and stores the language in the settings, and the date, range
 * and cold-junction texts follow the language and Units. Both tests put shared state back in
 * finally blocks, so later tests see English and °C.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lormemex.Models;
using Xunit;

namespace Lormemex.Tests
{
    public class TranslationTests
    {
        public TranslationTests()
        {
            // Invariant culture keeps the decimal point and month names the same on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ASwitchChangesTheTextRaisesItAndSetsTheSetting()
        {
            Translation t = Translation.Instance;
            List<string> raised = new List<string>();
            t.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            try
            {
                t.CurrentLanguage = Translation.LanguageName.French;

                Assert.Equal("Talrebex 6 Paramètres", t.L_Settings);
                Assert.Equal("Canal 2", t.L_Channels[1]);
                // Exactly one change notice, for CurrentLanguage, is expected for the switch.
                Assert.Equal(new[] { "CurrentLanguage" }, raised);
                Assert.Equal((int)Translation.LanguageName.French, Lormemex.Properties.Settings.Default.DefaultLanguage);
            }
            finally
            {
                // English is restored even on failure, and the assert after the block checks that
                // the restore took effect.
                t.CurrentLanguage = Translation.LanguageName.English;
            }
            Assert.Equal("Talrebex 6 Settings", t.L_Settings);
        }

        [Fact]
        public void FormatsFollowTheLanguageAndUnits()
        {
            Translation t = Translation.Instance;
            Assert.Equal("05 Mar 2026 - 07:08:09", t.L_FormatDateTime(new DateTime(2026, 3, 5, 7, 8, 9)));
            Assert.Equal("Enter a value between 0.0 and 100.0", t.L_EnterRange(0, 100, "{0:F1}"));
            Assert.Equal("External cold junction (0.0°C)", t.L_ExternalCJ);
            Units.Instance.DegC = false;
            try
            {
                // 0 °C shown in °F is 0 × 1.8 + 32 = 32.0.
                Assert.Equal("External cold junction (32.0°F)", t.L_ExternalCJ);
            }
            finally
            {
                Units.Instance.DegC = true;
            }
        }
    }
}
