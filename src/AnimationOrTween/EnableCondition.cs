/*
 * Two enable choices, where DoNothing is zero and so the default value.
 */
namespace AnimationOrTween {
    public enum EnableCondition {
        DoNothing = 0,
        EnableThenPlay = 1
    }
}
