using System.Diagnostics;
using System.IO;

/// <summary>Runs the host program with typed commands and gives back what it printed.</summary>
public static class Host
{
    public static string Dir => Path.GetDirectoryName(typeof(Program).Assembly.Location);

    public static string Run(string commands, string dir = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(dir ?? Dir, "Host.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir ?? Dir,
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>What the given command printed, up to the next command.</summary>
    public static string After(this string output, string command, int occurrence = 1)
    {
        int at = -1;
        for (int i = 0; i < occurrence; i++) at = output.IndexOf("> " + command + "\n", at + 1);
        if (at < 0) return "";
        int end = output.IndexOf("\n> ", at + 1);
        return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
    }
}
