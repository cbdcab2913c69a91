using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : PlayerTest
{
    [Fact]
    public void StartShowsPanelsAndSidebarWhoseButtonsOpenTheirPanels()
    {
        // "tree" gives a text dump of the UI: element names with #, and element types followed by
        // their quoted text.
        string tree = Player.Do("tree");
        Assert.Contains("#LeftPanel", tree);
        Assert.Contains("#RightPanel", tree);
        Assert.Contains("MainButton \"Noise Editor\"", tree);
        Assert.Contains("MainButton \"Texture Editor\"", tree);
        Assert.Contains("MainButton \"Benchmark\"", tree);

        Do("click Noise Editor");
        // The noise editor fills the left panel with the current noise and the right panel with
        // that noise's preview.
        Assert.Same(UIManager.CurrentNoiseData, UIManager.LeftPanel.Children().Single());
        Assert.Same(UIManager.CurrentNoiseData.NoisePreview, UIManager.RightPanel.Children().Single());

        Do("click Texture Editor");
        Assert.Same(UIManager.TextureEditorUI, UIManager.RightPanel.Children().Single());
        // Only the open panel's button carries the "active" class, so opening Benchmark clears it
        // from Texture Editor.
        Assert.True(MainButtons.TextureEditorBtn.ClassListContains("active"));

        Do("click Benchmark");
        Assert.Same(UIManager.BenchmarkUI, UIManager.RightPanel.Children().Single());
        Assert.False(MainButtons.TextureEditorBtn.ClassListContains("active"));
    }

    [Fact]
    public void TexturePreviewAndNoiseEditorTakeTurnsInTheLeftPanel()
    {
        // Clicking Texture Editor after Noise Editor moves the noise preview into the texture
        // editor, while the noise stays in the left panel.
        Do("click Noise Editor", "click Texture Editor");
        // The noise preview moves into the texture editor; the texture preview waits.
        Assert.True(UIManager.TextureEditorUI.Contains(UIManager.CurrentNoiseData.NoisePreview));
        Assert.Same(UIManager.CurrentNoiseData, UIManager.LeftPanel.Children().Single());

        Do("click Noise Editor");
        // A Noise Editor click from the texture editor puts the texture preview in the left panel
        // instead.
        Assert.Same(UIManager.TextureEditorUI.TexturePreview, UIManager.LeftPanel.Children().Single());

        Do("click Noise Editor", "click Texture Editor");
        // After another Noise Editor and Texture Editor round, the noise preview is the right
        // panel's only child and the texture preview has no parent.
        Assert.Same(UIManager.CurrentNoiseData.NoisePreview, UIManager.RightPanel.Children().Single());
        Assert.Null(UIManager.TextureEditorUI.TexturePreview.parent);
    }

    [Fact]
    public void DefaultNoiseKeepsItsPreviewWhenTheSceneLoadsAgain()
    {
        Material preview = Resources.Load<CustomRenderTexture>("Materials/NoisePreviewRT").material;
        // A scene reload: a new manager in the same process, which keeps the default noise.
        Player.Quit();
        // Player is made here without NewProcess, so DefaultNoiseData is not cleared.
        Player = new Player();

        Do("click Texture Editor", "click Show Noise Preview");
        Assert.Same(UIManager.DefaultNoiseData, UIManager.CurrentNoiseData);
        // The preview material's noise data buffer must still be valid after the reload.
        Assert.True(preview.Buffers["_noiseDataBuffer"].IsValid());
    }
}
