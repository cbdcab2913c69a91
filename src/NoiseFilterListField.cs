/*
 * Lists the noise filters of one NoiseData, building its UI from the given list and marking that
 * NoiseData dirty after every change, including each added filter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

[UxmlElement]
public partial class NoiseFilterListField : CustomListField<NoiseFilter>
{
    public NoiseData NoiseData;

    public NoiseFilterListField()
    {
        Debug.LogWarning("Never call this");
    }
    public NoiseFilterListField(NoiseData nd, List<NoiseFilter> nfs)
    {
        NoiseData = nd;
        ItemList = nfs;
        BuildUI();

        // Runs once after building, so the initial list also marks the data dirty.
        OnValueChanged();
    }

    protected override void AddItem()
    {
        ItemList.Add(new NoiseFilter(NoiseData));
        OnValueChanged();
    }

    protected override void OnValueChanged()
    {
        base.OnValueChanged();
        NoiseData.MarkDirty(false);
    }
}
