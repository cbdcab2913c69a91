/*
 * Drives the texture editor: saving and reloading its colour bands and multiply toggle, picking
 * and deleting saved textures, and keeping band minimums in order. Band returns the colour field
 * at the given index.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TextureEditorTests : PlayerTest
{
    static TextureColorField Band(int index) => UIManager.TextureEditorUI.TextureColorFields.ItemList[index];

    [Fact]
    public void ReloadFromFileBringsBackTheSavedBandsAndToggle()
    {
        Material preview = Resources.Load<CustomRenderTexture>("Materials/TexturePreviewRT").material;
        Do("click Texture Editor", "set Texture Name = Sand", "set Colorinos/R = 0.25", "set Multply with noise = true", "click Save",
            "set Colorinos/R = 0.75", "set Multply with noise = false", "click Colorinos/Add");
        // Before the reload, the unsaved toggle has already set the material's int to 0.
        Assert.Equal(0, preview.Ints["_multiplyWithNoise"]);

        Do("click Reload from file");

        // Reloading drops the band added after saving and the 0.75 red, and brings back the saved
        // 0.25 and the toggle's 1. Since no band was added before saving, the editor starts with
        // two bands.
        Assert.Equal(2, UIManager.TextureEditorUI.TextureColorFields.ItemList.Count);
        Assert.Equal(0.25f, Band(0).Color.r);
        Assert.Equal(1, preview.Ints["_multiplyWithNoise"]);
    }

    [Fact]
    public void PickedTextureIsAppliedAndDeleteRemovesItsFile()
    {
        // Sand is saved with three bands, the two starting bands plus one. The Remove and rename
        // that follow change only the editor, not the file.
        Do("click Texture Editor", "click Colorinos/Add", "set Texture Name = Sand", "click Save", "click Colorinos/Remove", "set Texture Name = Other");
        Restart();

        Do("click Texture Editor", "click Load", "click Sand");
        Assert.Equal(3, UIManager.TextureEditorUI.TextureColorFields.ItemList.Count);
        Assert.Equal("Sand", UIManager.TextureEditorUI.TextureName);
        Assert.Null(UIManager.TextureLoader.parent);

        // The 🗑️ button deletes Sand.json and removes Sand's entry from the loader.
        Do("click Load", "click 🗑️");
        Assert.False(File.Exists(Path.Combine(DataPath, "Textures", "Sand.json")));
        Assert.DoesNotContain("\"Sand\"", Player.Do("tree"));
    }

    [Fact]
    public void BandMinCannotPassItsNeighbours()
    {
        Do("click Texture Editor", "set Colorinos/Color Min Value = 0.5", "set Colorinos/Color Min Value#2 = 0.05");
        // After both edits each band's min is 0.1, so neither the first band's 0.5 nor the second
        // band's 0.05 is kept.
        Assert.Equal(0.1f, Band(0).MinValue);
        Assert.Equal(0.1f, Band(1).MinValue);

        Do("set Colorinos/Color Min Value#2 = 0.9", "set Colorinos/Color Min Value = 0.5");
        // With the second band's min at 0.9, the first band can keep 0.5.
        Assert.Equal(0.5f, Band(0).MinValue);
    }
}
