// Stand-in for NGUI's own Localization: the game's texts come from I2, so its language and the
// languages it knows are I2's. Not NGUI's.
using I2.Loc;

public static class Localization
{
    public static string[] knownLanguages { get { return LocalizationManager.GetAllLanguages().ToArray(); } }

    public static string language
    {
        get { return LocalizationManager.CurrentLanguage; }
        set { LocalizationManager.CurrentLanguage = value; }
    }
}
