// Stand-in for the maker's licence server, which can't be reached from here. It knows no licence
// and no trial, so it refuses every copy.
namespace MakerServers
{
    public sealed class LicenceAnswer
    {
        public bool CanContinue { get; set; }

        public bool IsTrial { get; set; }

        public int TrialDaysLeft { get; set; }
    }

    public static class LicenceServer
    {
        public static LicenceAnswer Check(string productName, string version)
        {
            return new LicenceAnswer
            {
                CanContinue = false,
                IsTrial = false,
                TrialDaysLeft = 0
            };
        }
    }
}
