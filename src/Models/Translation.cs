/*
 * Provides one lazily created, shared Translation object from which UI text is read. It keeps one
 * TranslationText per LanguageName in an array indexed by the enum's integer value, and each L_
 * member reads from the entry for current_language. Setting CurrentLanguage to a new value stores
 * its index in the application settings and raises PropertyChanged. The constructor reads that
 * same setting, so the last assigned language becomes the starting one.
 */
using System;

namespace Lormemex.Models
{
    public sealed class Translation : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Values double as indexes into the text array: English is 0 and Chinese is 6.
        /// LastLanguageIndex aliases Chinese, so it marks the highest valid index.
        /// </summary>
        public enum LanguageName : int
        {
            English = 0,
            French,
            Spanish,
            Italian,
            German,
            Japanese,
            Chinese,
            LastLanguageIndex = Chinese,
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor once, on the
        /// first read of Instance, so the settings are read at that moment.
        /// </summary>
        private static readonly Lazy<Translation> lazy = new Lazy<Translation>(() => new Translation());

        public static Translation Instance { get { return lazy.Value; } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds one entry per LanguageName, at the slot given by the enum's integer value.
        /// </summary>
        private TranslationText[] text;

        private Translation()
        {
            // The stored integer must lie between 0 and 6, because every L_ getter uses it
            // directly as an index into text.
            current_language = (LanguageName)Lormemex.Properties.Settings.Default.DefaultLanguage;
            // Size 7 covers English through Chinese. A new language needs both a larger array and
            // its own slot filled below.
            text = new TranslationText[7];
            text[(int)LanguageName.English] = new TranslationEnglish();
            text[(int)LanguageName.French] = new TranslationFrench();
            text[(int)LanguageName.Spanish] = new TranslationSpanish();
            text[(int)LanguageName.Italian] = new TranslationItalian();
            text[(int)LanguageName.German] = new TranslationGerman();
            text[(int)LanguageName.Japanese] = new TranslationJapanese();
            text[(int)LanguageName.Chinese] = new TranslationChinese();
        }

        private LanguageName current_language;
        public LanguageName CurrentLanguage
        {
            get => current_language;
            set
            {
                // Equal values are skipped, so assigning the current language neither rewrites the
                // setting nor raises an event.
                if (value != current_language)
                {
                    current_language = value;
                    // Writes the same setting that the constructor reads at startup; no Save call
                    // is made here.
                    Lormemex.Properties.Settings.Default.DefaultLanguage = (int)value;
                    if (PropertyChanged != null)
                    {
                        // The event names only CurrentLanguage, not the individual L_ properties
                        // whose values change along with it.
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentLanguage"));
                    }
                }
            }
        }

        /// <summary>
        /// Prefixed with the OEM device name and a space, e.g. "Talrebex 6 Paramètres" in French.
        /// </summary>
        public string L_Settings { get { return OEM.Instance.Talrebex6_Name + " " + text[(int)current_language].L_Settings; } }
        /// <summary>
        /// Each getter looks up the current language's entry on every read, so its result follows
        /// CurrentLanguage at once.
        /// </summary>
        public string L_Avg { get { return text[(int)current_language].L_Avg; } }
        public string[] L_Types { get { return text[(int)current_language].L_Types; } }
        public string L_ChannelSettings { get => text[(int)current_language].L_ChannelSettings; }
        public string L_PowerOptions { get => text[(int)current_language].L_PowerOptions; }
        public string L_DateAndTime { get => text[(int)current_language].L_DateAndTime; }
        public string L_Language { get => text[(int)current_language].L_Language; }
        public string[] L_Channels { get => text[(int)current_language].L_Channels; }
        public string[] L_CJs { get => text[(int)current_language].L_CJs; }
        public string L_InputType { get => text[(int)current_language].L_InputType; }
        public string L_ColdJunction { get => text[(int)current_language].L_ColdJunction; }
        public string L_Differential { get => text[(int)current_language].L_Differential; }
        public string L_Correction { get => text[(int)current_language].L_Correction; }
        public string L_Alarms { get => text[(int)current_language].L_Alarms; }
        public string L_DisplayOptions { get => text[(int)current_language].L_DisplayOptions; }
        public string L_UnfilteredTempEx { get => text[(int)current_language].L_UnfilteredTempEx; }
        public string L_AverageTempEx { get => text[(int)current_language].L_AverageTempEx; }
        public string L_DifferentialTempEx { get => text[(int)current_language].L_DifferentialTempEx; }
        public string L_InternalCJ { get => text[(int)current_language].L_InternalCJ; }
        /// <summary>
        /// Fills the language's template: {0} gets Units.Instance.Format(0f) and {1} gets
        /// Units.Instance.UnitString. If Format returns a string, the template's F1 specifier has
        /// no effect and the text is inserted unchanged, e.g. "0.0" and "°C" give "Soudure froide
        /// externe (0.0°C)" in French.
        /// </summary>
        public string L_ExternalCJ { get => string.Format(text[(int)current_language].L_ExternalCJ, Units.Instance.Format(0f), Units.Instance.UnitString); }
        public string L_Logging { get => text[(int)current_language].L_Logging; }
        public string L_LoggingSettings { get => text[(int)current_language].L_LoggingSettings; }
        public string L_StartLogging { get => text[(int)current_language].L_StartLogging; }
        public string L_StopLogging { get => text[(int)current_language].L_StopLogging; }
        public string L_SamplePeriod { get => text[(int)current_language].L_SamplePeriod; }
        public string L_EnablePowerSaving { get => text[(int)current_language].L_EnablePowerSaving; }
        public string L_IdleTime { get => text[(int)current_language].L_IdleTime; }
        public string L_CorrectionSpan { get => text[(int)current_language].L_CorrectionSpan; }
        public string L_CorrectionOffset { get => text[(int)current_language].L_CorrectionOffset; }
        public string L_BetweenChannels { get => text[(int)current_language].L_BetweenChannels; }
        public string L_BetweenSamples { get => text[(int)current_language].L_BetweenSamples; }
        public string L_SerialNo { get => text[(int)current_language].L_SerialNo; }
        public string L_Initialising { get => text[(int)current_language].L_Initialising; }
        public string L_ConnectionList { get => text[(int)current_language].L_ConnectionList; }
        public string L_NoDataLoggerFound { get => text[(int)current_language].L_NoDataLoggerFound; }
        public string L_NoOfSamples { get => text[(int)current_language].L_NoOfSamples; }
        public string L_SampledData { get => text[(int)current_language].L_SampledData; }
        public string L_SampleNo { get => text[(int)current_language].L_SampleNo; }
        public string L_Date { get => text[(int)current_language].L_Date; }
        public string L_Time { get => text[(int)current_language].L_Time; }
        public string L_EnterZero { get => text[(int)current_language].L_EnterZero; }
        public string L_GraphOptions { get => text[(int)current_language].L_GraphOptions; }
        public string L_GraphInterval { get => text[(int)current_language].L_GraphInterval; }
        public string[] L_GraphIntervals { get => text[(int)current_language].L_GraphIntervals; }
        public string L_GraphData { get => text[(int)current_language].L_GraphData; }
        public string L_ResetGraph { get => text[(int)current_language].L_ResetGraph; }
        public string L_XAxis { get => text[(int)current_language].L_XAxis; }
        public string L_Temperature { get => text[(int)current_language].L_Temperature; }
        public string L_SaveError { get => text[(int)current_language].L_SaveError; }

        /// <summary>
        /// Each language orders and separates the date and time parts in its own way.
        /// </summary>
        public string L_FormatDateTime(DateTime now)
        {
            return text[(int)current_language].L_FormatDateTime(now);
        }

        /// <summary>
        /// format is applied to min and max separately before they are placed into the language's
        /// sentence, e.g. "{0:F0}" with 0 and 100 gives "0" and "100".
        /// </summary>
        public string L_EnterRange(float min, float max, string format)
        {
            return text[(int)current_language].L_EnterRange(min, max, format);
        }

    }
}
