/*
 * An overlay placed in Target, which its owner must set before Show or Hide. Show rebuilds the
 * list every time, so newly saved or renamed noises appear, and each button passes its NoiseData
 * to the registered getters before hiding. Visible is tracked here rather than read from the tree,
 * and Toggle relies on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Lists the default and the saved noises; picking one hands it to every subscriber and closes.
/// </summary>
[UxmlElement]
public partial class NoiseLoader : VisualElement, IToggleable
{
    public VisualElement Target { get; set; }
    public bool Visible { get; set; }

    /// <summary>
    /// Getters are called in the order they subscribed.
    /// </summary>
    readonly List<INoiseGetter> _subscribers = new();
    ScrollView _noiseListField;

    public NoiseLoader()
    {
        AddToClassList("center-screen");
        BuildUI();
    }

    public void Subscribe(INoiseGetter noiseGetter)
    {
        // A repeated subscription is ignored, so a getter is called once per pick.
        if (!_subscribers.Contains(noiseGetter)) _subscribers.Add(noiseGetter);
    }

    public void Unsubscribe(INoiseGetter noiseGetter)
    {
        _subscribers.Remove(noiseGetter);
    }

    void BuildUI()
    {
        VisualElement titleBar = new VisualElement();
        titleBar.AddToClassList("title");
        titleBar.AddToClassList("horizontal");

        Label titleL = new Label("Load Noises");
        titleL.AddToClassList("grow");
        titleBar.Add(titleL);

        Button closeButton = new Button(Hide) { text = "✖" };
        closeButton.AddToClassList("close-button");
        titleBar.Add(closeButton);
        Add(titleBar);

        _noiseListField = new ScrollView();
        _noiseListField.AddToClassList("grow");
        Add(_noiseListField);
    }

    /// <summary>
    /// The default noise first, then the saved ones by name, as they are now; a saved default is
    /// listed once.
    /// </summary>
    void BuildList()
    {
        _noiseListField.Clear();
        // Ordinal order sorts by character code, so "Zeta" comes before "alpha".
        IEnumerable<NoiseData> saved = UIManager.Instance.Noises.OrderBy(pair => pair.Key, StringComparer.Ordinal).Select(pair => pair.Value);
        // Distinct compares references and keeps the first occurrence, so a saved default stays at
        // the top.
        foreach (NoiseData noiseData in saved.Prepend(UIManager.DefaultNoiseData).Distinct())
        {
            _noiseListField.Add(BuildNoiseButton(noiseData));
        }
    }

    Button BuildNoiseButton(NoiseData noiseData)
    {
        Button nameBtn = new Button(() =>
        {
            // A subscriber may unsubscribe while it gets the noise.
            foreach (INoiseGetter noiseGetter in _subscribers.ToList())
            {
                noiseGetter.GetNoise(noiseData);
            }
            Hide();
        })
        {
            // The name is read when the list is built; rebuilding on each Show picks up a renamed
            // noise.
            text = noiseData.NoiseName
        };
        nameBtn.AddToClassList("w-max");
        return nameBtn;
    }

    public void Show()
    {
        BuildList();
        // The check keeps a second Show from adding the loader twice.
        if (!Target.Contains(this))
        {
            Target.Add(this);
        }
        Visible = true;
    }

    public void Hide()
    {
        if (Target.Contains(this))
        {
            Target.Remove(this);
        }
        Visible = false;
    }

    public bool Toggle()
    {
        if (Visible) Hide(); else Show();
        return Visible;
    }
}
