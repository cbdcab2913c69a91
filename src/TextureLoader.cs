/*
 * Shows a pop-up list of saved TextureData, read once from SaveLoadSystem into TextureDataDict,
 * which the texture editor also updates on save. Each row's name button hands the entry to
 * UIManager.TextureEditorUI and closes the pop-up. Its delete button removes the entry from the
 * dictionary, from disk and from the list. Target must be set before Show, Hide or Toggle, since
 * all of them use it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

[UxmlElement]
public partial class TextureLoader : VisualElement, IToggleable
{
    VisualElement _target;

    public VisualElement Target
    {
        get => _target;
        set => _target = value;
    }
    public bool Visible { get; set; }

    ScrollView _textureListField;
    public Dictionary<string, TextureData> TextureDataDict { get; private set; }

    public TextureLoader()
    {
        AddToClassList("center-screen");
        TextureDataDict = SaveLoadSystem.LoadAllTextureData();
        BuildUI();
        BuildList();
    }
    void BuildList()
    {
        _textureListField.Clear();
        // Clearing first keeps rebuilds from doubling rows; the SortedSet lists the names in
        // sorted order.
        var sortedDictKeys = new System.Collections.Generic.SortedSet<string>(TextureDataDict.Keys);

        foreach (var key in sortedDictKeys)
        {
            var buttonElem = BuildTextButton(TextureDataDict[key]);
            _textureListField.Add(buttonElem);
        }
    }

    VisualElement BuildTextButton(TextureData txd, bool notDefault = true)
    {
        VisualElement ldElement = new();
        ldElement.AddToClassList("horizontal");

        Button nameBtn = new Button(() =>
        {
            SendTextData(txd);
            // Closes by detaching from the parent directly, without Hide, so Visible is not reset
            // here.
            parent.Remove(this);
        })
        {
            text = txd.Name
        };
        nameBtn.AddToClassList("w-max");
        nameBtn.AddToClassList("grow");
        ldElement.Add(nameBtn);

        Button deleteBtn = new Button(() =>
        {
            TextureDataDict.Remove(txd.Name);
            SaveLoadSystem.DeleteTextureDataFile(txd.Name);
            // Only this row is removed; the list is not rebuilt.
            _textureListField.Remove(ldElement);
        })
        {
            text = "🗑️",
        };

        // Disables deletion when notDefault is false; the row's name button stays usable.
        deleteBtn.SetEnabled(notDefault);
        deleteBtn.AddToClassList("close-button");
        ldElement.Add(deleteBtn);
        return ldElement;
    }

    /// <summary>
    /// Hands the picked texture to the texture editor.
    /// </summary>
    void SendTextData(TextureData txd)
    {
        UIManager.TextureEditorUI.SetTextureData(txd);
    }

    void BuildUI()
    {
        VisualElement titleBar = new VisualElement();
        titleBar.AddToClassList("title");
        titleBar.AddToClassList("horizontal");
        
        Label titleL = new Label("Load Noises");
        titleL.AddToClassList("grow");

        Button closeButton = new Button(() => parent.Remove(this))
        {
            text = "✖",
        };
        closeButton.AddToClassList("close-button");

        
        titleBar.Add(titleL);
        titleBar.Add(closeButton);

        Add(titleBar);

        // Scroll View
        _textureListField = new ScrollView();
        _textureListField.AddToClassList("grow");
        Add(_textureListField);
    }
    
    public void Show()
    {
        // Textures saved since the last opening are listed too.
        BuildList();
        if (!_target.Contains(this))
        {
            _target.Add(this);
        }
        Visible = true;
    }

    public void Hide()
    {
        if (_target.Contains(this))
        {
            _target.Remove(this);
        }
        Visible = false;
    }

    public bool Toggle()
    {
        // Visible is read back from whether the loader is in the target, because the name and
        // close buttons remove it without going through Hide.
        Visible = _target.Contains(this);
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
