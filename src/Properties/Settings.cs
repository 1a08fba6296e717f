/*
 * Per-user settings kept through ApplicationSettingsBase: five recent-file path slots and the font
 * family and size of the chapter summary, scene summary and scene text. Each property reads and
 * writes the settings indexer under its own name, and the attributes give the value used before
 * any user value exists. The single shared instance is reached through Default.
 */
using System.Configuration;

namespace Historia.Properties
{
    /// <summary>
    /// User settings: the five most recently opened files and the fonts of the text panel.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so reads and writes through Default are thread-safe;
        /// Default always returns that one wrapped instance.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return _default; } }

        #region Fichiers récents
        /// <summary>
        /// User-scoped values are stored per user and written to the user's configuration only when
        /// Save is called on the settings; each slot defaults to an empty string.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LastOpen1 { get { return (string)this["LastOpen1"]; } set { this["LastOpen1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastOpen2 { get { return (string)this["LastOpen2"]; } set { this["LastOpen2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastOpen3 { get { return (string)this["LastOpen3"]; } set { this["LastOpen3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastOpen4 { get { return (string)this["LastOpen4"]; } set { this["LastOpen4"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastOpen5 { get { return (string)this["LastOpen5"]; } set { this["LastOpen5"] = value; } }
        #endregion

        #region Polices
        [UserScopedSetting, DefaultSettingValue("Segoe UI")]
        public string ChapterSummaryFont { get { return (string)this["ChapterSummaryFont"]; } set { this["ChapterSummaryFont"] = value; } }

        /// <summary>
        /// The default text "12" is converted to the property's double type, so every size starts
        /// at 12 until the user changes it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("12")]
        public double ChapterSummaryFontSize { get { return (double)this["ChapterSummaryFontSize"]; } set { this["ChapterSummaryFontSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Segoe UI")]
        public string SceneSummaryFont { get { return (string)this["SceneSummaryFont"]; } set { this["SceneSummaryFont"] = value; } }

        [UserScopedSetting, DefaultSettingValue("12")]
        public double SceneSummaryFontSize { get { return (double)this["SceneSummaryFontSize"]; } set { this["SceneSummaryFontSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Times New Roman")]
        public string SceneTextFont { get { return (string)this["SceneTextFont"]; } set { this["SceneTextFont"] = value; } }

        [UserScopedSetting, DefaultSettingValue("12")]
        public double SceneTextFontSize { get { return (double)this["SceneTextFontSize"]; } set { this["SceneTextFontSize"] = value; } }
        #endregion
    }
}
