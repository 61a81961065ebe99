// Stand-in for the maker's localization (Language): texts by key and sheet; no translation tables here.
/// <summary>
/// Localized texts. Without translation tables the key itself is the text.
/// </summary>
public static class Language
{
    public static string Get(string key, string sheet)
    {
        return key;
    }
}
