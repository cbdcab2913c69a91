/*
 * Keeps the settings, filters and result in native arrays for the jobs. OnNoiseUpdate rebuilds the
 * filter array on every call but the result array only when UpdateResultsArray reports a change;
 * Compute runs one job over every result index, and GetResult copies the native result into the
 * base class's managed array.
 */
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

/// <summary>
/// Computes the noise on the CPU through the jobs: ComputeNoiseBurstJob when Optimized, else
/// ComputeNoiseJob; scheduled in parallel when ComputeParallel, else run serially.
/// </summary>
public class ComputeCPUNoiseData : ComputeNoiseBase
{
    NoiseDataS _noiseData;
    NativeArray<NoiseFilterS> _noiseFilters;
    NativeArray<float> _noiseResult;

    public bool UseUnityNoise { get; set; }

    public ComputeCPUNoiseData(NoiseDataContainer ndc, bool optimized = true) : base(ndc, optimized)
    {
        OnNoiseUpdate(ndc);
    }

    public override void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        _noiseData = ndc.Data;
        // Scale becomes scale times (resolution, 1): resolution 256x256x1 with scale 1 gives (256,
        // 256, 1, 1).
        _noiseData.Scale *= new float4(_noiseData.Resolution, 1);

        // Rebuilt on every call, and the benchmark calls this every frame, so the old array is
        // freed first.
        if (_noiseFilters.IsCreated) _noiseFilters.Dispose();
        // Warp filters first, as MainNoiseComputerGPU uploads them.
        _noiseFilters = new NativeArray<NoiseFilterS>(ndc.DWFilters.Concat(ndc.NoiseFilters).ToArray(), Allocator.Persistent);

        if (UpdateResultsArray(ndc))
        {
            if (_noiseResult.IsCreated) _noiseResult.Dispose();
            _noiseResult = new NativeArray<float>(_result.Length, Allocator.Persistent);
        }
    }

    public override void Compute()
    {
        if (Optimized)
        {
            Run(new ComputeNoiseBurstJob { NoiseData = _noiseData, NoiseFilters = _noiseFilters, NoiseResult = _noiseResult, UseUnityNoise = UseUnityNoise });
        }
        else
        {
            Run(new ComputeNoiseJob { NoiseData = _noiseData, NoiseFilters = _noiseFilters, NoiseResult = _noiseResult, UseUnityNoise = UseUnityNoise });
        }
    }

    void Run<T>(T job) where T : struct, IJobFor
    {
        if (ComputeParallel)
        {
            // 64 indices per batch; Complete blocks until every batch ends, so GetResult reads
            // finished values.
            job.ScheduleParallel(_noiseResult.Length, 64, default).Complete();
        }
        else
        {
            job.Run(_noiseResult.Length);
        }
    }

    public override float[] GetResult()
    {
        _noiseResult.CopyTo(_result);
        return _result;
    }

    public override void Dispose()
    {
        if (_noiseFilters.IsCreated) _noiseFilters.Dispose();
        if (_noiseResult.IsCreated) _noiseResult.Dispose();
    }
}
