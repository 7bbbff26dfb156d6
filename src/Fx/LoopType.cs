/*
 * Declares three loop modes, numbered by order: Once 0, Loop 1, PingPong 2.
 */
namespace Fx {
    public enum LoopType {
        Once,
        Loop,
        PingPong
    }
}
