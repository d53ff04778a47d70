// Stand-in for Unity UI layout (UnityEngine.UI ScrollRect, LayoutGroup family, LayoutElement, LayoutRebuilder, LayoutUtility; UnityEngine.RectOffset): plain arrangement of child rects.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Each LayoutGroup collects its active, non-ignored RectTransform children, sizes them through
    /// LayoutUtility, and places them along each axis. LayoutUtility takes the highest-priority
    /// non-negative value among a child's ILayoutElement components. A dirty flag, set through
    /// LayoutRebuilder or by a change in child count, triggers the next arrangement. ScrollRect
    /// only converts between content offset and normalized position.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal => left + right;

        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField]
        private bool m_IgnoreLayout;
        [SerializeField]
        private float m_MinWidth = -1f;
        [SerializeField]
        private float m_MinHeight = -1f;
        [SerializeField]
        private float m_PreferredWidth = -1f;
        [SerializeField]
        private float m_PreferredHeight = -1f;
        [SerializeField]
        private float m_FlexibleWidth = -1f;
        [SerializeField]
        private float m_FlexibleHeight = -1f;
        [SerializeField]
        private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => SetValue(ref m_IgnoreLayout, value); }
        public virtual float minWidth { get => m_MinWidth; set => SetValue(ref m_MinWidth, value); }
        public virtual float minHeight { get => m_MinHeight; set => SetValue(ref m_MinHeight, value); }
        public virtual float preferredWidth { get => m_PreferredWidth; set => SetValue(ref m_PreferredWidth, value); }
        public virtual float preferredHeight { get => m_PreferredHeight; set => SetValue(ref m_PreferredHeight, value); }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => SetValue(ref m_FlexibleWidth, value); }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => SetValue(ref m_FlexibleHeight, value); }
        public virtual int layoutPriority { get => m_LayoutPriority; set => SetValue(ref m_LayoutPriority, value); }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        private void SetValue<T>(ref T field, T value)
        {
            field = value;
            SetDirty();
        }

        private void SetDirty()
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rt);
            }
        }
    }

    public static class LayoutUtility
    {
        private static float Get(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
            {
                return 0f;
            }
            float result = defaultValue;
            int priority = int.MinValue;
            foreach (Component c in rect.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                if (e == null || (c is Behaviour b && !b.isActiveAndEnabled))
                {
                    continue;
                }
                float v = property(e);
                if (v < 0f)
                {
                    continue;
                }
                if (e.layoutPriority > priority)
                {
                    priority = e.layoutPriority;
                    result = v;
                }
                else if (e.layoutPriority == priority && v > result)
                {
                    result = v;
                }
            }
            return result;
        }

        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetMinWidth(RectTransform rect)
        {
            return Get(rect, e => e.minWidth, 0f);
        }

        public static float GetMinHeight(RectTransform rect)
        {
            return Get(rect, e => e.minHeight, 0f);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth, 0f));
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight, 0f));
        }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();
        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private bool m_Dirty = true;
        private int m_LastChildCount = -1;

        public RectOffset padding { get => m_Padding; set => SetValue(ref m_Padding, value); }

        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual float minWidth => GetTotal(0, false);
        public virtual float preferredWidth => GetTotal(0, true);
        /// <summary>
        /// Flexible sizes are fixed at -1 here, which LayoutUtility skips as unset. Unity's layout
        /// groups report the totals of their children's flexible sizes.
        /// </summary>
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => GetTotal(1, false);
        public virtual float preferredHeight => GetTotal(1, true);
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal()
        {
            CollectChildren();
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected abstract float GetTotal(int axis, bool preferred);

        protected void CollectChildren()
        {
            m_RectChildren.Clear();
            foreach (Transform child in transform)
            {
                RectTransform rt = child as RectTransform;
                if (rt == null || !rt.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool ignore = false;
                foreach (Component c in rt.GetComponents<Component>())
                {
                    if (c is ILayoutIgnorer ig && (!(c is Behaviour b) || b.isActiveAndEnabled) && ig.ignoreLayout)
                    {
                        ignore = true;
                    }
                }
                if (!ignore)
                {
                    m_RectChildren.Add(rt);
                }
            }
        }

        protected float GetAlignmentOnAxis(int axis)
        {
            int a = (int)m_ChildAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float size = axis == 0 ? r.width : r.height;
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            return (axis == 0 ? m_Padding.left : m_Padding.top) + (size - required) * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null)
            {
                return;
            }
            SetChildAlongAxis(rect, axis, pos, rect.rect.size[axis]);
        }

        internal void Arrange()
        {
            m_Dirty = false;
            m_LastChildCount = transform.childCount;
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        protected void SetValue<T>(ref T field, T value)
        {
            field = value;
            SetDirty();
        }

        protected void SetDirty()
        {
            m_Dirty = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        /// <summary>
        /// Unity's LayoutGroup has no LateUpdate, since its rebuilds run when the canvas is about
        /// to render. Here each group rearranges itself in LateUpdate when flagged dirty or when
        /// its child count differs from the last arrangement. A child that is only reordered or
        /// toggled active therefore changes nothing until something marks the group dirty.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (m_Dirty || transform.childCount != m_LastChildCount)
            {
                Arrange();
            }
        }

        internal void MarkDirty()
        {
            m_Dirty = true;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;
        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;
        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;
        [SerializeField]
        protected bool m_ChildControlWidth = true;
        [SerializeField]
        protected bool m_ChildControlHeight = true;
        [SerializeField]
        protected bool m_ReverseArrangement;

        protected abstract bool IsVertical { get; }

        private float ChildSize(RectTransform child, int axis, bool preferred)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            if (!control)
            {
                return child.rect.size[axis];
            }
            return preferred ? LayoutUtility.GetPreferredSize(child, axis) : LayoutUtility.GetMinSize(child, axis);
        }

        protected override float GetTotal(int axis, bool preferred)
        {
            CollectChildren();
            bool along = (axis == 1) == IsVertical;
            float padding = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            float total = 0f;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                float s = ChildSize(rectChildren[i], axis, preferred);
                total = along ? total + s + (i > 0 ? m_Spacing : 0f) : Mathf.Max(total, s);
            }
            return total + padding;
        }

        private void Lay(int axis)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float available = (axis == 0 ? r.width - m_Padding.horizontal : r.height - m_Padding.vertical);
            bool along = (axis == 1) == IsVertical;
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            int count = rectChildren.Count;
            if (!along)
            {
                foreach (RectTransform child in rectChildren)
                {
                    float size = ChildSize(child, axis, true);
                    if (control && expand)
                    {
                        size = Mathf.Max(size, available);
                    }
                    float start = GetStartOffset(axis, size);
                    if (control)
                    {
                        SetChildAlongAxis(child, axis, start, size);
                    }
                    else
                    {
                        SetChildAlongAxis(child, axis, start);
                    }
                }
                return;
            }
            float used = 0f;
            float[] sizes = new float[count];
            for (int i = 0; i < count; i++)
            {
                sizes[i] = ChildSize(rectChildren[i], axis, true);
                used += sizes[i] + (i > 0 ? m_Spacing : 0f);
            }
            // Space is split only under force expand, and evenly: 300 available, two 100-wide
            // children and spacing 20 give each 40 more. Unity shares leftover space by flexible
            // sizes, shrinks children between min and preferred when space is short, and spreads
            // positions when expanding without controlling size. Here children keep their
            // preferred size and overflow.
            if (control && expand && count > 0 && used < available)
            {
                float extra = (available - used) / count;
                for (int i = 0; i < count; i++)
                {
                    sizes[i] += extra;
                }
                used = available;
            }
            float pos = GetStartOffset(axis, used);
            for (int n = 0; n < count; n++)
            {
                int i = m_ReverseArrangement ? count - 1 - n : n;
                if (control)
                {
                    SetChildAlongAxis(rectChildren[i], axis, pos, sizes[i]);
                }
                else
                {
                    SetChildAlongAxis(rectChildren[i], axis, pos);
                }
                pos += sizes[i] + m_Spacing;
            }
        }

        public override void SetLayoutHorizontal()
        {
            Lay(0);
        }

        public override void SetLayoutVertical()
        {
            Lay(1);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => false;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => true;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField]
        protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField]
        protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField]
        protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField]
        protected int m_ConstraintCount = 2;

        private int Columns()
        {
            int n = Mathf.Max(1, rectChildren.Count);
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                return m_ConstraintCount;
            }
            if (m_Constraint == Constraint.FixedRowCount)
            {
                return Mathf.CeilToInt(n / (float)m_ConstraintCount - 0.001f);
            }
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float width = r.width - m_Padding.horizontal + m_Spacing.x + 0.001f;
            return Mathf.Max(1, Mathf.FloorToInt(width / (m_CellSize.x + m_Spacing.x)));
        }

        /// <summary>
        /// The preferred flag is ignored, so min and preferred both use the column count that fits
        /// the current width. In Flexible mode Unity uses one column for the minimum and the
        /// ceiling of the square root of the child count for the preferred size.
        /// </summary>
        protected override float GetTotal(int axis, bool preferred)
        {
            CollectChildren();
            int cols = Columns();
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)cols);
            if (axis == 0)
            {
                return m_Padding.horizontal + cols * m_CellSize.x + Mathf.Max(0, cols - 1) * m_Spacing.x;
            }
            return m_Padding.vertical + rows * m_CellSize.y + Mathf.Max(0, rows - 1) * m_Spacing.y;
        }

        public override void SetLayoutHorizontal()
        {
            Lay();
        }

        public override void SetLayoutVertical()
        {
            Lay();
        }

        private void Lay()
        {
            int count = rectChildren.Count;
            if (count == 0)
            {
                return;
            }
            int cols = Mathf.Min(Columns(), count);
            int rows = Mathf.CeilToInt(count / (float)cols);
            float startX = GetStartOffset(0, cols * m_CellSize.x + (cols - 1) * m_Spacing.x);
            float startY = GetStartOffset(1, rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            int cornerX = (int)m_StartCorner % 2;
            int cornerY = (int)m_StartCorner / 2;
            for (int i = 0; i < count; i++)
            {
                int x = m_StartAxis == Axis.Horizontal ? i % cols : i / rows;
                int y = m_StartAxis == Axis.Horizontal ? i / cols : i % rows;
                if (cornerX == 1)
                {
                    x = cols - 1 - x;
                }
                if (cornerY == 1)
                {
                    y = rows - 1 - y;
                }
                SetChildAlongAxis(rectChildren[i], 0, startX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, startY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// Unity hands the layout root to the canvas update registry. Here every LayoutGroup on the
        /// rect and on each ancestor is only flagged, and each rearranges on its next LateUpdate.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            Transform t = rect;
            while (t != null)
            {
                foreach (LayoutGroup g in t.GetComponents<LayoutGroup>())
                {
                    g.MarkDirty();
                }
                t = t.parent;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity;

        private RectTransform ViewRect => viewport != null ? viewport : transform as RectTransform;

        private Bounds ContentBounds()
        {
            Vector3[] corners = new Vector3[4];
            content.GetWorldCorners(corners);
            RectTransform view = ViewRect;
            Vector3 a = view.InverseTransformPoint(corners[0]);
            Bounds b = new Bounds(a, Vector3.zero);
            for (int i = 1; i < 4; i++)
            {
                b.Encapsulate(view.InverseTransformPoint(corners[i]));
            }
            return b;
        }

        public float GetNormalizedPosition(int axis)
        {
            if (content == null || ViewRect == null)
            {
                return 0f;
            }
            Bounds cb = ContentBounds();
            Rect vr = ViewRect.rect;
            float contentSize = cb.size[axis];
            float viewSize = vr.size[axis];
            float viewMin = vr.min[axis];
            float contentMin = cb.min[axis];
            float hidden = contentSize - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        public void SetNormalizedPosition(float value, int axis)
        {
            if (content == null || ViewRect == null)
            {
                return;
            }
            Bounds cb = ContentBounds();
            Rect vr = ViewRect.rect;
            float hidden = cb.size[axis] - vr.size[axis];
            float newMin = vr.min[axis] - value * hidden;
            float delta = newMin - cb.min[axis];
            if (Mathf.Abs(delta) > 0.0001f)
            {
                Vector2 p = content.anchoredPosition;
                p[axis] += delta;
                content.anchoredPosition = p;
                velocity[axis] = 0f;
                // onValueChanged fires at once inside the setter, so setting normalizedPosition
                // can fire it twice. Unity raises it from LateUpdate once the content bounds have
                // changed.
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }
    }
}
