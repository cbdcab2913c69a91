/*
 * Edits one color band made of a color, a minimum value and two gradient percentages, each backed
 * by its own control. The public properties read and write those controls directly, so BuildUI
 * must create them before anything else; every constructor calls it first and then loads an
 * initial struct silently. Moving any slider or picking a color raises OnValueChanged with the
 * current struct. Show, Hide and Toggle switch the element's display and track it in Visible.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;

[UxmlElement]
public partial class TextureColorField : VisualElement, INotifyValueChanged<TextureColorStruct>, IToggleable
{
    private Slider _minValueSlider;
    private Slider _gradientTopSlider;
    private Slider _gradientBotSlider;
    private ColorPickerElement _colorPicker;


    /// <summary>
    /// The getter and GetStruct build the same struct from the live controls; the setter loads the
    /// controls silently and then raises OnValueChanged once.
    /// </summary>
    public TextureColorStruct value
    {
        get
        {
            return new()
            {
                MinValue = MinValue,
                GradientTop = GradientTop,
                GradientBot = GradientBot,
                Color = new float4(Color.r, Color.g, Color.b, Color.a)
            };
        }
        set
        {
            SetValueWithoutNotify(value);
            OnValueChanged?.Invoke(GetStruct());
        }
    }
    public event Action<TextureColorStruct> OnValueChanged;

    //Min Stuff
    public float MaxMinValue
    {
        get
        {
            return _minValueSlider.highValue;
        }

        set
        {
            _minValueSlider.highValue = value;
        }
    }

    public float MinMinValue
    {
        get
        {
            return _minValueSlider.lowValue;
        }

        set
        {
            _minValueSlider.lowValue = value;
        }
    }

    public float MinValue 
    {
        get
        {
            return _minValueSlider.value;
        }
        private set
        {
            // Clamps to the current slider bounds: with bounds 0.2..0.5, a value of 0.7 is stored
            // as 0.5.
            _minValueSlider.value = Mathf.Clamp(value, MinMinValue, MaxMinValue);
        }
    }

    //Gradient Stuff
    public float GradientTop
    {
        get
        {
            return _gradientTopSlider.value;
        }
        private set
        {
            // Gradient percentages are limited to 0..1, matching the slider ranges.
            _gradientTopSlider.value = Mathf.Clamp(value, 0, 1);
        }
    }
    public float GradientBot
    {
        get
        {
            return _gradientBotSlider.value;
        }
        private set
        {
            _gradientBotSlider.value = Mathf.Clamp(value, 0, 1);
        }
    }

    public Color Color
    {
        get
        {
            return _colorPicker.value;
        }
        set
        {
            _colorPicker.value = value;
        }
    }

    //IToggleable
    public VisualElement Target { get; set; }
    /// <summary>
    /// Visible starts false while display keeps its default, so the first Toggle calls Show and
    /// returns true.
    /// </summary>
    public bool Visible { get; set; } = false;

    /// <summary>
    /// DO NOT USE; FOR UXML AUTOMATION
    /// </summary>
    public TextureColorField()
    {
        // Starts with a random hue at full saturation and brightness, and with a zero minimum and
        // zero gradients.
        TextureColorStruct thestruct = new()
        {
            MinValue = 0,
            GradientTop = 0,
            GradientBot = 0,
            Color = (Vector4)Color.HSVToRGB(UnityEngine.Random.Range(0.0f, 1.0f), 1, 1)
        };

        BuildUI();
        SetValueWithoutNotify(thestruct);
    }

    public TextureColorField(float minValue)
    {
        TextureColorStruct thestruct = new()
        {
            MinValue = minValue,
            GradientTop = 0,
            GradientBot = 0,
            Color = (Vector4)Color.HSVToRGB(UnityEngine.Random.Range(0.0f, 1.0f), 1, 1)
        };

        BuildUI();
        SetValueWithoutNotify(thestruct);
    }

    public TextureColorField(TextureColorStruct initValue)
    {
        BuildUI();
        SetValueWithoutNotify(initValue);
    }

    public TextureColorStruct GetStruct()
    {
        return new TextureColorStruct
        {
            MinValue = MinValue,
            GradientTop = GradientTop,
            GradientBot = GradientBot,
            Color = (Vector4)Color
        };
    }

    private void BuildUI()
    {
        AddToClassList("noise-menu");
        AddToClassList("border");

        _colorPicker = new ColorPickerElement();
        // A picked color is written back through Color, and then the whole struct is reported.
        _colorPicker.OnValueChanged += delegate (Color col) 
        {
            Color = col;
            OnValueChanged?.Invoke(GetStruct());
        };
        Add(_colorPicker);

        // These initial slider values are placeholders; the constructor's SetValueWithoutNotify
        // replaces them right after BuildUI.
        _minValueSlider = new Slider("Color Min Value", 0, 1, SliderDirection.Horizontal, 0)
        {
            value = 1,
            showInputField = true
        };
        // Each slider callback reports value, the struct rebuilt from all the controls, not just
        // the changed slider.
        _minValueSlider.RegisterValueChangedCallback(evt => OnValueChanged?.Invoke(value));
        Add(_minValueSlider);

        _gradientTopSlider = new Slider("Gradient % at upper value", 0, 1, SliderDirection.Horizontal, 0)
        {
            value = 0,
            showInputField = true
        };
        _gradientTopSlider.RegisterValueChangedCallback(evt => OnValueChanged?.Invoke(value));
        Add(_gradientTopSlider);

        _gradientBotSlider = new Slider("Gradient % at lower value", 0, 1, SliderDirection.Horizontal, 0)
        {
            value = 0,
            showInputField = true
        };
        _gradientBotSlider.RegisterValueChangedCallback(evt => OnValueChanged?.Invoke(value));
        Add(_gradientBotSlider);
    }

    /// <summary>
    /// Loads all four controls without their change callbacks, so OnValueChanged is not raised, and
    /// this path does not go through the MinValue clamp.
    /// </summary>
    public void SetValueWithoutNotify(TextureColorStruct newValue)
    {
        _minValueSlider.SetValueWithoutNotify(newValue.MinValue);
        _gradientTopSlider.SetValueWithoutNotify(newValue.GradientTop);
        _gradientBotSlider.SetValueWithoutNotify(newValue.GradientBot);
        _colorPicker.SetValueWithoutNotify(newValue.Color);
    }

    public void Show()
    {
        style.display = DisplayStyle.Flex;
        Visible = true;
    }
    public void Hide()
    {
        style.display = DisplayStyle.None;
        Visible = false;
    }
    /// <summary>
    /// Returns the visibility after switching.
    /// </summary>
    public bool Toggle()
    {
        if (Visible)
        {
            Hide();
        }
        else
        {
            Show();
        }
        return Visible;
    }
}
