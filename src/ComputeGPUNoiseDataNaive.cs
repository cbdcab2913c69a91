/*
 * Runs the noise on the GPU through the single kernel ComputeNoiseData, with the warp filters in a
 * buffer apart from the noise filters. Each constructor finds the kernel and then calls
 * OnNoiseUpdate, so the buffers exist before any dispatch. Later setting changes go through
 * OnNoiseUpdate again, which uploads scaled settings, sizes and fills both filter buffers, and
 * rebuilds the results when the grid changes. It then passes the unscaled settings on to the
 * receiver.
 */
using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst;
using System.Runtime.InteropServices;

public class ComputeGPUNoiseDataNaive : ComputeGPUNoiseBase
{
    private ComputeBuffer _dwFilterBuffer = null;

    public ComputeGPUNoiseDataNaive(NoiseDataContainer ndc, bool optimized = true) : base("ComputeShaders/ComputeNoise", ndc, optimized)
    {
        _kernelIndex = _computeNoiseShader.FindKernel("ComputeNoiseData");
        OnNoiseUpdate(ndc);
    }
    public ComputeGPUNoiseDataNaive(NoiseDataContainer ndc, NoiseToMaterial ntm, bool optimized = true) : base("ComputeShaders/ComputeNoise", ndc, ntm, optimized)
    {
        _kernelIndex = _computeNoiseShader.FindKernel("ComputeNoiseData");
        OnNoiseUpdate(ndc);
    }
    public override void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        var nd = ndc.Data;
        // Only the copy is scaled, not the container: Resolution (64,32,1) with Scale (2,2,1,1)
        // sends (128,64,1,1) to the GPU, while ndc.Data keeps (2,2,1,1).
        nd.Scale *= new float4(nd.Resolution, 1);
        UpdateNoiseDataBuffer(nd);
        
        if (_noiseFilterBuffer == null || _noiseFilterBuffer.count != nd.NoiseFiltersCount)
        {
            _noiseFilterBuffer?.Dispose();
            // At least one element, as a ComputeBuffer cannot have a count of zero; with no
            // filters the buffer stays bound but is not filled.
            _noiseFilterBuffer = new ComputeBuffer(math.max(1, (int)nd.NoiseFiltersCount), Marshal.SizeOf(typeof(NoiseFilterS)));
        }
        _computeNoiseShader.SetBuffer(_kernelIndex, "_noiseFilterBuffer", _noiseFilterBuffer);

        if (nd.NoiseFiltersCount > 0)
        {
            _noiseFilterBuffer.SetData(ndc.NoiseFilters);
        }

        if (_dwFilterBuffer == null || _dwFilterBuffer.count != nd.DWFiltersCount)
        {
            _dwFilterBuffer?.Dispose();
            _dwFilterBuffer = new ComputeBuffer(math.max(1, (int)nd.DWFiltersCount), Marshal.SizeOf(typeof(NoiseFilterS)));
            _computeNoiseShader.SetBuffer(_kernelIndex, "_dwFilterBuffer", _dwFilterBuffer);
        }

        if (nd.DWFiltersCount > 0)
        {
            _dwFilterBuffer.SetData(ndc.DWFilters);
        }
        
        bool newResultArray = UpdateResultsArray(ndc);

        if (ResultsBuffer == null || newResultArray)
        {
            UpdateResultsBuffer();
        }

        _noiseReceiver?.OnNoiseUpdate(ndc.Data);
    }

    public override void Dispose()
    {
        base.Dispose();

        _dwFilterBuffer?.Dispose();
        _dwFilterBuffer = null;
    }
}
