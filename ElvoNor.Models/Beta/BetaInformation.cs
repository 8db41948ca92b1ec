using System.IO;
using ElvoNor.Core.Static;

namespace ElvoNor.Models.Beta
{
    /// <summary>
    /// The beta key sent with requests to the beta CDN; the CDN decides what it gives.
    /// </summary>
    public interface IBetaInformation
    {
        string Key { get; }
    }

    /// <summary>
    /// Reads the key from the beta key file, "" without it.
    /// </summary>
    public class BetaInformation : IBetaInformation
    {
        public string Key => File.Exists(MagicStrings.AiO_LocalBetaKey) ? File.ReadAllText(MagicStrings.AiO_LocalBetaKey).Trim() : "";
    }

    public class BetaInformationMock : IBetaInformation
    {
        public string Key => "";
    }
}
