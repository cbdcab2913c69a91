/*
 * Three fields hold a filter's offset, frequency and amplitude; each change calls MarkDirty(false)
 * on the owning editor, which reads every filter back through GetStruct to build fresh settings.
 */
using UnityEngine.UIElements;

/// <summary>
/// Edits one NoiseFilterS; every edit marks its NoiseData dirty.
/// </summary>
public partial class NoiseFilter : VisualElement
{
    readonly NoiseData _noiseData;
    readonly FloatField _frequency;
    readonly FloatField _amplitude;
    readonly Vector4Field _offset;

    /// <summary>
    /// A new filter starts at frequency 4 and amplitude 1, with a zero offset.
    /// </summary>
    public NoiseFilter(NoiseData nd) : this(nd, new NoiseFilterS { Frequency = 4, Amplitude = 1 }) { }

    public NoiseFilter(NoiseData nd, NoiseFilterS filter)
    {
        _noiseData = nd;
        AddToClassList("noise-menu");
        AddToClassList("border");

        _frequency = new FloatField("Frequency") { value = filter.Frequency };
        _amplitude = new FloatField("Amplitude") { value = filter.Amplitude };
        _offset = new Vector4Field("Offset") { value = filter.Offset };

        _frequency.RegisterValueChangedCallback(evt => _noiseData.MarkDirty(false));
        _amplitude.RegisterValueChangedCallback(evt => _noiseData.MarkDirty(false));
        _offset.RegisterValueChangedCallback(evt => _noiseData.MarkDirty(false));

        Add(_frequency);
        Add(_amplitude);
        Add(_offset);
    }

    /// <summary>
    /// Builds a new struct on each call from the fields' current values.
    /// </summary>
    public NoiseFilterS GetStruct()
    {
        return new NoiseFilterS
        {
            Offset = _offset.value,
            Frequency = _frequency.value,
            Amplitude = _amplitude.value
        };
    }
}
