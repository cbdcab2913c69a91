using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Computes the noise with a compute shader from Resources; subclasses pick the kernel and upload
/// the filters. The results stay on the GPU in ResultsBuffer until GetResult reads them back.
/// </summary>
public abstract class ComputeGPUNoiseBase : ComputeNoiseBase
{
    protected readonly ComputeShader _computeNoiseShader;
    protected int _kernelIndex;
    protected ComputeBuffer _noiseDataBuffer;
    protected ComputeBuffer _noiseFilterBuffer;
    public ComputeBuffer ResultsBuffer { get; private set; }

    public ComputeGPUNoiseBase(string shaderPath, NoiseDataContainer ndc, bool optimized) : base(ndc, optimized)
    {
        _computeNoiseShader = Resources.Load<ComputeShader>(shaderPath);
    }

    public ComputeGPUNoiseBase(string shaderPath, NoiseDataContainer ndc, NoiseToMaterial ntm, bool optimized) : base(ndc, ntm, optimized)
    {
        _computeNoiseShader = Resources.Load<ComputeShader>(shaderPath);
    }

    public override void Compute()
    {
        // Whole groups of 512 threads, as in MainNoiseComputerGPU; _size lets the kernel skip the rest.
        int groups = Mathf.CeilToInt(ResultsBuffer.count / 512f);
        _computeNoiseShader.Dispatch(_kernelIndex, groups, 1, 1);
    }

    public override float[] GetResult()
    {
        ResultsBuffer.GetData(_result);
        return _result;
    }

    protected void UpdateNoiseDataBuffer(NoiseDataS nd)
    {
        // Created once and reused; one element holds the whole settings struct.
        _noiseDataBuffer ??= new ComputeBuffer(1, Marshal.SizeOf(typeof(NoiseDataS)));
        _computeNoiseShader.SetBuffer(_kernelIndex, "_noiseDataBuffer", _noiseDataBuffer);
        _noiseDataBuffer.SetData(new NoiseDataS[] { nd });
    }

    /// <summary>
    /// A new buffer the size of the result array, bound to the kernel and handed to the material.
    /// </summary>
    protected void UpdateResultsBuffer()
    {
        ResultsBuffer?.Dispose();
        ResultsBuffer = new ComputeBuffer(_result.Length, Marshal.SizeOf(typeof(float)));
        _computeNoiseShader.SetBuffer(_kernelIndex, "_result", ResultsBuffer);
        _computeNoiseShader.SetInt("_size", ResultsBuffer.count);
        _noiseReceiver?.SetResultBuffer(ResultsBuffer);
    }

    public override void Dispose()
    {
        ResultsBuffer?.Dispose();
        ResultsBuffer = null;
        _noiseDataBuffer?.Dispose();
        _noiseDataBuffer = null;
        _noiseFilterBuffer?.Dispose();
        _noiseFilterBuffer = null;
    }
}
