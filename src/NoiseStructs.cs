using System;
using System.Runtime.InteropServices;
using Unity.Mathematics;

/// <summary>
/// The noise settings as the compute shaders and the jobs read them; the GPU buffers take its
/// marshalled size, so the fields keep this order.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct NoiseDataS
{
    // 1 to 4
    public uint Dimensions;
    public uint3 Resolution;
    // Divides the grid position; the callers first multiply it by the resolution (w by 1).
    public float4 Scale;
    public uint NoiseFiltersCount;
    public uint DWFiltersCount;
}

/// <summary>
/// One noise layer: it samples the noise at position * Frequency + Offset and weighs it by
/// Amplitude. As a domain-warp filter it moves the position by that much instead.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct NoiseFilterS
{
    public float4 Offset;
    public float Frequency;
    public float Amplitude;
}

[Serializable]
public class NoiseDataContainer
{
    public NoiseDataS Data;
    public NoiseFilterS[] NoiseFilters;
    public NoiseFilterS[] DWFilters;
}
