namespace JalsaLia.UI.Core.Ledger
{
    /// <summary>
    /// 祝日の種類です。値はJapaneseDayInfoの祝日名配列の添字です。
    /// </summary>
    public enum EnumHolidayName
    {
        None = 0,
        Substitute_Holiday,         // 振替休日
        Kokumin_no_Kyujitsu,        // 国民の休日
        New_Years_Day,              // 元日
        Coming_of_Age_Day,          // 成人の日
        National_Foundation_Day,    // 建国記念の日
        Vernal_Equinox_Day,         // 春分の日
        Showa_Day,                  // 昭和の日
        Constitution_Memorial_Day,  // 憲法記念日
        Nature_Day,                 // みどりの日
        Children_Day,               // こどもの日
        Marine_Day,                 // 海の日
        Respect_for_the_Aged_Day,   // 敬老の日
        Autumnal_Equinox_Day,       // 秋分の日
        Health_and_Sports_Day,      // 体育の日
        Culture_Day,                // 文化の日
        Labor_Thanksgiving_Day,     // 勤労感謝の日
        The_Emperors_Birthday,      // 天皇誕生日
    }

    /// <summary>
    /// 元号です。値はJapaneseCalendarの元号番号です。
    /// </summary>
    public enum EnumEra
    {
        None = 0,
        Meiji,      // 明治
        Taisho,     // 大正
        Showa,      // 昭和
        Heisei,     // 平成
        Reiwa,      // 令和
    }

    /// <summary>
    /// 六輝です。値はJapaneseDayInfoの六輝名配列の添字です。
    /// </summary>
    public enum EnumRokki
    {
        None = 0,
        Taian,      // 大安
        Shakku,     // 赤口
        Sensho,     // 先勝
        Tomobiki,   // 友引
        Senbu,      // 先負
        Butsumetsu, // 仏滅
    }
}
