/*
 * Declares an empty internal class with no members, in the save view namespace.
 */
namespace Assets.Game.Script.Game.System.Save.View
{
    internal class IChapterHistoryView
    {
    }
}
