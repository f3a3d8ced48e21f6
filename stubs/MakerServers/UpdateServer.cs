// Stand-in for the maker's update server, which can't be reached from here. It publishes no
// update and no upgrade.
namespace MakerServers
{
    public static class UpdateServer
    {
        /// <summary>
        /// Whether a newer build of this version (update) or a newer version (upgrade) exists.
        /// </summary>
        public static (bool Update, bool Upgrade) Query(string productName, string version)
        {
            return (false, false);
        }
    }
}
