/*
 * Four sliders, each from 0 to 1, feed one Color: any slider change rebuilds the colour from all
 * four and assigns value, which raises OnValueChanged only when the colour differs.
 * SetValueWithoutNotify updates the stored colour and the sliders without raising the event or the
 * slider callbacks.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Edits a Color with one slider per channel; a changed colour raises OnValueChanged once.
/// </summary>
[UxmlElement]
public partial class ColorPickerElement : VisualElement
{
    readonly Slider[] _channels;
    Color _value;

    public event Action<Color> OnValueChanged;

    public Color value
    {
        get => _value;
        set
        {
            // An unchanged colour raises nothing, so repeated slider events cause no repeated
            // notification.
            if (_value.Equals(value)) return;
            // Going through SetValueWithoutNotify keeps the sliders in step without their
            // callbacks re-entering this setter.
            SetValueWithoutNotify(new float4(value.r, value.g, value.b, value.a));
            OnValueChanged?.Invoke(_value);
        }
    }

    public ColorPickerElement()
    {
        AddToClassList("color-picker");
        _channels = new Slider[4];
        string[] names = { "R", "G", "B", "A" };
        for (int i = 0; i < 4; i++)
        {
            _channels[i] = new Slider(names[i], 0, 1) { showInputField = true };
            _channels[i].RegisterValueChangedCallback(evt =>
                value = new Color(_channels[0].value, _channels[1].value, _channels[2].value, _channels[3].value));
            Add(_channels[i]);
        }
    }

    public void SetValueWithoutNotify(float4 color)
    {
        _value = new Color(color.x, color.y, color.z, color.w);
        _channels[0].SetValueWithoutNotify(color.x);
        _channels[1].SetValueWithoutNotify(color.y);
        _channels[2].SetValueWithoutNotify(color.z);
        _channels[3].SetValueWithoutNotify(color.w);
    }
}
