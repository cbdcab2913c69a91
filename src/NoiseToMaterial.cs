using UnityEngine;

/// <summary>
/// Sits on the benchmark quad and puts the GPU noise on its material: the resolution, and the
/// results buffer each time it is replaced, as TexturePreview does for its own material.
/// </summary>
public class NoiseToMaterial : MonoBehaviour
{
    Material Material => GetComponent<Renderer>().material;

    public void OnNoiseUpdate(NoiseDataS nd)
    {
        Material.SetInt("resX", (int)nd.Resolution.x);
        Material.SetInt("resY", (int)nd.Resolution.y);
    }

    public void SetResultBuffer(ComputeBuffer resultsBuffer)
    {
        Material.SetBuffer("_result", resultsBuffer);
    }
}
