/*
 * Keeps an ordered list of color bands whose minimum values stay ordered. After every change, each
 * band's min slider is bounded by its neighbors' mins, then the base list refreshes and
 * OnTextureColorChanged is raised. A new list starts with two bands.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

[UxmlElement]
public partial class TextureColorListField : CustomListField<TextureColorField>
{
    public event Action OnTextureColorChanged;
    public TextureColorListField()
    {
        BuildUI();

        AddItem();
        AddItem();
    }


    protected override void OnValueChanged()
    {
        UpdateMinMaxMinValues();
        base.OnValueChanged();
        OnTextureColorChanged?.Invoke();
    }
    protected override void AddItem()
    {
        // New bands start at 0.1 per existing band, so the third band starts at 0.2.
        AddField(new TextureColorField(ItemList.Count * 0.1f));
        OnValueChanged();
    }

    /// <summary>
    /// Replaces the bands with the given ones, as a loaded texture holds them.
    /// </summary>
    public void SetColors(TextureColorStruct[] colors)
    {
        ItemList.Clear();
        foreach (TextureColorStruct color in colors)
        {
            AddField(new TextureColorField(color));
        }
        OnValueChanged();
    }

    void AddField(TextureColorField textureColorField)
    {
        // Any edit in a band reruns the bound recomputation and the notification.
        textureColorField.OnValueChanged += delegate (TextureColorStruct textureColor)
        {
            OnValueChanged();
        };
        ItemList.Add(textureColorField);
    }

    public void UpdateMinMaxMinValues()
    {
        int count = ItemList.Count;
        if (count == 0)
        {
            return;
        }
        ItemList[0].MinMinValue = 0;
        ItemList[count - 1].MaxMinValue = 1;

        // Each band's ceiling is the next band's min and its floor is the previous band's min.
        for (int i = 0; i < count-1; i++)
        {
            // Example: mins 0, 0.1 and 0.2 give min ranges of 0..0.1, 0..0.2 and 0.1..1.
            ItemList[i].MaxMinValue = ItemList[i+1].MinValue;
            ItemList[i+1].MinMinValue = ItemList[i].MinValue;
        }
    }
}
