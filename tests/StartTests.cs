using System.Linq;
using Xunit;

public class StartTests : PlayerTest
{
    [Fact]
    public void StartShowsPanelsAndSidebarWhoseButtonsOpenTheirPanels()
    {
        string tree = Player.Do("tree");
        Assert.Contains("#LeftPanel", tree);
        Assert.Contains("#RightPanel", tree);
        Assert.Contains("MainButton \"Noise Editor\"", tree);
        Assert.Contains("MainButton \"Texture Editor\"", tree);
        Assert.Contains("MainButton \"Benchmark\"", tree);

        Do("click Noise Editor");
        Assert.Same(UIManager.CurrentNoiseData, UIManager.LeftPanel.Children().Single());
        Assert.Same(UIManager.CurrentNoiseData.NoisePreview, UIManager.RightPanel.Children().Single());

        Do("click Texture Editor");
        Assert.Same(UIManager.TextureEditorUI, UIManager.RightPanel.Children().Single());
        Assert.True(MainButtons.TextureEditorBtn.ClassListContains("active"));

        Do("click Benchmark");
        Assert.Same(UIManager.BenchmarkUI, UIManager.RightPanel.Children().Single());
        Assert.False(MainButtons.TextureEditorBtn.ClassListContains("active"));
    }

    [Fact]
    public void TexturePreviewAndNoiseEditorTakeTurnsInTheLeftPanel()
    {
        Do("click Noise Editor", "click Texture Editor");
        // The noise preview moves into the texture editor; the texture preview waits.
        Assert.True(UIManager.TextureEditorUI.Contains(UIManager.CurrentNoiseData.NoisePreview));
        Assert.Same(UIManager.CurrentNoiseData, UIManager.LeftPanel.Children().Single());

        Do("click Noise Editor");
        Assert.Same(UIManager.TextureEditorUI.TexturePreview, UIManager.LeftPanel.Children().Single());

        Do("click Noise Editor", "click Texture Editor");
        Assert.Same(UIManager.CurrentNoiseData.NoisePreview, UIManager.RightPanel.Children().Single());
        Assert.Null(UIManager.TextureEditorUI.TexturePreview.parent);
    }
}
