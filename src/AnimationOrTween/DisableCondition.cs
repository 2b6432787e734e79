/*
 * Three disable choices numbered -1, 0 and 1, with DoNotDisable as the zero default.
 */
namespace AnimationOrTween {
    public enum DisableCondition {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }
}
