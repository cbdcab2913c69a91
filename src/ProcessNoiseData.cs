using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst;
using Unity.Jobs;
using StructGen.AutogenerationAttributes;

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
