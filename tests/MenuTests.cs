/*
 * Checks the main menu through show snapshots: the start state with time stopped, Esc and the exit
 * confirmation, hover effects, and which panel each button opens. An unknown button and the final
 * quit are checked in the raw output.
 */
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Path prefix of the main menu's buttons; a button name is appended to it inside interpolated
    /// commands.
    /// </summary>
    const string Main = "UIManager/Canvas/MainMenu/Buttons/";

    [Fact]
    public void StartOpensMainMenuWithTimeStoppedAndEscAsksToQuit()
    {
        // Cancel is held for three frames and released with no frame after it. The test expects
        // ConfirmNo to bring the main menu back and close the confirmation.
        string output = Host.Run("show; axis Cancel 1; frames 3; axis Cancel 0; show; click UIManager/Canvas/ConfirmExit/Buttons/ConfirmNo; show");
        string start = output.After("show");
        Assert.Contains("state: MAIN_MENU, timeScale: 0, cursor: None visible", start);
        Assert.Contains("open: MainMenu", start);
        Assert.DoesNotContain("open: ConfirmExit", start);
        Assert.Contains("open: ConfirmExit", output.After("show", 2));
        string back = output.After("show", 3);
        Assert.Contains("open: MainMenu", back);
        Assert.DoesNotContain("open: ConfirmExit", back);
    }

    [Fact]
    public void HoverMovesTextAndArrowAndExitPutsThemBack()
    {
        string output = Host.Run($"pointer {Main}Credits enter; show; pointer {Main}Credits exit; show");
        // Hovering moves the button text 16 units right, from x 960 to 976, and shows the arrow at
        // x 810. Pointer exit puts the text back at 960 and removes the arrow.
        Assert.Contains("Credits/Text at (976.00, 570.00, 0.00)", output.After("show"));
        Assert.Contains("open: MouseoverArrow\n  Text at (810.00, 570.00, 0.00)", output.After("show"));
        Assert.Contains("Credits/Text at (960.00, 570.00, 0.00)", output.After("show", 2));
        Assert.DoesNotContain("MouseoverArrow", output.After("show", 2));
    }

    [Fact]
    public void ButtonsOpenTheirPanelsCheckboxFlipsAndUnknownButtonWarns()
    {
        // Subtitles is clicked twice, so its checkmark shows in the second snapshot and is gone in
        // the third.
        string output = Host.Run($"click {Main}Credits; show; click UIManager/Canvas/Credits/Buttons/Back; click {Main}Options; " +
            "click UIManager/Canvas/Options/Buttons/Subtitles; show; click UIManager/Canvas/Options/Buttons/Subtitles; show; " +
            "click UIManager/Canvas/Options/Buttons/Gameplay; pointer UIManager/Canvas/GameplaySettings/Buttons/Difficulty enter; show; " +
            "click UIManager/Canvas/GameplaySettings/Buttons/Difficulty; click UIManager/Canvas/GameplaySettings/Buttons/Back; show; " +
            $"click {Main}Exit; show; click UIManager/Canvas/ConfirmExit/Buttons/ConfirmYes; show");
        Assert.Contains("open: Credits", output.After("show"));
        Assert.DoesNotContain("open: MainMenu", output.After("show"));
        Assert.Contains("open: Options", output.After("show", 2));
        Assert.Contains("Checkbox/Checkmark", output.After("show", 2));
        Assert.DoesNotContain("Checkmark", output.After("show", 3));
        Assert.Contains("open: GameplaySettings", output.After("show", 4));
        Assert.Contains("Difficulty/Highlight", output.After("show", 4));
        // Difficulty has no action: clicking it only logs this warning. After the following Back,
        // the snapshot shows MainMenu open.
        Assert.Contains("Warning: The \"Difficulty\" button has no functionality", output);
        Assert.Contains("open: MainMenu", output.After("show", 5));
        Assert.Contains("open: ConfirmExit", output.After("show", 6));
        Assert.Contains("Application.Quit", output);
        // ConfirmYes quits the host, so the last show prints nothing after the quit message.
        Assert.EndsWith("host: the game quit\n", output);
    }
}
