// Stand-in for NGUI's input controls and layout (UIToggle, UIInput, UISlider, UIGrid, UICenterOnChild):
// a changed value runs the control's onChange EventDelegates; the grid lays its children out in a row of cells.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;                 // the toggle whose onChange is running
    static readonly List<UIToggle> all = new List<UIToggle>();

    public int group;                               // toggles of one non-zero group are exclusive
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool state;

    public bool value
    {
        get { return state; }
        set
        {
            if (state == value) return;
            if (value && group != 0)
                foreach (UIToggle t in all.ToArray())
                    if (t != this && t != null && t.group == group && t.state) t.value = false;
            state = value;
            UIToggle prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    void Awake() { if (!all.Contains(this)) all.Add(this); }
    void OnDestroy() { all.Remove(this); }
}

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { value = value ?? ""; if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
    }
}

public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { value = Mathf.Clamp01(value); if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
    }
}

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();
    const float cellWidth = 200f;                   // NGUI's default cell; no caller changes the arrangement

    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    // The active children to lay out, in layout order.
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf) list.Add(t);
        }
        if (onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public void AddChild(Transform t)
    {
        if (t == null) return;
        t.parent = transform;
        ResetPosition(GetChildList());
    }

    public void Reposition()
    {
        ResetPosition(GetChildList());
        if (onReposition != null) onReposition();
    }

    // one horizontal row of cells
    void ResetPosition(List<Transform> list)
    {
        for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(cellWidth * i, 0f, list[i].localPosition.z);
    }
}

// Centers a scroll view on a child; here it records which child is centered.
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject;

    public void CenterOn(Transform target) { centeredObject = target != null ? target.gameObject : null; }
}
