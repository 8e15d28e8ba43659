/*
 * Provides the Italian text set for Translation. The constructor assigns each label and list once.
 * The two overrides build a day-first date stamp and a range prompt from their arguments on every
 * call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationItalian : TranslationText
    {
        public TranslationItalian()
        {
            L_Settings = "Impostazioni";
            // Fifteen labels that line up by index with the other languages' lists: seven
            // thermocouple types, then PT-100 to PT-1000 in two-wire form, then the same four in
            // three-wire form.
            L_Types = new string[] { "Tipo-K", "Tipo-J", "Tipo-T", "Tipo-N", "Tipo-E", "Tipo-R", "Tipo-S", "PT-100 2 fili", "PT-200 2 fili", "PT-500 2 fili", "PT-1000 2 fili", "PT-100 3 fili", "PT-200 3 fili", "PT-500 3 fili", "PT-1000 3 fili" }; ;
            L_Avg = "Media";
            L_ChannelSettings = "Impostazioni di canali";
            L_PowerOptions = "Opzioni di alimentazione";
            L_DateAndTime = "Sincronizza data e ora";
            L_Language = "Lingua";
            // Six channel names, followed by four cold-junction names. These counts match the
            // other language classes.
            L_Channels = new string[] { "Canale 1", "Canale 2", "Canale 3", "Canale 4", "Canale 5", "Canale 6" }; ;
            L_CJs = new string[] { "Giunto freddo 1", "Giunto freddo 2", "Giunto freddo 3", "Giunto freddo 4" };
            L_InputType = "Tipo di ingresso";
            L_ColdJunction = "Giunto freddo";
            L_Differential = "Differenziale";
            L_Correction = "Correzione";
            L_Alarms = "Allarmi";
            L_DisplayOptions = "Opzioni di visualizzazione";
            L_UnfilteredTempEx = "Temperatura non filtrata";
            L_AverageTempEx = "Temperatura media";
            L_DifferentialTempEx = "Temperatura differenziale";
            L_InternalCJ = "Giunto freddo interno";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "Giunto freddo externo ({0:F1}{1})";
            L_Logging = "Registrazione di dati";
            L_LoggingSettings = "Impostazioni";
            L_StartLogging = "Avviare";
            L_StopLogging = "Interrompere";
            L_SamplePeriod = "Periodo campione";
            L_EnablePowerSaving = "Attivare risparmio energetico";
            L_IdleTime = "Tempo di inattività (min)";
            L_CorrectionSpan = "Gamma di correzione";
            L_CorrectionOffset = "Compensazione di correzione";
            L_BetweenChannels = "Differenza tra i canali";
            L_BetweenSamples = "Differenza tra i campioni";
            L_SerialNo = "Nº di serie";
            L_Initialising = "Inizializzazione...";
            L_ConnectionList = "Lista di connessione";
            L_NoDataLoggerFound = "Datalogger non trovato";
            L_NoOfSamples = "Numero di campioni";
            L_SampledData = "Dati campionati";
            L_SampleNo = "Campione nº";
            L_Date = "Data";
            L_Time = "Tempo";
            L_EnterZero = "(inserire 0 per la registrazione continua)";
            L_GraphOptions = "Opzioni di grafico";
            L_GraphInterval = "Periodo di aggiornamento del grafico";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1 secondo", "10 secondi", "30 secondi", "1 minuto", "10 minuti", "30 minuti", "1 ora" };
            L_GraphData = "Dati di grafico";
            L_ResetGraph = "Ripristinare il grafico";
            L_XAxis = "tempo (oo:mm:ss)";
            L_Temperature = "temperatura";
            L_SaveError = "Guasto salvataggio!";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // Month - 1 maps DateTime.Month's range of 1 to 12 onto these Italian abbreviations,
            // so January is "Gen". The array is built again on each call.
            string[] months = new string[] { "Gen", "Feb", "Mar", "Apr", "Mag", "Giu", "Lug", "Ago", "Set", "Ott", "Nov", "Dic" };
            // The stamp is a two-digit day, the month abbreviation, a four-digit year and then a
            // 24-hour clock. For example, day 1 of month 1 at 0:00:00 gives "01 Gen YYYY -
            // 00:00:00".
            return string.Format("{0:D2} {1} {2:D4} - {3:D2}:{4:D2}:{5:D2}", now.Day, months[now.Month - 1], now.Year, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            // format is applied to each bound separately, e.g. "{0:F0}" with 0 and 100 gives "0"
            // and "100", which then fill {0} and {1} of the sentence.
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            return string.Format("Immettere un valore compreso tra {0} e {1}", minstr, maxstr);
        }

    }
}
