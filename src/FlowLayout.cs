using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

// Base class for 2D layouts, with vertical and horizontal
//  alignment. You will need to manage size, changing alignment
//  and refreshing layout yourself, or simply a setup that is
//  fixed in size
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public abstract class FlowLayout : UIBehaviour, ILayoutGroup, ILayoutController, ICanvasElement {

    protected override void OnEnable()
    {
        base.OnEnable();
        // Enabling lays out at once so children placed while disabled are positioned without
        // waiting for a canvas rebuild.
        RefreshLayout();
    }

    // Enum for defining the alignment
    public enum AlignmentType {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    };
    // enum for alignment
    [FormerlySerializedAs("alignment")]
    [SerializeField]
    AlignmentType m_alignment = AlignmentType.MiddleCenter;

    // Spacing for the layout
    public float spacing;
    [System.Serializable]
    public struct Padding {
        public float left;
        public float right;
        public float top;
        public float bottom;
    };
    // the padding
    public Padding padding;

    // Should this layout resize to fit the size?
    public bool autoResize;

    /// <summary>
    /// Setting the alignment re-lays out immediately but never resizes, even when autoResize is on.
    /// </summary>
    public AlignmentType alignment {
        get { return m_alignment; }
        set { 
            m_alignment = value;
            UpdateLayout();
        }
    }

    /// <summary>
    /// Each helper tests one row or column of the nine cells, so exactly one of left/center/right
    /// and one of top/middle/bottom is true.
    /// </summary>
    protected bool isLeft {
        get { return alignment == AlignmentType.TopLeft || alignment == AlignmentType.MiddleLeft || alignment == AlignmentType.BottomLeft; }
    }
    protected bool isCenter {
        get { return alignment == AlignmentType.TopCenter || alignment == AlignmentType.MiddleCenter || alignment == AlignmentType.BottomCenter; }
    }
    protected bool isRight {
        get { return alignment == AlignmentType.TopRight || alignment == AlignmentType.MiddleRight || alignment == AlignmentType.BottomRight; }
    }
    protected bool isTop {
        get { return alignment == AlignmentType.TopLeft || alignment == AlignmentType.TopCenter || alignment == AlignmentType.TopRight; }
    }
    protected bool isMiddle {
        get { return alignment == AlignmentType.MiddleLeft || alignment == AlignmentType.MiddleCenter || alignment == AlignmentType.MiddleRight; }
    }
    protected bool isBottom {
        get { return alignment == AlignmentType.BottomLeft || alignment == AlignmentType.BottomCenter || alignment == AlignmentType.BottomRight; }
    }

    protected override void Start()
    {
        base.Start();
        // Start calls UpdateLayout directly, skipping the autoResize sizing that OnEnable already
        // ran.
        UpdateLayout();
    }

    /// <summary>
    /// Both axis callbacks from the layout system do the same full refresh, so one layout pass
    /// refreshes twice.
    /// </summary>
    public void SetLayoutHorizontal()
    {
        RefreshLayout();
    }
    public void SetLayoutVertical()
    {
        RefreshLayout();
    }
    /// <summary>
    /// Base function for auto-sizing to the contents.  Calls SizeThatFits, to get the amount of width and height the layout needs to
    /// fit the children.  It then sets the width and height to be equal to it.
    /// </summary>
    public void SizeToFit()
    {
        Vector2 size = SizeThatFits();

        ((RectTransform)transform).sizeDelta = size;

        // Layout must run after the size is set, since subclasses position children within the new
        // rect.
        UpdateLayout();
    }

    /// <summary>
    /// Returns the size that the layout would want the RectTransform after having laid out all children.
    /// </summary>
    /// <returns></returns>
    public abstract Vector2 SizeThatFits();

    public void LayoutSubviews()
    {
        RefreshLayout();
    }

    public void GraphicUpdateComplete()
    {
    }

    public void LayoutComplete()
    {
    }

    void RefreshLayout()
    {
        if (autoResize)
        {
            SizeToFit();
        }
        else
        {
            UpdateLayout();
        }
    }

    public virtual void Rebuild(CanvasUpdate executing)
    {
        // Only the post-layout stage refreshes; other canvas stages are ignored.
        if (executing == CanvasUpdate.PostLayout)
        {
            RefreshLayout();
        }
    }

    // Internal function for updating the layout
    protected virtual void UpdateLayout() { }

    Transform ICanvasElement.transform
    {
        get
        {
            return transform;
        }
    }

    bool ICanvasElement.IsDestroyed()
    {
        return IsDestroyed();
    }
}
