/*
 * Trims every child UILabel and lays the labels out with a UITable on this object, using one pivot
 * for both the table and its cells. The labels and the table are looked up once and reused on
 * later calls.
 */
using UnityEngine;
using System;
public class LabelTrimAligner : MonoBehaviour
{
    private UILabel[] labels;
    private UITable table;
    public void TrimAlign(UIWidget.Pivot pivot = UIWidget.Pivot.Left, Action onReposition = null)
    {
        labels = labels ?? GetComponentsInChildren<UILabel>();
        table = table ?? gameObject.AddOrGetComponent<UITable>();

        if (labels == null) return;

        foreach (var label in labels)
        {
            label.Trim();
        }

        table.pivot = pivot;
        table.cellAlignment = pivot;
        table.repositionNow = true;
        // Each call replaces the table's reposition handler, so only the latest onReposition runs.
        table.onReposition = () =>
        {
            if (onReposition != null)
            {
                onReposition();
            }
        };
    }
}
