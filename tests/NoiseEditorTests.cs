/*
 * Checks that noise editor edits reach the preview material's GPU buffers, and that saved noises
 * come back after a restart. Read copies a whole ComputeBuffer and returns its first element.
 */
using System.IO;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class NoiseEditorTests : PlayerTest
{
    /// <summary>
    /// The buffer needs at least one element, or data[0] throws.
    /// </summary>
    static T Read<T>(ComputeBuffer buffer) where T : struct
    {
        T[] data = new T[buffer.count];
        buffer.GetData(data);
        return data[0];
    }

    [Fact]
    public void EditsReachThePreviewMaterial()
    {
        Material material = Resources.Load<CustomRenderTexture>("Materials/NoisePreviewRT").material;

        // Resolution X set to 0 reads back as 1. The noise filter count is 2, which means one
        // filter was there before the Add, and the DW filter count is 1.
        Do("click Noise Editor", "set Resolution/X = 0", "set Resolution/Y = 64",
            "click Noise Filters/Add", "click Domain Warp Filters/Add", "set Domain Warp Filters/Amplitude = 0.5");

        NoiseDataS data = Read<NoiseDataS>(material.Buffers["_noiseDataBuffer"]);
        Assert.Equal(new uint3(1, 64, 1), data.Resolution);
        Assert.Equal(2u, data.NoiseFiltersCount);
        Assert.Equal(1u, data.DWFiltersCount);
        Assert.Equal(0.5f, Read<NoiseFilterS>(material.Buffers["_dwFilterBuffer"]).Amplitude);
    }

    [Fact]
    public void SavedNoiseIsLoadedAfterRestartAndOtherFilesAreSkipped()
    {
        Do("click Noise Editor", "set Noise Name = Hills", "set Resolution/X = 32", "click Domain Warp Filters/Add", "click Save");
        // One file is not JSON and the other holds only a Name. After the restart only Hills is
        // loaded, so both files are skipped.
        File.WriteAllText(Path.Combine(DataPath, "Noises", "Notes.json"), "not noise settings");
        File.WriteAllText(Path.Combine(DataPath, "Noises", "Texture.json"), "{\"Name\":\"Sand\"}");

        Restart();

        NoiseData hills = Assert.Single(UIManager.Instance.Noises.Values);
        Assert.Equal("Hills", hills.NoiseName);
        NoiseDataContainer ndc = hills.GetNoiseDataStructs();
        Assert.Equal(32u, ndc.Data.Resolution.x);
        Assert.Single(ndc.DWFilters);
    }
}
