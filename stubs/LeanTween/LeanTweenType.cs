// Stand-in for LeanTween's LeanTweenType: the ease curves the game names.
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInQuart,
    easeOutQuart,
    easeOutQuint,
    easeOutExpo,
    easeOutCirc,
    easeInBack,
    easeOutBack,
    easeOutElastic
}
