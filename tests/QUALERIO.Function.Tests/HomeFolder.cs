/*
 * Clears HOME, XDG_CONFIG_HOME and XDG_DATA_HOME, then points HOME at a new TempFolder, so that
 * Roaming and Local, read through Environment.GetFolderPath, fall back to folders inside it;
 * Dispose writes the saved values back and deletes the folder.
 */
namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// Makes a temporary folder the user's home, so the user's application data lie in it.
    /// </summary>
    public sealed class HomeFolder : IDisposable
    {
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();

        public HomeFolder()
        {
            foreach (string variable in new[] { "HOME", "XDG_CONFIG_HOME", "XDG_DATA_HOME" })
            {
                _saved[variable] = Environment.GetEnvironmentVariable(variable);
                Environment.SetEnvironmentVariable(variable, null);
            }
            Environment.SetEnvironmentVariable("HOME", Home.Path);
        }

        /// <summary>
        /// A property initializer runs before the constructor body, so Home.Path already exists
        /// when HOME is set to it.
        /// </summary>
        public TempFolder Home { get; } = new TempFolder();

        public string Roaming => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);

        public string Local => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);

        public void Dispose()
        {
            foreach (var saved in _saved)
            {
                // A variable that was unset was saved as null, and setting null removes it again.
                Environment.SetEnvironmentVariable(saved.Key, saved.Value);
            }
            Home.Dispose();
        }
    }
}
