// Stands in for Unity's UI Toolkit (UnityEngine.UIElements): the element tree and the controls that
// src/ creates, written from its calls. Nothing is laid out or drawn. A field's changed value raises
// one ChangeEvent to the callbacks registered on that field; SetValueWithoutNotify raises nothing;
// a slider clamps to its range.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UxmlElementAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UxmlAttributeAttribute : Attribute
    {
        /// <summary>
        /// The name argument is dropped here, while in Unity it sets the attribute's name in UXML.
        /// </summary>
        public UxmlAttributeAttribute(string name = null) { }
    }

    public class StyleSheet : ScriptableObject { }

    public enum DisplayStyle { Flex, None }

    public class IStyle
    {
        public DisplayStyle display { get; set; }
    }

    public abstract class EventBase : IDisposable
    {
        public VisualElement target { get; set; }
        public void Dispose() { }
    }

    public class ChangeEvent<T> : EventBase
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }
        /// <summary>
        /// Each call makes a new event and its Dispose does nothing, while Unity takes events from
        /// a pool and returns them to it on Dispose.
        /// </summary>
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) => new() { previousValue = previousValue, newValue = newValue };
    }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is not VisualElement element) return false;
            element.RegisterCallback(callback);
            return true;
        }
    }

    public class VisualElement
    {
        readonly List<VisualElement> _children = new();
        readonly HashSet<string> _classes = new();
        readonly List<Action<EventBase>> _callbacks = new();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public IStyle style { get; } = new();
        public List<StyleSheet> styleSheets { get; } = new();
        public bool enabledSelf { get; private set; } = true;
        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);
        public int childCount => _children.Count;

        public IEnumerable<VisualElement> Children() => _children;

        public void Add(VisualElement child) => Insert(_children.Count, child);

        /// <summary>An element already in the tree is moved: it is taken from its old parent first.</summary>
        public void Insert(int index, VisualElement child)
        {
            child.parent?._children.Remove(child);
            child.parent = this;
            _children.Insert(Math.Min(index, _children.Count), child);
        }

        public void Remove(VisualElement child)
        {
            if (!_children.Remove(child)) throw new ArgumentException("The element is not a child of this one.");
            child.parent = null;
        }

        public void Clear()
        {
            foreach (VisualElement child in _children) child.parent = null;
            _children.Clear();
        }

        /// <summary>True for any descendant, not only direct children; false for the element itself.</summary>
        public bool Contains(VisualElement child)
        {
            for (VisualElement e = child?.parent; e != null; e = e.parent)
                if (e == this) return true;
            return false;
        }

        /// <summary>The first element of type T, this one or below, depth first.</summary>
        public T Q<T>() where T : VisualElement =>
            this as T ?? _children.Select(c => c.Q<T>()).FirstOrDefault(found => found != null);

        public void AddToClassList(string className) => _classes.Add(className);
        public void RemoveFromClassList(string className) => _classes.Remove(className);
        public bool ClassListContains(string className) => _classes.Contains(className);

        public void SetEnabled(bool value) => enabledSelf = value;

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase =>
            _callbacks.Add(evt => { if (evt is TEventType typed) callback(typed); });

        /// <summary>
        /// Only this element's own callbacks run here, at once and in the order they were
        /// registered, with no panel needed. Unity dispatches through the panel the element is
        /// attached to and lets bubbling events such as ChangeEvent reach the callbacks of its
        /// ancestors as well.
        /// </summary>
        public void SendEvent(EventBase e)
        {
            foreach (Action<EventBase> callback in _callbacks.ToList()) callback(e);
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualElement rootVisualElement { get; } = new();
    }

    public class Label : VisualElement
    {
        public string text { get; set; }
        public Label(string text = "") { this.text = text; }
    }

    public class Button : VisualElement
    {
        public string text { get; set; }
        public event Action clicked;

        public Button() { }
        public Button(Action clickEvent) { clicked += clickEvent; }

        /// <summary>What a user's click does: nothing on a disabled button.</summary>
        public void Click()
        {
            if (enabledInHierarchy) clicked?.Invoke();
        }
    }

    public class Image : VisualElement
    {
        public Texture image { get; set; }
    }

    public class ScrollView : VisualElement { }

    public class Foldout : VisualElement
    {
        public string text { get; set; }
    }

    public class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        protected TValueType rawValue;
        public string label { get; set; }

        public BaseField(string label) { this.label = label; }

        public TValueType value
        {
            get => rawValue;
            set
            {
                TValueType previous = rawValue;
                SetValueWithoutNotify(value);
                if (EqualityComparer<TValueType>.Default.Equals(previous, rawValue)) return;
                using ChangeEvent<TValueType> evt = ChangeEvent<TValueType>.GetPooled(previous, rawValue);
                evt.target = this;
                SendEvent(evt);
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => rawValue = newValue;
    }

    public class TextField : BaseField<string>
    {
        public TextField(string label = null) : base(label) { rawValue = ""; }
    }

    public class IntegerField : BaseField<int>
    {
        public IntegerField(string label = null) : base(label) { }
    }

    public class FloatField : BaseField<float>
    {
        public FloatField(string label = null) : base(label) { }
    }

    public class Toggle : BaseField<bool>
    {
        public string text { get; set; }
        public Toggle(string label = null) : base(label) { }
    }

    /// <summary>Takes only one of its choices.</summary>
    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; }

        public DropdownField(string label, List<string> choices, int defaultIndex) : base(label)
        {
            this.choices = choices;
            rawValue = choices[defaultIndex];
        }

        public override void SetValueWithoutNotify(string newValue)
        {
            if (choices.Contains(newValue)) rawValue = newValue;
        }
    }

    public class Vector4Field : BaseField<Vector4>
    {
        readonly FloatField[] _axes;

        public Vector4Field(string label = null) : base(label)
        {
            _axes = new[] { "X", "Y", "Z", "W" }.Select((axisLabel, index) =>
            {
                FloatField axis = new(axisLabel);
                axis.RegisterValueChangedCallback(evt =>
                {
                    float[] changed = Axes(rawValue);
                    changed[index] = evt.newValue;
                    value = new Vector4(changed[0], changed[1], changed[2], changed[3]);
                });
                Add(axis);
                return axis;
            }).ToArray();
        }

        static float[] Axes(Vector4 v) => new[] { v.x, v.y, v.z, v.w };

        public override void SetValueWithoutNotify(Vector4 newValue)
        {
            rawValue = newValue;
            float[] axes = Axes(newValue);
            for (int i = 0; i < 4; i++) _axes[i].SetValueWithoutNotify(axes[i]);
        }
    }

    public enum SliderDirection { Horizontal, Vertical }

    /// <summary>The value is kept inside [lowValue, highValue], also when the range moves.</summary>
    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        TValueType _lowValue, _highValue;

        protected BaseSlider(string label, TValueType start, TValueType end) : base(label)
        {
            _lowValue = start;
            _highValue = end;
            SetValueWithoutNotify(rawValue);
        }

        public bool showInputField { get; set; }

        public TValueType lowValue
        {
            get => _lowValue;
            set { _lowValue = value; SetValueWithoutNotify(rawValue); }
        }

        public TValueType highValue
        {
            get => _highValue;
            set { _highValue = value; SetValueWithoutNotify(rawValue); }
        }

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            bool ascending = _lowValue.CompareTo(_highValue) <= 0;
            TValueType min = ascending ? _lowValue : _highValue, max = ascending ? _highValue : _lowValue;
            rawValue = newValue.CompareTo(min) < 0 ? min : newValue.CompareTo(max) > 0 ? max : newValue;
        }
    }

    public class Slider : BaseSlider<float>
    {
        /// <summary>
        /// The stub ignores direction and pageSize, while in Unity they set the slider's
        /// orientation and how far a click on the track moves it.
        /// </summary>
        public Slider(string label = null, float start = 0, float end = 10, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0)
            : base(label, start, end) { }
    }

    public class SliderInt : BaseSlider<int>
    {
        public SliderInt(string label = null, int start = 0, int end = 10) : base(label, start, end) { }
    }
}
