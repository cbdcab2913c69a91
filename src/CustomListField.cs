using System.Collections.Generic;
using UnityEngine.UIElements;

/// <summary>
/// A foldout listing ItemList, each item with a remove button, and an add button below; subclasses
/// make the new items.
/// </summary>
public abstract partial class CustomListField<T> : Foldout where T : VisualElement
{
    public List<T> ItemList { get; set; } = new();
    VisualElement _itemsContainer;

    protected void BuildUI()
    {
        AddToClassList("list-field");
        _itemsContainer = new VisualElement();
        Add(_itemsContainer);

        Button addButton = new Button(AddItem) { text = "Add" };
        addButton.AddToClassList("dark");
        Add(addButton);
    }

    protected abstract void AddItem();

    /// <summary>
    /// Redraws the items from ItemList.
    /// </summary>
    protected virtual void OnValueChanged()
    {
        _itemsContainer.Clear();
        foreach (T item in ItemList)
        {
            VisualElement row = new();
            row.AddToClassList("horizontal");
            item.AddToClassList("grow");
            row.Add(item);

            Button removeButton = new Button(() =>
            {
                ItemList.Remove(item);
                OnValueChanged();
            })
            { text = "Remove" };
            removeButton.AddToClassList("close-button");
            row.Add(removeButton);

            _itemsContainer.Add(row);
        }
    }
}
