/*
 * Supplies the Chinese text set that Translation reads. The constructor assigns the inherited
 * labels and lists once. The two overrides build a year-first date stamp and a range prompt from
 * their arguments on every call.
 */
using System;

namespace Lormemex.Models
{
    public class TranslationChinese : TranslationText
    {
        public TranslationChinese()
        {
            L_Settings = "设置";
            // Fifteen labels that line up by index with the other languages' lists: seven
            // thermocouple types, then PT-100 to PT-1000 in two-wire form, then the same four in
            // three-wire form.
            L_Types = new string[] { "K型", "J型", "T型", "N型", "E型", "R型", "S型", "PT-100 2线制", "PT-200 2线制", "PT-500 2线制", "PT-1000 2线制", "PT-100 3线制", "PT-200 3线制", "PT-500 3线制", "PT-1000 3线制" };
            L_Avg = "平均";
            L_ChannelSettings = "通道设置";
            L_PowerOptions = "功率选项";
            L_DateAndTime = "同步日期&时间";
            L_Language = "语言";
            L_Channels = new string[] { "通道1", "通道2", "通道3", "通道4", "通道5", "通道6" }; 
            L_CJs = new string[] { "冷端1", "冷端2", "冷端3", "冷端4" };
            L_InputType = "输入类型";
            L_ColdJunction = "冷端";
            L_Differential = "差动";
            L_Correction = "校正";
            L_Alarms = "报警";
            L_DisplayOptions = "显示选项";
            L_UnfilteredTempEx = "即时温度";
            L_AverageTempEx = "平均温度";
            L_DifferentialTempEx = "通道测量温度差值";
            L_InternalCJ = "内部冷端";
            // Translation.L_ExternalCJ fills {0:F1} with a formatted value and {1} with the unit
            // string.
            L_ExternalCJ = "外部冷端 ({0:F1}{1})";
            L_Logging = "数据记录";
            L_LoggingSettings = "设置";
            L_StartLogging = "开始数据记录";
            L_StopLogging = "停止数据记录";
            L_SamplePeriod = "采样周期";
            L_EnablePowerSaving = "省电模式";
            L_IdleTime = "停歇时间 (分钟)";
            L_CorrectionSpan = "量程校正";
            L_CorrectionOffset = "零点校正";
            L_BetweenChannels = "渠道之间的差异";
            L_BetweenSamples = "样品之间的差异";
            L_SerialNo = "序列号";
            L_Initialising = "初始化...";
            L_ConnectionList = "连接列表";
            L_NoDataLoggerFound = "没有找到数据记录器";
            L_NoOfSamples = "采样数";
            L_SampledData = "采样数据";
            L_SampleNo = "采样序号";
            L_Date = "日期";
            L_Time = "时间";
            L_EnterZero = "(连续记录输入0)";
            L_GraphOptions = "曲线图选项";
            L_GraphInterval = "图表更新期";
            // Seven intervals from one second to one hour, aligned by index with the other
            // languages' interval lists.
            L_GraphIntervals = new string[] { "1秒", "10秒", "30秒", "1分钟", "10分钟", "30分钟", "1小时" };
            L_GraphData = "曲线图数据";
            L_ResetGraph = "重置曲线图";
            L_XAxis = "时间 (时:分:秒)";
            L_Temperature = "温度";
            L_SaveError = "无法保存";
        }

        public override string L_FormatDateTime(DateTime now)
        {
            // Year, month and day are followed by hour, minute and second on a 24-hour clock, each
            // with its marker. Every field except the year is padded to two digits, e.g. 9:05:07
            // becomes "09时05分07秒".
            return string.Format("{0:D4}年{1:D2}月{2:D2}日 {3:D2}时{4:D2}分{5:D2}秒", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        public override string L_EnterRange(float min, float max, string format)
        {
            // Both bounds are formatted before the template is filled, so the sentence only places
            // the finished strings.
            string minstr = string.Format(format, min);
            string maxstr = string.Format(format, max);
            return string.Format("输入一个在{0}和{1}之间的值", minstr, maxstr);
        }

    }
}
