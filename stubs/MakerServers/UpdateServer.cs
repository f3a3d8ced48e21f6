// Stand-in for the maker's update server, which can't be reached from here. It publishes no
// update and no upgrade.
namespace MakerServers
{
    public static class UpdateServer
    {
        /// <summary>
        /// Whether a newer build of this version (update) or a newer version (upgrade) exists.
        /// </summary>
        public static void Query(string productName, string version, out bool update, out bool upgrade)
        {
            update = false;
            upgrade = false;
        }
    }
}
