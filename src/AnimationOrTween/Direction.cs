/*
 * Three direction values: Reverse is -1, Forward is 1, and Toggle is 0 and so the default.
 */
namespace AnimationOrTween {
    public enum Direction {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    }
}
