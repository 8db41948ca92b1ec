/*
 * Supported games, each with a Description attribute that holds its display name.
 */
using System.ComponentModel;

namespace ElvoNor.Core.Enums
{
    public enum GameType
    {
        [Description("Unknown")]
        Unknown,
        [Description("Arma 3")]
        Arma3,
        [Description("DayZ")]
        DayZ
    }
}
