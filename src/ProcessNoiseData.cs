using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst;
using Unity.Jobs;

public struct ComputeNoiseJob : IJobFor
{
    [ReadOnly] public NoiseDataS NoiseData;
    [ReadOnly] public NativeArray<NoiseFilterS> NoiseFilters;
    [WriteOnly] public NativeArray<float> NoiseResult;
    public bool UseUnityNoise;

    public void Execute(int index)
    {
        // The index is the flat result position; each index writes only its own slot, so parallel
        // scheduling needs no locking.
        NoiseResult[index] = ProcessNoiseData.processNoiseData((uint)index, this.NoiseData, NoiseFilters, UseUnityNoise);
    }
}

/// <summary>
/// Same as ComputeNoiseJob, but compiled with Burst and calling the Burst version of the noise
/// code.
/// </summary>
[BurstCompile]
public struct ComputeNoiseBurstJob : IJobFor
{
    [ReadOnly] public NoiseDataS NoiseData;
    [ReadOnly] public NativeArray<NoiseFilterS> NoiseFilters;
    [WriteOnly] public NativeArray<float> NoiseResult;
    public bool UseUnityNoise;

    public void Execute(int index)
    {
        NoiseResult[index] = ProcessNoiseDataBurst.processNoiseData((uint)index, this.NoiseData, NoiseFilters, UseUnityNoise);
    }
}

/// <summary>
/// The noise rule of the CPU jobs, for one flat result index.
/// </summary>
public static class ProcessNoiseData
{
    /// <summary>
    /// The index gives the grid position, x fastest, then y, then z, on as many axes as the data has
    /// dimensions (w, with no resolution, stays 0), divided by data.Scale, which the callers have
    /// already multiplied by the resolution. The first DWFiltersCount filters warp the position, the
    /// next NoiseFiltersCount filters are summed into the value.
    /// </summary>
    public static float processNoiseData(uint index, NoiseDataS data, NativeArray<NoiseFilterS> filters, bool useUnityNoise)
    {
        float4 position = 0;
        position.x = index % data.Resolution.x / data.Scale.x;
        index /= data.Resolution.x;
        if (data.Dimensions > 1)
        {
            position.y = index % data.Resolution.y / data.Scale.y;
            index /= data.Resolution.y;
        }
        if (data.Dimensions > 2)
        {
            position.z = index % data.Resolution.z / data.Scale.z;
        }

        // Only the axes the data has are warped.
        float4 axes = new float4(1, data.Dimensions > 1 ? 1 : 0, data.Dimensions > 2 ? 1 : 0, data.Dimensions > 3 ? 1 : 0);
        for (int i = 0; i < data.DWFiltersCount; i++)
        {
            NoiseFilterS filter = filters[i];
            float4 sample = position * filter.Frequency + filter.Offset;
            // Each axis is moved by the noise at its own distant offset, so the axes move apart.
            float4 warp = new float4(
                Noise(sample, useUnityNoise),
                Noise(sample + 31.7f, useUnityNoise),
                Noise(sample + 63.1f, useUnityNoise),
                Noise(sample + 97.3f, useUnityNoise));
            position += warp * filter.Amplitude * axes;
        }

        float value = 0;
        for (int i = (int)data.DWFiltersCount; i < data.DWFiltersCount + data.NoiseFiltersCount; i++)
        {
            NoiseFilterS filter = filters[i];
            value += filter.Amplitude * Noise(position * filter.Frequency + filter.Offset, useUnityNoise);
        }
        return value;
    }

    static float Noise(float4 p, bool useUnityNoise)
    {
        return useUnityNoise ? noise.snoise(p) : ValueNoise(p);
    }

    /// <summary>
    /// Value noise in [-1, 1]: a hashed value at each of the 16 corners of the lattice cell around p,
    /// blended with a smoothstep on every axis.
    /// </summary>
    static float ValueNoise(float4 p)
    {
        int x = (int)math.floor(p.x), y = (int)math.floor(p.y), z = (int)math.floor(p.z), w = (int)math.floor(p.w);
        float fx = Smooth(p.x - x), fy = Smooth(p.y - y), fz = Smooth(p.z - z), fw = Smooth(p.w - w);

        float value = 0;
        for (int corner = 0; corner < 16; corner++)
        {
            int dx = corner & 1, dy = (corner >> 1) & 1, dz = (corner >> 2) & 1, dw = corner >> 3;
            float weight = (dx == 1 ? fx : 1 - fx) * (dy == 1 ? fy : 1 - fy) * (dz == 1 ? fz : 1 - fz) * (dw == 1 ? fw : 1 - fw);
            value += weight * Hash(x + dx, y + dy, z + dz, w + dw);
        }
        return value * 2 - 1;
    }

    static float Smooth(float t)
    {
        return t * t * (3 - 2 * t);
    }

    /// <summary>
    /// A value in [0, 1] for one lattice point.
    /// </summary>
    static float Hash(int x, int y, int z, int w)
    {
        uint h = (uint)x * 0x8da6b343u ^ (uint)y * 0xd8163841u ^ (uint)z * 0xcb1ab31fu ^ (uint)w * 0x165667b1u;
        h ^= h >> 13;
        h *= 0x5bd1e995u;
        h ^= h >> 15;
        return (h & 0xffffff) / 16777215f;
    }
}

/// <summary>
/// The Burst-compiled entry to the same noise rule.
/// </summary>
[BurstCompile]
public static class ProcessNoiseDataBurst
{
    [BurstCompile]
    public static float processNoiseData(uint index, NoiseDataS data, NativeArray<NoiseFilterS> filters, bool useUnityNoise)
    {
        return ProcessNoiseData.processNoiseData(index, data, filters, useUnityNoise);
    }
}
