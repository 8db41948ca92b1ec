/*
 * Drive letters A to Z, numbered 0 to 25 in order, so each letter's value is its alphabet position
 * minus one.
 */
namespace ElvoNor.Core.Enums
{
    public enum Drive
    {
        A = 0,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z
    }
}
