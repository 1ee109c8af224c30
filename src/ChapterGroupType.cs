/// <summary>
/// Two chapter group kinds; ChapterHistoryView matches its groups against these to choose the
/// visible one.
/// </summary>
public enum ChapterGroupType
{
    Main
    , HundredCall
}
