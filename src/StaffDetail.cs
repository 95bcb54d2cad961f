/*
 * Fills two labels: a title that is replaced and a name list that grows.
 */
using UnityEngine;

public class StaffDetail : MonoBehaviour
{
    public UILabel LabelTitle;
    public UILabel LabelName;

    public void SetLabelTitle(string title)
    {
        if (LabelTitle == null)
        {
            return;
        }
        LabelTitle.text = title;
    }
    public void AddLabelName(string name)
    {
        if (LabelName == null)
        {
            return;
        }
        // Appends rather than replaces, so each name sits on its own line with a trailing newline;
        // a missing label is skipped.
        LabelName.text = LabelName.text + name + "\n";
    }
}
