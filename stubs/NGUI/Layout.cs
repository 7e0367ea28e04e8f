// Stand-in for NGUI's layout and dragging (UIGrid, UIScrollView, UICenterOnChild with the project's custom members, UIWrapContent, UIDragDropItem): positions are set on the transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Lays its children out in cells from its own origin, along x (Horizontal) or down y (Vertical), maxPerLine per line (0: one line).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public Comparison<Transform> onCustomSort;

    /// <summary>The active children in layout order: sibling order (None), by name, by x, by y from the top, or by onCustomSort (Custom).</summary>
    public List<Transform> GetChildList()
    {
        var list = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
        if (sorting == Sorting.Alphabetic) list = list.OrderBy(t => t.name, StringComparer.Ordinal);
        else if (sorting == Sorting.Horizontal) list = list.OrderBy(t => t.localPosition.x);
        else if (sorting == Sorting.Vertical) list = list.OrderByDescending(t => t.localPosition.y);
        else if (sorting == Sorting.Custom && onCustomSort != null) list = list.OrderBy(t => t, Comparer<Transform>.Create(onCustomSort));
        return list.ToList();
    }

    public void Reposition()
    {
        var list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
            bool across = arrangement == Arrangement.Horizontal;
            list[i].localPosition = new Vector3((across ? cell : line) * cellWidth, -(across ? line : cell) * cellHeight, list[i].localPosition.z);
        }
    }

    void Start() { Reposition(); }
}

/// <summary>A scrolled view: moving its transform scrolls the content. The view's centre, in its own space, is its start position minus its position.</summary>
public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;

    void Awake() { mStart = transform.localPosition; }

    /// <summary>Scrolls back to the start.</summary>
    public void ResetPosition() { transform.localPosition = mStart; }

    /// <summary>There is no clip region here to measure the content against, so the view stays where it is.</summary>
    public bool RestrictWithinBounds(bool instant) { return false; }

    internal Vector3 centre { get { return mStart - transform.localPosition; } }
    internal void MoveTo(Vector3 pointInView) { transform.localPosition = mStart - new Vector3(pointInView.x, pointInView.y, 0f); }
}

/// <summary>Scrolls the UIScrollView above it so that one of its children sits in the view's centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public enum Side { Left, Right }

    public Comparison<Transform> onCustomSort;
    GameObject mCentered;

    public GameObject centeredObject { get { return mCentered; } }

    /// <summary>The project's member: puts the children in onCustomSort order (sibling order), the order CenterOnNearby steps through.</summary>
    public void CustomSort()
    {
        if (onCustomSort == null) return;
        var list = transform.Cast<Transform>().OrderBy(t => t, Comparer<Transform>.Create(onCustomSort)).ToList();
        for (int i = 0; i < list.Count; i++) list[i].SetSiblingIndex(i);
    }

    /// <summary>Centres on the active child nearest the view's centre.</summary>
    public void Recenter()
    {
        var view = GetComponentInParent<UIScrollView>();
        var centre = view != null ? view.centre : Vector3.zero;
        var nearest = Children().OrderBy(t => ((Vector2)(InView(view, t) - centre)).sqrMagnitude).FirstOrDefault();
        if (nearest != null) CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        mCentered = target != null ? target.gameObject : null;
        var view = GetComponentInParent<UIScrollView>();
        if (view != null && target != null) view.MoveTo(InView(view, target));
    }

    /// <summary>The project's member: centres on the previous (Left) or next (Right) active child after the centred one, staying at the ends.</summary>
    public void CenterOnNearby(Side side)
    {
        var children = Children();
        int i = mCentered != null ? children.IndexOf(mCentered.transform) : -1;
        if (i < 0) { Recenter(); return; }
        CenterOn(children[Mathf.Clamp(i + (side == Side.Left ? -1 : 1), 0, children.Count - 1)]);
    }

    List<Transform> Children() { return transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList(); }

    static Vector3 InView(UIScrollView view, Transform t) { return view != null ? view.transform.InverseTransformPoint(t.position) : t.localPosition; }
}

/// <summary>Keeps a scrolled row of children itemSize apart. The wrapping of children round the ends while scrolling is not reproduced.</summary>
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    /// <summary>Puts the children in order of their x position (sibling order) and lines them up itemSize apart along x.</summary>
    public void SortBasedOnScrollMovement()
    {
        var list = transform.Cast<Transform>().OrderBy(t => t.localPosition.x).ToList();
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetSiblingIndex(i);
            list[i].localPosition = new Vector3(i * itemSize, 0f, list[i].localPosition.z);
        }
    }
}

/// <summary>An item the player drags (OnDragStart, OnDrag, OnDragEnd messages, see NGUIHost): it follows the touch and on release goes back into its UIGrid, if any.</summary>
public class UIDragDropItem : MonoBehaviour
{
    public bool interactable = true;
    protected Transform mTrans;
    protected Transform mParent;
    protected UICamera.MouseOrTouch mTouch;

    protected virtual void Awake() { mTrans = transform; }

    protected virtual void OnDragStart() { if (interactable && enabled) StartDragging(); }

    public virtual void StartDragging()
    {
        if (!interactable || mTouch != null) return;
        mTouch = UICamera.currentTouch ?? new UICamera.MouseOrTouch();
        mParent = mTrans.parent;
        OnDragDropStart();
    }

    protected virtual void OnDrag(Vector2 delta) { if (interactable && enabled && mTouch != null) OnDragDropMove(delta); }

    /// <summary>Releases the item over the hovered object.</summary>
    protected virtual void OnDragEnd()
    {
        if (!interactable || !enabled) return;
        mTouch = null;
        OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropStart() { }

    /// <summary>Moves by the screen delta, in UI units of the UIRoot above (if any).</summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        var root = GetComponentInParent<UIRoot>();
        float units = root != null ? root.activeHeight / (float)Screen.height : 1f;
        mTrans.localPosition += new Vector3(delta.x * units, delta.y * units, 0f);
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        var grid = mParent != null ? mParent.GetComponent<UIGrid>() : null;
        if (grid != null) grid.Reposition();
    }
}
