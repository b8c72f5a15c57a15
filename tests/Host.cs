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

    public static string Repeat(this string commands, int times) => string.Concat(System.Linq.Enumerable.Repeat(commands, times));

    public static int Count(this string output, string text) => output.Split(text).Length - 1;

    /// <summary>The number printed after `name=` in what the command printed.</summary>
    public static float Number(this string printed, string name) =>
        float.Parse(System.Text.RegularExpressions.Regex.Match(printed, System.Text.RegularExpressions.Regex.Escape(name) + @"=\(?(-?[\d.E-]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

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

/// <summary>Command sequences that several tests start from.</summary>
public static class Play
{
    public const string NewGame = "click UIManager/Canvas/MainMenu/Buttons/Play; frames 5; send Intro SetNewGameActive; frames 3; ";
    /// <summary>Turns by about `degrees` (the camera's easing adds up four times each frame's mouse input).</summary>
    public static string Turn(float degrees) => $"axis Mouse X {degrees / 4}; frames 1; axis Mouse X 0; frames 20; ";
    public static string Walk(int frames, string axis = "Vertical", int value = 1) => $"axis {axis} {value}; frames {frames}; axis {axis} 0; frames 30; ";
    public const string Interact = "axis Interact 1; frames 2; axis Interact 0; frames 2; ";
    /// <summary>East: picks up the key on the way and stops at the locked door.</summary>
    public static readonly string ToLockedDoor = NewGame + Turn(90) + Walk(40) + Interact + Walk(40);
    /// <summary>North past the outsider's pad, then in front of the hall door.</summary>
    public static readonly string ToHallDoor = NewGame + Turn(-14) + Walk(60) + Turn(14) + Walk(15, "Horizontal") + Walk(30);
    /// <summary>Looks up, then holds Interact while the mouse pulls down: the door swings away.</summary>
    public const string PushDoor = "axis Mouse Y 5; frames 1; axis Mouse Y 0; frames 20; axis Interact 1; frames 2; axis Mouse Y -0.3; frames 16; axis Mouse Y 0; axis Interact 0; frames 20; ";
}
