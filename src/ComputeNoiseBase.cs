/*
 * Holds the state the noise computers share: the settings, the CPU result array and an optional
 * receiver. Subclasses supply Compute, OnNoiseUpdate and Dispose, and call UpdateResultsArray from
 * their update so the array length follows the grid. GetResult hands out that same array rather
 * than a copy.
 */
using System;
using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst;

public abstract class ComputeNoiseBase
{
    protected NoiseDataContainer _noiseDataContainer;
    protected float[] _result;
    protected NoiseToMaterial _noiseReceiver;

    /// <summary>
    /// Both constructors set Optimized; neither sets ComputeParallel, so it starts false.
    /// </summary>
    public bool Optimized { get; set; }
    public bool ComputeParallel { get; set; }

    public ComputeNoiseBase(NoiseDataContainer ndc, bool optimized) 
        {  Optimized = optimized; _noiseDataContainer = ndc; }
    public ComputeNoiseBase(NoiseDataContainer ndc, NoiseToMaterial ntm, bool optimized) 
        {  _noiseDataContainer = ndc; _noiseReceiver = ntm; Optimized = optimized; }

    public abstract void Compute();
    public virtual float[] GetResult() { return _result; }
    public abstract void OnNoiseUpdate(NoiseDataContainer ndc);
    public abstract void Dispose();

    /// <summary>
    /// Returns true when a new array was allocated. The comparison is against a copy of the settings
    /// that last sized the array, so a container changed in place still counts as a change.
    /// </summary>
    protected bool UpdateResultsArray(NoiseDataContainer ndc)
    {
        if (_result != null && _noiseDataContainer.Data.Dimensions == ndc.Data.Dimensions
            && _noiseDataContainer.Data.Resolution.Equals(ndc.Data.Resolution))
        {
            return false;
        }

        uint3 resolution = ndc.Data.Resolution;
        switch (ndc.Data.Dimensions)
        {
            // Zero dimensions leaves the array as it was, even if it is null, yet still records
            // the settings and returns true.
            case 0:
                break;
            case 1:
                _result = new float[resolution.x];
                break;
            case 2:
                // Only the axes the dimension count uses are multiplied: Dimensions 2 with
                // Resolution (64,32,8) gives 2048 floats, and any count above 2, 4 included, uses
                // x*y*z.
                _result = new float[resolution.x * resolution.y];
                break;
            default:
                _result = new float[resolution.x * resolution.y * resolution.z];
                break;
        }

        _noiseDataContainer = new NoiseDataContainer { Data = ndc.Data };
        return true;
    }

}
