// Stands in for TMPro.TextAlignmentOptions (only the values the game sets).
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        BaselineLeft = 0x201,
        BaselineRight = 0x204
    }
}
