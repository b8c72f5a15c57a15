using Xunit;

public class MenuTests
{
    [Fact]
    public void StartOpensMainMenuWithTimeStoppedAndEscAsksToQuit()
    {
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
}
