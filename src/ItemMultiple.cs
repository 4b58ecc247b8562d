/*
 * Shows a stack's count by enabling child objects whose names are integers. It greedily picks the
 * largest piece that still fits the remaining count, and Update redraws the pieces whenever the
 * count changes.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemMultiple : Item
{
    /// <summary>
    /// Starts at -1 so the first Update always sees a change and redraws.
    /// </summary>
    int shownCount = -1;
    override public void SetActive(bool on)
    {
        base.SetActive(on);
        if (on) UpdateVisual();
    }

    override public void Start()
    {
        base.Start();
        UpdateVisual();
    }

    override public void Update()
    {
        if (count != shownCount)
        {
            shownCount = count;
            UpdateVisual();
        }
    }

    public virtual void UpdateVisual()
    {
        // A zero or negative count is drawn as if it were 4.
        if (shownCount <= 0) shownCount = 4;
        int shownTotal = 0;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        // Example: children named 1, 2 and 5 with count 8 show 5 (3 left), then 2 (1 left), then
        // 1. Only inactive children are considered, so each piece is used at most once. Children
        // without numeric names stay hidden.
        while (true)
        {
            Transform bestTransform = null;
            int bestVal = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    int childVal = 0;
                    if (int.TryParse(child.name, out childVal) && childVal > bestVal && shownCount - shownTotal >= childVal)
                    {
                        bestTransform = child;
                        bestVal = childVal;
                    }
                }
            }
            if (bestTransform)
            {
                bestTransform.gameObject.SetActive(true);
                shownTotal += bestVal;
            }
            if (!bestTransform) break;
        }
    }
}
