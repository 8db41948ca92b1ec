using System.IO;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Static;

namespace ElvoNor.Models.Rennerel
{
    /// <summary>
    /// The user's store licence. The store decides what the key may have.
    /// </summary>
    public interface IRennerelLicense
    {
        string Key { get; }
        RennerelLicenseState State { get; set; }
        string Username { get; set; }
    }

    /// <summary>
    /// Key from the settings, else from the key file, else none.
    /// </summary>
    public class RennerelLicense : IRennerelLicense
    {
        private RennerelLicenseState _state = RennerelLicenseState.Unknown;

        public string Key
        {
            get
            {
                if (AIO_Registry.RennerelLicense != "") return AIO_Registry.RennerelLicense;

                return File.Exists(MagicStrings.AiO_LocalRennerelLicense) ? File.ReadAllText(MagicStrings.AiO_LocalRennerelLicense).Trim() : "";
            }
        }

        /// <summary>
        /// NotFound without a key, else what the store last answered.
        /// </summary>
        public RennerelLicenseState State
        {
            get => Key == "" ? RennerelLicenseState.NotFound : _state;
            set => _state = value;
        }

        public string Username { get; set; }
    }

    /// <summary>
    /// No key: answers unpaid.
    /// </summary>
    public class RennerelLicenseMock : IRennerelLicense
    {
        public string Key => "";

        public RennerelLicenseState State
        {
            get => RennerelLicenseState.NotFound;
            set { }
        }

        public string Username { get; set; }
    }
}
