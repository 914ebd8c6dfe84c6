// Stand-in for the control system's console (Crestron.SimplSharp): it prints to standard output
// and answers the version command with its own version line. Not the control system itself.
namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        /// <summary>The version line this stand-in answers the version command with.</summary>
        public const string VersionLine = "CP4 Cntrl Eng [v2.8001.00065 (Dec 01 2026), #00000000]";

        public static void PrintLine(string text) => System.Console.WriteLine(text);

        public static bool SendControlSystemCommand(string command, ref string response)
        {
            response = command?.Trim() == "ver" ? VersionLine : string.Empty;
            return response != string.Empty;
        }
    }
}
