// Stand-in for the maker's agent program, which QUALERIO starts as Resources.OOSEAExecutableName
// and waits for: /REGWIZ <product> is its registration wizard, which can make no licence here and
// ends as cancelled (exit code 1); /ABOUT <product> shows the product and the version;
// /RESTART <product> restarts the agent's service, of which there is none here, so it ends at once.
using System;
using System.Reflection;

string command = args.Length > 0 ? args[0].ToUpperInvariant() : string.Empty;
string product = string.Join(" ", args, Math.Min(1, args.Length), Math.Max(0, args.Length - 1));
switch (command)
{
    case "/REGWIZ":
        Console.WriteLine("No licence can be registered for " + product + ".");
        return 1;
    case "/ABOUT":
        Console.WriteLine(product + " " + Assembly.GetExecutingAssembly().GetName().Version);
        return 0;
    case "/RESTART":
        return 0;
    default:
        Console.Error.WriteLine("Usage: /REGWIZ | /ABOUT | /RESTART <product>");
        return 2;
}
