/*
 * Passes on the store licence. The real class keeps the licence it was constructed with, while the
 * mock always gives a licence mock with no key.
 */
namespace ElvoNor.Models.Rennerel
{
    public interface IRennerelInformation
    {
        IRennerelLicense License { get; }
    }

    public class RennerelInformation : IRennerelInformation
    {
        public RennerelInformation(IRennerelLicense license)
        {
            License = license;
        }

        public IRennerelLicense License { get; }
    }

    public class RennerelInformationMock : IRennerelInformation
    {
        public IRennerelLicense License { get; } = new RennerelLicenseMock();
    }
}
