/// <summary>
/// Four ranks from S down to C; ResultChapterGroupView uses the numeric value, S being 0, as a list
/// index.
/// </summary>
public enum RankType
{
    S
    , A
    , B
    , C
}
