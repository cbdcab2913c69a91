/*
 * Saves two noises, restarts, and picks the second one through the texture editor's noise loader.
 * The picked noise becomes current, fills the left panel, and places its preview in the texture
 * editor. The selector button then shows its name, and the loader is detached.
 */
using System.Linq;
using Xunit;

public class NoiseLoaderTests : PlayerTest
{
    [Fact]
    public void PickedNoiseBecomesCurrentInTheManagerAndTheTextureEditor()
    {
        Do("click Noise Editor", "set Noise Name = First", "click Save", "set Noise Name = Second", "click Save");
        Restart();

        Do("click Noise Editor", "click Texture Editor", "click Texture Editor/Load Noise", "click Second");

        NoiseData second = UIManager.Instance.Noises["Second"];
        Assert.Same(second, UIManager.CurrentNoiseData);
        Assert.Same(second, UIManager.LeftPanel.Children().Single());
        Assert.True(UIManager.TextureEditorUI.Contains(second.NoisePreview));
        Assert.Contains("Button \"Selected noise: Second\"", Player.Do("tree"));
        Assert.Null(UIManager.NoiseLoader.parent);
    }
}
