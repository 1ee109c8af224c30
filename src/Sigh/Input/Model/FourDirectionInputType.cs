/*
 * Enumerates four input directions; implicit values run Up 0 through Right 3.
 */
using UniRx;

namespace Sigh.Input.Model {
    public enum FourDirectionInputType {
        Up,
        Left,
        Down,
        Right,
    }
}
