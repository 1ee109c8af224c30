/// <summary>
/// Three languages; Japanese comes first, so it is the enum's default value 0.
/// </summary>
public enum LanguageType
{
    Japanese
    , English
    , SimplifiedChinese
}
