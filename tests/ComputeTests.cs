/*
 * Tests the CPU and GPU noise computers and the benchmark panel on top of them. Noise builds a
 * container with one filter, and ComputeOnCpu runs a ComputeCPUNoiseData on it, copies the result
 * and disposes the computer. The CPU tests check that the serial, parallel, plain and optimized
 * paths give equal values, and that the result length follows the used axes of the resolution,
 * also after OnNoiseUpdate. The GPU tests read the buffers and last dispatch that the
 * ComputeShader records. BenchmarkTests drives the same computation through the UI.
 */
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class ComputeTests
{
    /// <summary>
    /// The container's counts match its arrays: one noise filter, and warpFilters copies of that
    /// same filter as DW filters.
    /// </summary>
    static NoiseDataContainer Noise(uint dimensions, uint3 resolution, int warpFilters = 0)
    {
        NoiseFilterS filter = new() { Frequency = 3, Amplitude = 1, Offset = 0.3f };
        return new NoiseDataContainer
        {
            Data = new NoiseDataS { Dimensions = dimensions, Resolution = resolution, Scale = 1, NoiseFiltersCount = 1, DWFiltersCount = (uint)warpFilters },
            NoiseFilters = new[] { filter },
            DWFilters = Enumerable.Repeat(filter, warpFilters).ToArray()
        };
    }

    static float[] ComputeOnCpu(NoiseDataContainer ndc, bool optimized = true, bool parallel = false, bool unityNoise = false)
    {
        ComputeCPUNoiseData computer = new(ndc, optimized) { ComputeParallel = parallel, UseUnityNoise = unityNoise };
        computer.Compute();
        // The result is copied before Dispose, so the test keeps its values whatever Dispose does
        // to the computer's own storage.
        float[] result = (float[])computer.GetResult().Clone();
        computer.Dispose();
        return result;
    }

    [Fact]
    public void CpuValuesAreTheSameSerialAndParallelPlainAndBurst()
    {
        NoiseDataContainer ndc = Noise(2, new uint3(16, 8, 1));
        float[] serial = ComputeOnCpu(ndc, optimized: false);

        // The 16×8 grid gives 128 values, and more than 100 of them must differ, so a constant
        // output cannot pass the equality checks below.
        Assert.True(serial.Distinct().Count() > 100);
        Assert.Equal(serial, ComputeOnCpu(ndc, optimized: true));
        Assert.Equal(serial, ComputeOnCpu(ndc, optimized: false, parallel: true));
        Assert.Equal(serial, ComputeOnCpu(ndc, optimized: true, parallel: true));
        // Unity noise must give other values, so the equalities above really compare the selected
        // noise implementation.
        Assert.NotEqual(serial, ComputeOnCpu(ndc, unityNoise: true));
    }

    [Fact]
    public void WarpFilterChangesTheValues()
    {
        Assert.NotEqual(ComputeOnCpu(Noise(2, new uint3(16, 8, 1))), ComputeOnCpu(Noise(2, new uint3(16, 8, 1), warpFilters: 1)));
    }

    [Theory]
    [InlineData(1u, 8)]
    [InlineData(2u, 8 * 4)]
    [InlineData(3u, 8 * 4 * 2)]
    public void ResultSizeFollowsTheDimensions(uint dimensions, int size)
    {
        float[] result = ComputeOnCpu(Noise(dimensions, new uint3(8, 4, 2)));
        Assert.Equal(size, result.Length);
        // Every axis in use varies: no two grid points share a value.
        Assert.Equal(size, result.Distinct().Count());
    }

    [Fact]
    public void ResultIsResizedWhenTheSameContainerChanges()
    {
        NoiseDataContainer ndc = Noise(2, new uint3(16, 8, 1));
        ComputeCPUNoiseData computer = new(ndc);
        // The resolution is changed in place on the container the computer already holds. The
        // result then has 4×8 = 32 values instead of 16×8 = 128.
        ndc.Data.Resolution = new uint3(4, 8, 1);
        computer.OnNoiseUpdate(ndc);
        computer.Compute();
        Assert.Equal(32, computer.GetResult().Length);
        computer.Dispose();
    }

    [Fact]
    public void GpuUpdateBindsResultsOfTheNoiseSizeAndDispatchesGroupsOf512()
    {
        ComputeGPUNoiseDataNaive computer = new(Noise(2, new uint3(64, 32, 1)));
        computer.Compute();

        ComputeShader shader = Resources.Load<ComputeShader>("ComputeShaders/ComputeNoise");
        int kernel = shader.FindKernel("ComputeNoiseData");
        // A 64×32 noise gives 2048 values, so the bound buffer has 2048 elements, and 2048 / 512 =
        // 4 thread groups are dispatched in x.
        Assert.Equal(2048, shader.Buffers[(kernel, "_result")].count);
        Assert.Equal((kernel, 4, 1, 1), shader.LastDispatch);
        Assert.Equal(2048, computer.GetResult().Length);
        computer.Dispose();
    }

    [Fact]
    public void SwitchingDimensionsPicksAnotherKernel()
    {
        MainNoiseComputerGPU computer = new();
        ComputeShader shader = Resources.Load<ComputeShader>("ComputeShaders/ComputeNoiseOpt");

        computer.OnNoiseUpdate(Noise(2, new uint3(8, 8, 8)));
        computer.Compute();
        Assert.Equal(shader.FindKernel("ComputeNoiseData2D"), shader.LastDispatch.kernel);

        // With the same 8,8,8 resolution, three dimensions select the 3D kernel, which writes
        // 8×8×8 = 512 values into the computer's own ResultsBuffer.
        computer.OnNoiseUpdate(Noise(3, new uint3(8, 8, 8)));
        computer.Compute();
        int kernel3D = shader.FindKernel("ComputeNoiseData3D");
        Assert.Equal(kernel3D, shader.LastDispatch.kernel);
        Assert.Same(computer.ResultsBuffer, shader.Buffers[(kernel3D, "_result")]);
        Assert.Equal(512, computer.GetResult().Length);
        computer.Dispose();
    }
}

public class BenchmarkTests : PlayerTest
{
    [Fact]
    public void CpuRunFollowsTheNoiseSizeWhenItChangesAndChangesBack()
    {
        // A 16×8 noise gives 16×8 = 128 result values.
        Do("click Noise Editor", "set Resolution/X = 16", "set Resolution/Y = 8", "click Benchmark", "click Start", "");
        Assert.StartsWith("Result: 128 values", LabelText(UIManager.BenchmarkUI, "Result:"));

        // The running benchmark follows the resolution change at once: 4×8 = 32 values.
        Do("set Resolution/X = 4");
        Assert.StartsWith("Result: 32 values", LabelText(UIManager.BenchmarkUI, "Result:"));

        Do("set Resolution/X = 16");
        Assert.StartsWith("Result: 128 values", LabelText(UIManager.BenchmarkUI, "Result:"));
        Assert.StartsWith("Average:", LabelText(UIManager.BenchmarkUI, "Average:"));

        // After Stop, switching to the GPU and starting again gives the same 128 values.
        Do("click Stop", "set Compute on = GPU", "click Start", "");
        Assert.StartsWith("Result: 128 values", LabelText(UIManager.BenchmarkUI, "Result:"));
    }
}
