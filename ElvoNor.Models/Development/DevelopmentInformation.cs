using ElvoNor.Core.Static;

namespace ElvoNor.Models.Development
{
    /// <summary>
    /// The development key sent with requests to the beta CDN; the CDN decides what it gives.
    /// </summary>
    public interface IDevelopmentInformation
    {
        string Key { get; }
    }

    public class DevelopmentInformation : IDevelopmentInformation
    {
        public string Key => AIO_Registry.DevelopmentKey;
    }

    public class DevelopmentInformationMock : IDevelopmentInformation
    {
        public string Key => "";
    }
}
