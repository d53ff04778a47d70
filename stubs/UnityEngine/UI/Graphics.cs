// Stand-in for Unity UI (UnityEngine.UI Graphic, MaskableGraphic, Image, RawImage, Text, Mask, CanvasScaler): state only, cross-fades run over frames.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphic keeps color, material and raycast flag as plain fields and adds a CanvasRenderer on
    /// first use. CrossFadeColor and CrossFadeAlpha step that renderer through a coroutine once a
    /// frame. Image, RawImage and Text derive native and preferred sizes from sprite, texture or
    /// string.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        private CanvasRenderer m_CanvasRenderer;
        private Coroutine m_ColorFade;
        private Coroutine m_AlphaFade;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material != value)
                {
                    m_Material = value;
                    SetMaterialDirty();
                }
            }
        }

        public virtual Material materialForRendering => material;

        public virtual Texture mainTexture => null;

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (rectTransform != null)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }

        /// <summary>
        /// Empty here, as is SetMaterialDirty. Unity queues the graphic for a rebuild with the
        /// canvas update registry, while this stub only stores the new value, so nothing is
        /// regenerated.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
        }

        /// <summary>
        /// sp and eventCamera are ignored here, so only active state and raycastTarget decide.
        /// Unity's version walks up the hierarchy asking ICanvasRaycastFilter components whether
        /// the point is valid.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return isActiveAndEnabled && raycastTarget;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer cr = canvasRenderer;
            Color from = cr.GetColor();
            Color to = new Color(useRGB ? targetColor.r : from.r, useRGB ? targetColor.g : from.g, useRGB ? targetColor.b : from.b, useAlpha ? targetColor.a : from.a);
            if (m_ColorFade != null)
            {
                StopCoroutine(m_ColorFade);
                m_ColorFade = null;
            }
            if (duration <= 0f || !gameObject.activeInHierarchy || !enabled)
            {
                cr.SetColor(to);
                return;
            }
            m_ColorFade = StartCoroutine(Fade(duration, ignoreTimeScale, t => cr.SetColor(Color.Lerp(from, to, t))));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer cr = canvasRenderer;
            float from = cr.GetAlpha();
            if (m_AlphaFade != null)
            {
                StopCoroutine(m_AlphaFade);
                m_AlphaFade = null;
            }
            if (duration <= 0f || !gameObject.activeInHierarchy || !enabled)
            {
                cr.SetAlpha(alpha);
                return;
            }
            m_AlphaFade = StartCoroutine(Fade(duration, ignoreTimeScale, t => cr.SetAlpha(Mathf.Lerp(from, alpha, t))));
        }

        private static IEnumerator Fade(float duration, bool ignoreTimeScale, System.Action<float> apply)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                apply(Mathf.Clamp01(elapsed / duration));
                yield return null;
            }
            apply(1f);
        }
    }

    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    public abstract class MaskableGraphic : Graphic
    {
        public virtual void RecalculateMasking()
        {
        }

        public virtual void RecalculateClipping()
        {
        }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Type m_Type = Type.Simple;
        [SerializeField]
        private float m_FillAmount = 1f;

        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set => m_OverrideSprite = value;
        }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        /// <summary>
        /// The divisor is fixed at 100, where Unity uses the canvas's reference pixels per unit. A
        /// 200 ppu sprite gives 2, so SetNativeSize makes a 64 by 32 pixel sprite 32 by 16.
        /// </summary>
        public float pixelsPerUnit => overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f;

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
            }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;

        public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f;

        public virtual float flexibleWidth => -1f;

        public virtual float minHeight => 0f;

        public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f;

        public virtual float flexibleHeight => -1f;

        public virtual int layoutPriority => 0;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;
        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture != value)
                {
                    m_Texture = value;
                    SetAllDirty();
                }
            }
        }

        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            }
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        protected string m_Text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public float lineSpacing = 1f;

        public virtual string text
        {
            get => m_Text;
            set
            {
                string v = value ?? string.Empty;
                if (m_Text != v)
                {
                    m_Text = v;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public override Texture mainTexture => null;

        private string[] Lines => (m_Text ?? string.Empty).Split('\n');

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;

        /// <summary>
        /// Width is estimated without a font: the longest line's character count times fontSize
        /// times 0.5, so a five-character line at size 14 gives 35. Unity measures the font's
        /// glyphs.
        /// </summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines)
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }

        public virtual float flexibleWidth => -1f;

        public virtual float minHeight => 0f;

        /// <summary>
        /// Also a font-free estimate: two lines at size 14 with spacing 1 give 2 × 14 × 1 × 1.15 =
        /// 32.2.
        /// </summary>
        public virtual float preferredHeight => m_Text.Length == 0 ? 0f : Lines.Length * fontSize * lineSpacing * 1.15f;

        public virtual float flexibleHeight => -1f;

        public virtual int layoutPriority => 0;
    }

    public class Mask : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();

        public virtual bool MaskEnabled()
        {
            return IsActive() && graphic != null;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight;
        public float defaultSpriteDPI = 96f;
        public float fallbackScreenDPI = 96f;

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            Canvas c = GetComponent<Canvas>();
            if (c == null)
            {
                return;
            }
            float factor = scaleFactor;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f)
            {
                float w = Screen.width / referenceResolution.x;
                float h = Screen.height / referenceResolution.y;
                if (screenMatchMode == ScreenMatchMode.Expand)
                {
                    factor = Mathf.Min(w, h);
                }
                else if (screenMatchMode == ScreenMatchMode.Shrink)
                {
                    factor = Mathf.Max(w, h);
                }
                else
                {
                    factor = (float)System.Math.Pow(2.0, Mathf.Lerp((float)System.Math.Log(w, 2.0), (float)System.Math.Log(h, 2.0), matchWidthOrHeight));
                }
            }
            else if (uiScaleMode == ScaleMode.ConstantPhysicalSize)
            {
                float dpi = Screen.dpi > 0f ? Screen.dpi : fallbackScreenDPI;
                // Here the factor is screen DPI over defaultSpriteDPI, e.g. 192 / 96 = 2. Unity
                // divides by the DPI of its physical unit setting and uses defaultSpriteDPI only
                // for reference pixels per unit.
                factor = dpi / defaultSpriteDPI;
            }
            c.scaleFactor = factor;
        }
    }
}
