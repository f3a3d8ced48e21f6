using System.Diagnostics;
using QUALERIO.Function;
using QUALERIO.Function.Engine.Commands;

namespace FunctionCore
{
    public static class Constants
    {
        /// <summary>
        /// The file version of the program, e.g. "1.0.0.0".
        /// </summary>
        public static string AssemblyFileVersion => FileVersionInfo.GetVersionInfo(typeof(Constants).Assembly.Location).FileVersion;

        public static string MajorAssemblyVersion => typeof(Constants).Assembly.GetName().Version.Major.ToString();

        /// <summary>
        /// The publisher's key below HKCU\Software and HKCU\Software\Policies.
        /// </summary>
        public static string PublisherRegistryPath => "QUALERIO";

        /// <summary>
        /// The extension of deletion-list files.
        /// </summary>
        public static string DeleteListExtention() => ".qdl";

        /// <summary>
        /// The licence state of the running program. Until it is checked it allows nothing.
        /// </summary>
        public static RegistrationInfo RegistrationData { get; set; } = new RegistrationInfo();

        /// <summary>
        /// What the command line asked for.
        /// </summary>
        public static class CommandLineArgs
        {
            public static bool StartInSilentMode { get; set; }

            public static bool StartedFromFileShredder { get; set; }
        }

        /// <summary>
        /// An erase method as a list entry: its name, and its number of passes in Cycles.
        /// </summary>
        public class TMethod
        {
            public TMethod(NativeMethods.ESafeEraseMethode method)
            {
                Method = method;
            }

            public NativeMethods.ESafeEraseMethode Method { get; }

            /// <summary>
            /// The number of passes as shown behind the name, e.g. " (3 passes)".
            /// </summary>
            public string Cycles
            {
                get
                {
                    int passes = ErasePasses.For(Method).Count;
                    return " (" + (passes == 1 ? Strings.OnePass : string.Format(Strings.Passes, passes)) + ")";
                }
            }

            public override string ToString() => Strings.ResourceManager.GetString("Method" + Method, Strings.Culture) + Cycles;
        }
    }
}
