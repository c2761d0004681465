// Stands in for LeanTween's LeanTweenType: the easing curves the game picks.
public enum LeanTweenType
{
    linear,
    easeInCubic,
    easeOutCubic,
    easeOutCirc,
    easeOutBounce,
}
