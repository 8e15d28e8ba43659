/*
 * Provides the Japanese text set for Translation. The constructor assigns the inherited labels and
 * lists once. The two overrides build a year-first date stamp and a range prompt from their
 * arguments on every call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationJapanese : TranslationText
    {
        public TranslationJapanese()
        {
            L_Settings = "設定";
            // Fifteen labels that line up by index with the other languages' lists. The
            // thermocouple entries keep Latin "Type-" labels, and the PT-100 to PT-1000 entries
            // come in two-wire and then three-wire form.
            L_Types = new string[] { "Type-K", "Type-J", "Type-T", "Type-N", "Type-E", "Type-R", "Type-S", "PT-100 2線式", "PT-200 2線式", "PT-500 2線式", "PT-1000 2線式", "PT-100 3線式", "PT-200 3線式", "PT-500 3線式", "PT-1000 3線式" };
            L_Avg = "平均";
            L_ChannelSettings = "チャンネル設定";
            L_PowerOptions = "電源オプション";
            L_DateAndTime = "日付/時刻を同期する";
            L_Language = "言語選択";
            L_Channels = new string[] { "チャンネル1", "チャンネル2", "チャンネル3", "チャンネル4", "チャンネル5", "チャンネル6" }; 
            L_CJs = new string[] { "冷接点1", "冷接点2", "冷接点3", "冷接点4" };
            L_InputType = "熱電対タイプ";
            L_ColdJunction = "冷接点温度";
            L_Differential = "各チャンネルとの温度差";
            L_Correction = "補正設定";
            L_Alarms = "アラーム";
            L_DisplayOptions = "表示オプション";
            L_UnfilteredTempEx = "計測温度";
            L_AverageTempEx = "平均温度";
            L_DifferentialTempEx = "各チャンネルとの温度差";
            L_InternalCJ = "内部冷接点補償";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "外部冷接点補償 ({0:F1}{1})";
            L_Logging = "データ記録設定";
            L_LoggingSettings = "データ記録設定";
            L_StartLogging = "データ記録を開始する";
            L_StopLogging = "データ記録を終了する";
            L_SamplePeriod = "サンプリング時間";
            L_EnablePowerSaving = "省電力モード有効";
            L_IdleTime = "省電力開始時間(＊分後)";
            L_CorrectionSpan = "補正範囲";
            L_CorrectionOffset = "オフセット値";
            L_BetweenChannels = "チャネル間の温度差";
            L_BetweenSamples = "サンプル間の温度変";
            L_SerialNo = "シリアル番号";
            L_Initialising = "待機中...";
            L_ConnectionList = "接続リスト";
            L_NoDataLoggerFound = "データロガーが見つかりません";
            L_NoOfSamples = "サンプル数";
            L_SampledData = "SDデータ";
            L_SampleNo = "サンプル番号";
            L_Date = "日付";
            L_Time = "時刻";
            L_EnterZero = "(\"0\"の場合は継続測定となります)";
            L_GraphOptions = "グラフ選択";
            L_GraphInterval = "グラフ更新間隔";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1秒", "10秒", "30秒", "1分", "10分", "30分", "1時間" };
            L_GraphData = "グラフ";
            L_ResetGraph = "グラフリセット";
            L_XAxis = "時間 (時:分:秒)";
            L_Temperature = "温度";
            L_SaveError = "保存できません";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // Year, month and day are followed by hour, minute and second on a 24-hour clock, each
            // with its marker. Every field except the year is padded to two digits, e.g. 9:05:07
            // becomes "09時05分07秒".
            return string.Format("{0:D4}年{1:D2}月{2:D2}日 {3:D2}時{4:D2}分{5:D2}秒", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            // The bounds are joined by a full-width wave dash, e.g. pre-formatted "0" and "100"
            // give "0～100までを入力して下さい".
            return string.Format("{0}～{1}までを入力して下さい", minstr, maxstr);
        }

    }
}
