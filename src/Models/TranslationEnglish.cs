/*
 * Supplies the program's user-facing text as one object. An abstract base holds each caption and
 * list as a public field and declares two formatting methods. The English subclass assigns every
 * field in its constructor and implements both methods. Code that shows text reads the fields of
 * whichever TranslationText instance it is given, so adding a language means writing a subclass
 * that sets the same fields.
 */
using System;

namespace Lormemex.Models
{

    /// <summary>
    /// The fields are plain public fields with no initial values and stay null until a subclass
    /// constructor assigns them, so a subclass must set every field its callers read.
    /// </summary>
    public abstract class TranslationText
    {
        /// <summary>
        /// Builds a display string for a date and time in the language's own layout.
        /// </summary>
        public abstract string L_FormatDateTime(DateTime now);

        /// <summary>
        /// Builds the prompt for a numeric range; format is a composite format string applied to
        /// each bound separately.
        /// </summary>
        public abstract string L_EnterRange(float min, float max, string format);

        public string L_Settings;
        /// <summary>
        /// Input type names: the English list has 15 entries, the lettered types first, then the PT
        /// entries grouped by wire count.
        /// </summary>
        public string[] L_Types;
        public string L_Avg;
        public string L_ChannelSettings;
        public string L_PowerOptions;
        public string L_DateAndTime;
        public string L_Language;
        /// <summary>
        /// Channel captions: English gives six, the same number of channels the graph control
        /// draws.
        /// </summary>
        public string[] L_Channels;
        /// <summary>
        /// Cold junction captions: English gives four.
        /// </summary>
        public string[] L_CJs;
        public string L_InputType;
        public string L_ColdJunction;
        public string L_Differential;
        public string L_Correction;
        public string L_Alarms;
        public string L_DisplayOptions;
        public string L_InternalCJ;
        /// <summary>
        /// Composite format string: argument 0 is a value shown to one decimal place and argument 1
        /// is a unit text, so callers must pass both.
        /// </summary>
        public string L_ExternalCJ;
        public string L_UnfilteredTempEx;
        public string L_AverageTempEx;
        public string L_DifferentialTempEx;

        public string L_Logging;
        public string L_LoggingSettings;
        public string L_StartLogging;
        public string L_StopLogging;
        public string L_SamplePeriod;
        public string L_EnablePowerSaving;
        public string L_IdleTime;

        public string L_CorrectionSpan;
        public string L_CorrectionOffset;

        public string L_BetweenChannels;
        public string L_BetweenSamples;

        public string L_SerialNo;

        public string L_Initialising;
        public string L_ConnectionList;
        public string L_NoDataLoggerFound;

        public string L_NoOfSamples;
        public string L_SampledData;
        public string L_SampleNo;
        public string L_Date;
        public string L_Time;

        public string L_EnterZero;
        public string L_GraphOptions;
        public string L_GraphInterval;
        /// <summary>
        /// Interval choices, seven in English, listed from shortest to longest.
        /// </summary>
        public string[] L_GraphIntervals;
        public string L_GraphData;
        public string L_ResetGraph;
        public string L_XAxis;
        public string L_Temperature;

        public string L_SaveError;

    }

    public class TranslationEnglish : TranslationText
    {
        public TranslationEnglish()
        {
            /* Menu */
            L_Settings = "Settings";

            L_Types = new string[]
            {
                "Type-K", "Type-J", "Type-T", "Type-N", "Type-E", "Type-R", "Type-S",
                "PT-100 2-wire", "PT-200 2-wire", "PT-500 2-wire", "PT-1000 2-wire",
                "PT-100 3-wire", "PT-200 3-wire", "PT-500 3-wire", "PT-1000 3-wire"
            };

            L_Avg = "Avg";

            L_ChannelSettings = "Channel Settings";

            L_PowerOptions = "Power Options";
                
            L_DateAndTime = "Synchronise Date & Time";

            L_Language = "Language";

            L_Channels = new string[]
            {
                 "Channel 1", "Channel 2", "Channel 3", "Channel 4", "Channel 5", "Channel 6",
            };

            L_CJs = new string[]
            {
                "Cold Junction 1", "Cold Junction 2", "Cold Junction 3", "Cold Junction 4"
            };

            L_InputType = "Input Type";

            L_ColdJunction = "Cold Junction";

            L_Differential = "Differential";

            L_Correction = "Correction";

            L_Alarms = "Alarms";

            L_DisplayOptions = "Display Options";

            L_UnfilteredTempEx = "Unfiltered Temperature";

            L_AverageTempEx = "Average Temperature";
            
            L_DifferentialTempEx = "Differential Temperature";

            L_InternalCJ = "Internal cold junction";

            L_ExternalCJ = "External cold junction ({0:F1}{1})";

            L_Logging = "Data Logging";

            L_LoggingSettings = "Settings";

            L_StartLogging = "Start";

            L_StopLogging = "Stop";

            L_SamplePeriod = "Sample Period (s)";

            L_EnablePowerSaving = "Enable Power Saving";

            L_IdleTime = "Idle time (mins)";

            L_CorrectionSpan = "Correction Span";

            L_CorrectionOffset = "Correction Offset";

            L_BetweenChannels = "Difference between channels";

            L_BetweenSamples = "Difference between samples";

            L_SerialNo = "Serial No.";

            L_Initialising = "Initialising...";

            L_ConnectionList = "Connection list";

            L_NoDataLoggerFound = "Datalogger not found";

            L_NoOfSamples = "Number of samples";

            L_SampledData = "Sampled Data";

            L_SampleNo = "Sample No.";

            L_Date = "Date";

            L_Time = "Time";

            L_EnterZero = "(enter 0 for continuous logging)";

            L_GraphOptions = "Graph Options";

            L_GraphInterval = "Graph Interval";

            L_GraphIntervals = new string[] { "1 second", "10 seconds", "30 seconds", "1 minute", "10 minutes", "30 minutes", "1 hour"};

			L_GraphData = "Graph Data";

            L_ResetGraph = "Reset Graph";

            L_XAxis = "Time (hh:mm:ss)";

            L_Temperature = "Temperature";

            L_SaveError = "Save Error!";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // Month names come from this fixed table rather than from the current culture;
            // now.Month (1 to 12) is shifted to the table indices 0 to 11.
            string[] months = {
                                  "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
                              };

            // Every number is zero padded, day, hour, minute and second to two digits and the year
            // to four, so a day of 5 and an hour of 9 appear as "05" and "09".
            return String.Format("{0:D2} {1} {2:D4} - {3:D2}:{4:D2}:{5:D2}", now.Day, months[now.Month - 1], now.Year,
                                                                                now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format )
        {
            // Each bound is formatted on its own with the caller's format string, so format
            // "{0:F1}" with min 0 and max 100 gives "Enter a value between 0.0 and 100.0", using
            // the current culture's decimal separator.
            string l_min = string.Format(format, min);
            string l_max = string.Format(format, max);
            return string.Format("Enter a value between {0} and {1}", l_min, l_max);
        }
    }


}
