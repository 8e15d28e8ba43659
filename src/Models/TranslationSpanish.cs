/*
 * Provides the Spanish text set for Translation. The constructor assigns each label and list once.
 * The two overrides build a day-first date stamp and a range prompt from their arguments on every
 * call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationSpanish : TranslationText
    {
        public TranslationSpanish()
        {
            L_Settings = "Configuración";
            // Fifteen labels that line up by index with the other languages' lists: seven
            // thermocouple types, then PT-100 to PT-1000 in two-wire form, then the same four in
            // three-wire form.
            L_Types = new string[] { "Tipo-K", "Tipo-J", "Tipo-T", "Tipo-N", "Tipo-E", "Tipo-R", "Tipo-S", "PT-100 2 hilos", "PT-200 2 hilos", "PT-500 2 hilos", "PT-1000 2 hilos", "PT-100 3 hilos", "PT-200 3 hilos", "PT-500 3 hilos", "PT-1000 3 hilos" }; ;
            L_Avg = "Prom";
            L_ChannelSettings = "Ajustes de canales";
            L_PowerOptions = "Opciones de energía";
            L_DateAndTime = "Sincronizar fecha y hora";
            L_Language = "Idioma";
            // Six channel names, followed by four cold-junction names. These counts match the
            // other language classes.
            L_Channels = new string[] { "Canal 1", "Canal 2", "Canal 3", "Canal 4", "Canal 5", "Canal 6" }; ;
            L_CJs = new string[] { "Unión fría 1", "Unión fría 2", "Unión fría 3", "Unión fría 4" };
            L_InputType = "Tipo de entrada"; 
            L_ColdJunction = "Unión fría";
            L_Differential = "Diferencial";
            L_Correction = "Corrección";
            L_Alarms = "Alarmas";
            L_DisplayOptions = "Opciones de visualización";
            L_UnfilteredTempEx = "Temperatura no filtrada";
            L_AverageTempEx = "Temperatura media";
            L_DifferentialTempEx = "Temperatura diferencial";
            L_InternalCJ = "Unión fría interno";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "Unión fría externo ({0:F1}{1})";
            L_Logging = "Registro de datos";
            L_LoggingSettings = "Configuración";
            L_StartLogging = "Iniciar";
            L_StopLogging = "Detener";
            L_SamplePeriod = "Período de muestreo";
            L_EnablePowerSaving = "Activar ahorro de energía";
            L_IdleTime = "Tiempo de inactividad (mins)";
            L_CorrectionSpan = "Rango de corrección";
            L_CorrectionOffset = "Compensación de corrección";
            L_BetweenChannels = "Diferencia entre canales";
            L_BetweenSamples = "Diferencia entre muestras";
            L_SerialNo = "Nº de serie";
            L_Initialising = "Iniciando...";
            L_ConnectionList = "Lista de conexiones";
            L_NoDataLoggerFound = "Datalogger no encontrado";
            L_NoOfSamples = "Número de muestras";
            L_SampledData = "Datos muestreados";
            L_SampleNo = "Nº de muestra";
            L_Date = "Fecha";
            L_Time = "Tiempo";
            L_EnterZero = "(introduzca 0 para el registro continuo)";
            L_GraphOptions = "Opciones de gráfico";
            L_GraphInterval = "Período de actualización del gráfico";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1 segundo", "10 segundos", "30 segundos", "1 minuto", "10 minutos", "30 minutos", "1 hora" };
            L_GraphData = "Datos de gráfico";
            L_ResetGraph = "Restablecer el gráfico";
            L_XAxis = "tiempo (hh:mm:ss)";
            L_Temperature = "temperatura";
            L_SaveError = "¡Fallo al guardar!";
       }

        public override string L_FormatDateTime(DateTime now)
        {
            // Month - 1 maps DateTime.Month's range of 1 to 12 onto these Spanish abbreviations,
            // so January is "Ene". The array is built again on each call.
            string[] months = new string[] { "Ene", "Feb", "Mar", "Abr", "May", "Jun", "Jul", "Ago", "Sep", "Oct", "Nov", "Dic" };
            // The stamp is a two-digit day, the month abbreviation, a four-digit year and then a
            // 24-hour clock. For example, day 3 of month 4 at 14:30:00 gives "03 Abr YYYY -
            // 14:30:00".
            return string.Format("{0:D2} {1} {2:D4} - {3:D2}:{4:D2}:{5:D2}", now.Day, months[now.Month - 1], now.Year, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            // format is applied to each bound separately, e.g. "{0:F0}" with 0 and 100 gives "0"
            // and "100", which then fill {0} and {1} of the sentence.
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            return string.Format("Introduzca un valor entre {0} y {1}", minstr, maxstr);
        }

    }
}
