/*
 * Edits an int4 through a label and four integer inputs, of which only X, Y and Z are editable
 * while W is disabled and shows 1. Typing into an input clamps the number to MinValue..MaxValue,
 * writes it into the matching component and assigns the whole vector through value, which raises a
 * ChangeEvent. Writes through value or SetValueWithoutNotify refresh the inputs silently via
 * UpdateFields, which also forces the stored w to 1.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;

[UxmlElement]
public partial class Int4Field : VisualElement, INotifyValueChanged<int4>
{
    private int4 _value;
    public int4 value
    {
        get => _value;
        set
        {
            // Assigning an equal vector returns early, so no ChangeEvent is sent.
            if (_value.Equals(value)) return;

            // The event is built before _value changes, so it carries both the old and the new
            // vector; the using block returns it to the pool after dispatch.
            using (var evt = ChangeEvent<int4>.GetPooled(_value, value))
            {
                evt.target = this;
                _value = value;
                // UpdateFields overwrites _value.w with 1, so a vector assigned with another w
                // reads back with w = 1 while the event still reports the assigned w.
                UpdateFields();
                SendEvent(evt);
            }
        }
    }

    private string _name = "";
    [UxmlAttribute("Name")]
    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            // Q returns the first Label descendant, which is the element's own label because it is
            // added before the inputs. During construction Name is set before any label exists, so
            // this finds none and the constructor builds the label from Name instead.
            Label label = this.Q<Label>();
            if (label != null)
            {
                label.text = _name;
            }
        }
    }
    public IntegerField X { get; private set; }
    public IntegerField Y { get; private set; }
    public IntegerField Z { get; private set; }
    public IntegerField W { get; private set; }

    /// <summary>
    /// These bounds are applied only in the input callbacks; vectors assigned through value or
    /// SetValueWithoutNotify are not clamped.
    /// </summary>
    public int MinValue = int.MinValue;
    public int MaxValue = int.MaxValue;

    /// <summary>
    /// Creates a new Int4Field with W and X,Y,Z components in separate displays and a label.
    /// </summary>
    public Int4Field()
    {
        AddToClassList("unity-base-field");
        AddToClassList("unity-composite-field");
        AddToClassList("unity-vector3-field");

        Name = "Int4 Field";
        Label label = new Label(Name);
        label.AddToClassList("unity-base-field__label");
        label.AddToClassList("unity-composite-field__label");
        label.AddToClassList("unity-vector3-field__label");
        Add(label);

        var container = new VisualElement();
        container.AddToClassList("unity-base-field__input");
        container.AddToClassList("unity-composite-field__input");
        container.AddToClassList("unity-vector3-field__input");

        X = CreateField("X", 0);
        Y = CreateField("Y", 1);
        Z = CreateField("Z", 2);
        W = CreateField("W", 3);
        W.value = 1;
        W.SetEnabled(false);

        container.Add(X);
        container.Add(Y);
        container.Add(Z);
        container.Add(W);

        Add(container);
    }

    /// <summary>
    /// Build a new Int4Field with W and X,Y,Z components in separate displays and a label.
    /// </summary>
    public Int4Field(string name)
    {
        AddToClassList("unity-base-field");
        AddToClassList("unity-composite-field");
        AddToClassList("unity-vector3-field");

        Name = name;
        Label label = new Label(Name);
        label.AddToClassList("unity-base-field__label");
        label.AddToClassList("unity-composite-field__label");
        label.AddToClassList("unity-vector3-field__label");
        Add(label);

        var container = new VisualElement();
        container.AddToClassList("unity-base-field__input");
        container.AddToClassList("unity-composite-field__input");
        container.AddToClassList("unity-vector3-field__input");

        X = CreateField("X", 0);
        Y = CreateField("Y", 1);
        Z = CreateField("Z", 2);
        W = CreateField("W", 3);
        W.value = 1;
        W.SetEnabled(false);

        container.Add(X);
        container.Add(Y);
        container.Add(Z);
        container.Add(W);

        Add(container);
    }

    private IntegerField CreateField(string label, int index)
    {
        var field = new IntegerField(label);
        // index picks the component this input writes, and the callback copies the current vector
        // so the other three stay unchanged. Example: with MinValue 0 and MaxValue 10, typing 15
        // into Y shows 10 in Y and assigns (x, 10, z, w).
        field.RegisterValueChangedCallback(evt =>
        {
            int4 newValue = _value;
            int clampedValue = Mathf.Clamp(evt.newValue, MinValue, MaxValue);
            // Writing the clamped number back without notify keeps the input matching the stored
            // value without re-entering this callback.
            field.SetValueWithoutNotify(clampedValue);
            newValue[index] = clampedValue;
            value = newValue;
        });
        return field;
    }

    private void UpdateFields()
    {
        X.SetValueWithoutNotify(_value.x);
        Y.SetValueWithoutNotify(_value.y);
        Z.SetValueWithoutNotify(_value.z);
        _value.w = 1;
    }

    /// <summary>
    /// Stores the vector and refreshes the inputs without a ChangeEvent; w is still forced to 1.
    /// </summary>
    public void SetValueWithoutNotify(int4 newValue)
    {
        _value = newValue;
        UpdateFields();
    }
}
