/*
 * Provides the French text set for Translation. The constructor assigns each label and list once.
 * The two overrides build a day-first date stamp and a range prompt from their arguments on every
 * call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationFrench : TranslationText
    {
        public TranslationFrench()
        {
            L_Settings = "Paramètres";
            // Fifteen labels that line up by index with the other languages' lists: seven
            // thermocouple types, then PT-100 to PT-1000 in two-wire form, then the same four in
            // three-wire form.
            L_Types = new string[] { "Type-K", "Type-J", "Type-T", "Type-N", "Type-E", "Type-R", "Type-S", "PT-100 2 fils", "PT-200 2 fils", "PT-500 2 fils", "PT-1000 2 fils", "PT-100 3 fils", "PT-200 3 fils", "PT-500 3 fils", "PT-1000 3 fils" }; ;
            L_Avg = "Moy";
            L_ChannelSettings = "Paramètres de canaux";
            L_PowerOptions = "Options d'alimentation";
            L_DateAndTime = "Synchroniser date et heure";
            L_Language = "Langue";
            // Six channel names, followed by four cold-junction names. These counts match the
            // other language classes.
            L_Channels = new string[] { "Canal 1", "Canal 2", "Canal 3", "Canal 4", "Canal 5", "Canal 6" }; ;
            L_CJs = new string[] { "Soudure froide 1", "Soudure froide 2", "Soudure froide 3", "Soudure froide 4" };
            L_InputType = "Type d'entrée";
            L_ColdJunction = "Soudure froide";
            L_Differential = "Différentiel";
            L_Correction = "Correction";
            L_Alarms = "Alarmes";
            L_DisplayOptions = "Options d'affichage";
            L_UnfilteredTempEx = "Température non filtrée";
            L_AverageTempEx = "Température moyenne";
            L_DifferentialTempEx = "Température différentielle";
            L_InternalCJ = "Soudure froide interne";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "Soudure froide externe ({0:F1}{1})";
            L_Logging = "Enregistrement des données";
            L_LoggingSettings = "Paramètres";
            L_StartLogging = "Démarrer";
            L_StopLogging = "Arrêter";
            L_SamplePeriod = "Prise d'échantillon";
            L_EnablePowerSaving = "Activer mode éco";
            L_IdleTime = "Temps d'inactivité (mins)";
            L_CorrectionSpan = "Gamme de correction";
            L_CorrectionOffset = "Décalage de correction";
            L_BetweenChannels = "Différence entre les canaux";
            L_BetweenSamples = "Différence entre les échantillons";
            L_SerialNo = "Nº de série";
            L_Initialising = "Initialisation...";
            L_ConnectionList = "Liste de connexion";
            L_NoDataLoggerFound = "Enregistreur de données non trouvé";
            L_NoOfSamples = "Nombre d'échantillons";
            L_SampledData = "Données échantillonnées";
            L_SampleNo = "Echantillon nº";
            L_Date = "Date";
            L_Time = "Temps";
            L_EnterZero = "(tapez 0 pour l'enregistrement continu)";
            L_GraphOptions = "Options du graphique";
            L_GraphInterval = "Période de mise à jour graphique";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1 seconde", "10 secondes", "30 secondes", "1 minute", "10 minutes", "30 minutes", "1 heure" }; ;
            L_GraphData = "Données du graphique";
            L_ResetGraph = "Réinitialiser le graphique";
            L_XAxis = "Heure (hh:mm:ss)";
            L_Temperature = "Température";
            L_SaveError = "Panne d'enregistrement!";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // DateTime.Month runs from 1 to 12, so Month - 1 picks the abbreviation. June and July
            // use "Jui" and "Juil" to keep them distinct. The array is built again on each call.
            string[] months = new string[]{ "Jan", "Fév", "Mar", "Avr", "Mai", "Jui", "Juil", "Aoû", "Sep", "Oct", "Nov", "Déc" };
            // The stamp is a two-digit day, the month abbreviation, a four-digit year and then a
            // 24-hour clock. For example, day 2 of month 4 at 9:05:07 gives "02 Avr YYYY -
            // 09:05:07".
            return string.Format("{0:D2} {1} {2:D4} - {3:D2}:{4:D2}:{5:D2}", now.Day, months[now.Month-1], now.Year, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            // format is applied to each bound separately, e.g. "{0:F0}" with 0 and 100 gives "0"
            // and "100", which then fill {0} and {1} of the sentence.
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            return string.Format("Saisir une valeur comprise entre {0} et {1}", minstr, maxstr);
        }

    }
}
