/*
 * Drives the optimized noise shader on the GPU, choosing one of four kernels by the number of
 * dimensions and keeping all filters in one buffer. OnNoiseUpdate must run before Compute or
 * GetResult, because it picks the kernel and creates the data, filter and results buffers they
 * use. Compute dispatches the chosen kernel over the results, and GetResult copies them back into
 * a reused CPU array. Anything reading ResultsBuffer should subscribe to OnBufferChangedCallback,
 * since the buffer is replaced when its size changes.
 */
using Unity.Mathematics;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Unity.Collections;
using System;

public class MainNoiseComputerGPU
{
    protected NoiseDataContainer _noiseDataContainer;
    protected float[] _result;

    protected readonly ComputeShader _computeNoiseShader;
    private Dictionary<uint, int> _dimToKernelMap;
    protected int _kernelIndex;
    protected ComputeBuffer _noiseDataBuffer;
    protected ComputeBuffer _noiseFilterBuffer;
    public ComputeBuffer ResultsBuffer {  get; private set; }

    public event Action<ComputeBuffer> OnBufferChangedCallback;

    public MainNoiseComputerGPU() 
    {
        _computeNoiseShader = Resources.Load<ComputeShader>("ComputeShaders/ComputeNoiseOpt");
        _dimToKernelMap = new() {
            { 1, _computeNoiseShader.FindKernel("ComputeNoiseData1D") },
            { 2, _computeNoiseShader.FindKernel("ComputeNoiseData2D") },
            { 3, _computeNoiseShader.FindKernel("ComputeNoiseData3D") },
            { 4, _computeNoiseShader.FindKernel("ComputeNoiseData4D") }
        };
    }

    public void Compute()
    {
        // 512 entries per group, rounded up: 1000 results dispatch 2 groups, or 1024 threads,
        // while _size holds the true count.
        int groups = Mathf.CeilToInt(ResultsBuffer.count / 512f);
        _computeNoiseShader.Dispatch(_kernelIndex, groups, 1, 1);
    }

    public float[] GetResult()
    {
        if (_result == null || _result.Length != ResultsBuffer.count)
        {
            _result = new float[ResultsBuffer.count];
        }

        ResultsBuffer.GetData(_result);
        return _result;
    }

    public void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        var nd = ndc.Data;
        nd.Scale *= new float4(nd.Resolution, 1);

        bool resolutionChanged = _noiseDataContainer == null || !(ndc.Data.Dimensions == _noiseDataContainer.Data.Dimensions);

        // The kernel is picked before any binding, because every SetBuffer below binds to it; a
        // Dimensions outside 1 to 4 throws here.
        _kernelIndex = _dimToKernelMap[nd.Dimensions];

        UpdateNoiseDataBuffer(nd);

        uint totalFiltersCount = ndc.Data.NoiseFiltersCount + ndc.Data.DWFiltersCount;
        if (_noiseFilterBuffer == null || _noiseFilterBuffer.count != totalFiltersCount)
        {
            _noiseFilterBuffer?.Dispose();
            _noiseFilterBuffer = new ComputeBuffer(math.max(1, (int)totalFiltersCount), Marshal.SizeOf(typeof(NoiseFilterS)));
        }
        _computeNoiseShader.SetBuffer(_kernelIndex, "_noiseFilterBuffer", _noiseFilterBuffer);

        if (totalFiltersCount > 0)
        {
            // Warp filters come first, then noise filters, the order in which
            // ProcessNoiseData.processNoiseData reads them.
            _noiseFilterBuffer.SetData(ndc.DWFilters.Concat(ndc.NoiseFilters).ToArray());
        }

        // Dimensions 2 with Resolution (64,32,8) gives 2048; any count above 3 still stops at
        // x*y*z.
        uint resultsSize = ndc.Data.Resolution.x;
        if (ndc.Data.Dimensions > 1) resultsSize *= ndc.Data.Resolution.y;
        if (ndc.Data.Dimensions > 2) resultsSize *= ndc.Data.Resolution.z;
        if (ResultsBuffer == null || !ResultsBuffer.IsValid() || resultsSize != ResultsBuffer.count || resolutionChanged)
        {
            UpdateResultsBuffer((int)resultsSize);
        }
    }
    
    /// <summary>
    /// Allocated once for a single struct and rebound on each call, as the kernel may differ from
    /// the last call.
    /// </summary>
    protected void UpdateNoiseDataBuffer(NoiseDataS nd)
    {
        if (_noiseDataBuffer == null)
        {
            _noiseDataBuffer = new ComputeBuffer(1, Marshal.SizeOf(typeof(NoiseDataS)));
        }
        _computeNoiseShader.SetBuffer(_kernelIndex, "_noiseDataBuffer", _noiseDataBuffer);
        _noiseDataBuffer.SetData(new NoiseDataS[] { nd });
    }

    protected void UpdateResultsBuffer(int count)
    {
        // The old buffer is released before its replacement is made, and subscribers receive the
        // new one so they can rebind it.
        ResultsBuffer?.Dispose();
        ResultsBuffer = new ComputeBuffer(count, Marshal.SizeOf(typeof(float)));
        _computeNoiseShader.SetBuffer(_kernelIndex, "_result", ResultsBuffer);
        _computeNoiseShader.SetInt("_size", ResultsBuffer.count);
        OnBufferChangedCallback?.Invoke(ResultsBuffer);
    }

    public void Dispose()
    {
        ResultsBuffer?.Dispose();
        ResultsBuffer = null;
        _noiseDataBuffer?.Dispose();
        _noiseDataBuffer = null;
        _noiseFilterBuffer?.Dispose();
        _noiseFilterBuffer = null;
    }
}
