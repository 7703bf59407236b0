/*
 * Holds the panel's layout percents, row counts, colours, caption texts and three codes in one
 * shared settings object. The Settings dialog's PropertyGrid edits and saves this object, and
 * tests read and restore it. Every property reads and writes the base indexer under a key equal to
 * its own name; a key that differs makes the indexer throw SettingsPropertyNotFoundException.
 * Until a saved value exists, a value comes from its DefaultSettingValue text, parsed by the
 * property type's converter. The constructor's SettingsSaving handler makes those defaults reach
 * the saved file as real values.
 */
using System.Configuration;
using System.Drawing;

namespace GraphTest
{
    /// <summary>
    /// The panel's settings, user-scoped so that the Settings dialog can change and save them.
    /// The defaults lay the tables out on a 1920x1080 screen. The three codes are null unless set
    /// (saved as XML, which keeps a null).
    /// </summary>
    public sealed class AppSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the given instance as synchronized and returns that same object,
        /// which is why the cast back to AppSettings holds; indexer reads and writes on it then
        /// take a lock.
        /// </summary>
        public static AppSettings Default { get; } = (AppSettings)Synchronized(new AppSettings());

        /// <summary>
        /// The handler runs on every Save, just before the provider writes, so it must not call
        /// Save itself or it would recurse.
        /// </summary>
        public AppSettings()
        {
            // Mono's settings provider saves a value still taken from its default as empty text;
            // assigned values are saved as they are.
            SettingsSaving += (sender, e) =>
            {
                // Reading PropertyValue gives the value in force, loaded or parsed from its
                // default. Assigning it back marks it dirty and clears UsingDefaultValue, so the
                // provider writes that value as text. A value saved this way no longer follows a
                // later change of its DefaultSettingValue.
                foreach (SettingsPropertyValue value in PropertyValues)
                    value.PropertyValue = value.PropertyValue;
            };
        }

        /// <summary>
        /// Kept as text with default "0", unlike the integer settings below, so nothing is parsed
        /// on load and any text the dialog accepts is stored as typed.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public string View2TV { get { return (string)this["View2TV"]; } set { this["View2TV"] = value; } }

        /// <summary>
        /// An int, so the dialog takes only whole percents; text that is not a whole number is
        /// refused by the property grid's converter, and the setting keeps its old value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8")]
        public int CaptionHeigthPercent { get { return (int)this["CaptionHeigthPercent"]; } set { this["CaptionHeigthPercent"] = value; } }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int FirstRowHeigthPercent { get { return (int)this["FirstRowHeigthPercent"]; } set { this["FirstRowHeigthPercent"] = value; } }

        /// <summary>
        /// The default text "False" is parsed by the Boolean converter, so the dialog offers a
        /// True/False choice.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowFirstRow { get { return (bool)this["ShowFirstRow"]; } set { this["ShowFirstRow"] = value; } }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int RowCount { get { return (int)this["RowCount"]; } set { this["RowCount"] = value; } }

        [UserScopedSetting, DefaultSettingValue("5")]
        public int RowCountScroll { get { return (int)this["RowCountScroll"]; } set { this["RowCountScroll"] = value; } }

        /// <summary>
        /// PanelTests lowers this from 50 to 2 so that the scrolling pauses end within its tick
        /// loop, and restores it afterwards without saving.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("50")]
        public int ScrollWaitInterval { get { return (int)this["ScrollWaitInterval"]; } set { this["ScrollWaitInterval"] = value; } }

        [UserScopedSetting, DefaultSettingValue("20")]
        public int SpecFirstColumnPercent { get { return (int)this["SpecFirstColumnPercent"]; } set { this["SpecFirstColumnPercent"] = value; } }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int SpecSecondColumnPercent { get { return (int)this["SpecSecondColumnPercent"]; } set { this["SpecSecondColumnPercent"] = value; } }

        [UserScopedSetting, DefaultSettingValue("20")]
        public int StatFirstColumnPercent { get { return (int)this["StatFirstColumnPercent"]; } set { this["StatFirstColumnPercent"] = value; } }

        [UserScopedSetting, DefaultSettingValue("5")]
        public int StatSecondColumnPercent { get { return (int)this["StatSecondColumnPercent"]; } set { this["StatSecondColumnPercent"] = value; } }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int StatThirdColumnPercent { get { return (int)this["StatThirdColumnPercent"]; } set { this["StatThirdColumnPercent"] = value; } }

        /// <summary>
        /// Colour defaults are colour names parsed by ColorConverter. PanelTests expects this
        /// colour inside the merged district-name cell of the districts' grid, so it colours more
        /// than the caption.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("SteelBlue")]
        public Color CaptionBgColor { get { return (Color)this["CaptionBgColor"]; } set { this["CaptionBgColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("AliceBlue")]
        public Color GridLineBgColor1 { get { return (Color)this["GridLineBgColor1"]; } set { this["GridLineBgColor1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Navy")]
        public Color TableHeadColor { get { return (Color)this["TableHeadColor"]; } set { this["TableHeadColor"] = value; } }

        /// <summary>
        /// A working day's ticket box takes this colour when its FreeTickets text is exactly "0",
        /// and TicketBoxWithTicketsColor for any other text; a day off gets neither, as AssertCells
        /// in PanelTests checks.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Firebrick")]
        public Color TicketBoxNoTicketsColor { get { return (Color)this["TicketBoxNoTicketsColor"]; } set { this["TicketBoxNoTicketsColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("ForestGreen")]
        public Color TicketBoxWithTicketsColor { get { return (Color)this["TicketBoxWithTicketsColor"]; } set { this["TicketBoxWithTicketsColor"] = value; } }

        /// <summary>
        /// Even and odd rows have separate name, worker and profile colours. The Spec odd defaults
        /// (White, White, LightGray) differ from the even ones, but the Stat odd defaults repeat
        /// the even ones, so their values alone give no contrast until they are changed.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Navy")]
        public Color SpecEvenWorkerNameColor { get { return (Color)this["SpecEvenWorkerNameColor"]; } set { this["SpecEvenWorkerNameColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color SpecEvenWorkerWorkerColor { get { return (Color)this["SpecEvenWorkerWorkerColor"]; } set { this["SpecEvenWorkerWorkerColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("DimGray")]
        public Color SpecEvenWorkerProfileColor { get { return (Color)this["SpecEvenWorkerProfileColor"]; } set { this["SpecEvenWorkerProfileColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("White")]
        public Color SpecOddWorkerNameColor { get { return (Color)this["SpecOddWorkerNameColor"]; } set { this["SpecOddWorkerNameColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("White")]
        public Color SpecOddWorkerWorkerColor { get { return (Color)this["SpecOddWorkerWorkerColor"]; } set { this["SpecOddWorkerWorkerColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("LightGray")]
        public Color SpecOddWorkerProfileColor { get { return (Color)this["SpecOddWorkerProfileColor"]; } set { this["SpecOddWorkerProfileColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Navy")]
        public Color StatEvenWorkerNameColor { get { return (Color)this["StatEvenWorkerNameColor"]; } set { this["StatEvenWorkerNameColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color StatEvenWorkerWorkerColor { get { return (Color)this["StatEvenWorkerWorkerColor"]; } set { this["StatEvenWorkerWorkerColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("DimGray")]
        public Color StatEvenWorkerProfileColor { get { return (Color)this["StatEvenWorkerProfileColor"]; } set { this["StatEvenWorkerProfileColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Navy")]
        public Color StatOddWorkerNameColor { get { return (Color)this["StatOddWorkerNameColor"]; } set { this["StatOddWorkerNameColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color StatOddWorkerWorkerColor { get { return (Color)this["StatOddWorkerWorkerColor"]; } set { this["StatOddWorkerWorkerColor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("DimGray")]
        public Color StatOddWorkerProfileColor { get { return (Color)this["StatOddWorkerProfileColor"]; } set { this["StatOddWorkerProfileColor"] = value; } }

        /// <summary>
        /// The default texts are used as given, with no conversion, and can be replaced in the
        /// dialog like any other setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("талонов")]
        public string TicketWordAbout { get { return (string)this["TicketWordAbout"]; } set { this["TicketWordAbout"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Расписание приёма участковых врачей")]
        public string CaptionTextStatesSchedule { get { return (string)this["CaptionTextStatesSchedule"]; } set { this["CaptionTextStatesSchedule"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Расписание приёма врачей-специалистов")]
        public string CaptionTextSpecsSchedule { get { return (string)this["CaptionTextSpecsSchedule"]; } set { this["CaptionTextSpecsSchedule"] = value; } }

        /// <summary>
        /// With no DefaultSettingValue the default is null, and the string cast passes null
        /// through, so readers of LpuCode, BranchCode and DivCode get null until a value is set.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string LpuCode { get { return (string)this["LpuCode"]; } set { this["LpuCode"] = value; } }

        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string BranchCode { get { return (string)this["BranchCode"]; } set { this["BranchCode"] = value; } }

        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string DivCode { get { return (string)this["DivCode"]; } set { this["DivCode"] = value; } }
    }
}
