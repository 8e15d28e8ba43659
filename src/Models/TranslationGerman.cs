/*
 * Provides the German text set for Translation. The constructor assigns each label and list once.
 * The two overrides build a day-first date stamp and a range prompt from their arguments on every
 * call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationGerman : TranslationText
    {
        public TranslationGerman()
        {
            L_Settings = "Einstellungen";
            // Fifteen labels that line up by index with the other languages' lists: seven
            // thermocouple types, then PT-100 to PT-1000 in two-wire form, then the same four in
            // three-wire form.
            L_Types = new string[] { "Typ-K", "Typ-J", "Typ-T", "Typ-N", "Typ-E", "Typ-R", "Typ-S", "PT-100 2 Leiteranschluss", "PT-200 2 Leiteranschluss", "PT-500 2 Leiteranschluss", "PT-1000 2 Leiteranschluss", "PT-100 3 Leiteranschluss", "PT-200 3 Leiteranschluss", "PT-500 3 Leiteranschluss", "PT-1000 3 Leiteranschluss" };
            L_Avg = "Mittel";
            L_ChannelSettings = "Kanaleinstellungen";
            L_PowerOptions = "Versorgungsoptionen";
            L_DateAndTime = "Synchronisieren Sie Datum und Uhrzeit";
            L_Language = "Sprache";
            // Six channel names, followed by four cold-junction names. These counts match the
            // other language classes.
            L_Channels = new string[] { "Kanal 1", "Kanal 2", "Kanal 3", "Kanal 4", "Kanal 5", "Kanal 6" }; 
            L_CJs = new string[] { "Vergleichsstelle 1", "Vergleichsstelle 2", "Vergleichsstelle 3", "Vergleichsstelle 4" };
            L_InputType = "Eingangsart";
            L_ColdJunction = "Vergleichsstelle";
            L_Differential = "Differenz";
            L_Correction = "Korrektur";
            L_Alarms = "Alarme";
            L_DisplayOptions = "Anzeigeoptionen";
            L_UnfilteredTempEx = "Ungefilterte Temperatur";
            L_AverageTempEx = "Mittlere Temperatur";
            L_DifferentialTempEx = "Temperaturdifferenz";
            L_InternalCJ = "Interne Vergleichsstelle";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "Externe Vergleichsstelle ({0:F1}{1})";
            L_Logging = "Datenaufzeichnung";
            L_LoggingSettings = "Einstellungen";
            L_StartLogging = "Anfang";
            L_StopLogging = "Stoppen";
            L_SamplePeriod = "Messintervall";
            L_EnablePowerSaving = "Energiesparen aktivieren";
            L_IdleTime = "Leerlaufzeit (min)";
            L_CorrectionSpan = "Korrekturspanne";
            L_CorrectionOffset = "Korrekturoffset";
            L_BetweenChannels = "Unterschied zwischen den Kanälen";
            L_BetweenSamples = "Unterschied zwischen den Proben";
            L_SerialNo = "Seriennummer";
            L_Initialising = "Initialisieren...";
            L_ConnectionList = "Verbindungsliste";
            L_NoDataLoggerFound = "Datenlogger nicht gefunden";
            L_NoOfSamples = "Anzahl der Messwerte";
            L_SampledData = "Gemessene Daten";
            L_SampleNo = "Messwertnummer";
            L_Date = "Datum";
            L_Time = "Zeit";
            L_EnterZero = "(0 für kontinuierliche Aufzeichnung)";
            L_GraphOptions = "Grafikoptionen";
            L_GraphInterval = "Aktualisierungszeitraum des Diagramms";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1 Sekunde", "10 Sekunden", "30 Sekunden", "1 Minute", "10 Minuten", "30 Minuten", "1 Stunde" };
            L_GraphData = "Grafikdaten";
            L_ResetGraph = "Grafik Zurücksetzen";
            L_XAxis = "Zeit (hh:mm:ss)";
            L_Temperature = "Temperatur";
            L_SaveError = "Fehler beim Speichern!";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // Month - 1 maps DateTime.Month's range of 1 to 12 onto these German abbreviations.
            // The array is built again on each call.
            string[] months = new string[] { "Jan", "Feb", "Mär", "Apr", "Mai", "Jun", "Jul", "Aug", "Sep", "Okt", "Nov", "Dez" };
            // The stamp is a two-digit day, the month abbreviation, a four-digit year and then a
            // 24-hour clock. For example, day 15 of month 10 at 23:00:59 gives "15 Okt YYYY -
            // 23:00:59".
            return string.Format("{0:D2} {1} {2:D4} - {3:D2}:{4:D2}:{5:D2}", now.Day, months[now.Month - 1], now.Year, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            // format is applied to each bound separately, e.g. "{0:F0}" with 0 and 100 gives "0"
            // and "100", which then fill {0} and {1} of the sentence.
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            return string.Format("Wert zwischen {0} und {1} eingeben", minstr, maxstr);
        }

    }
}
