// Stand-in for the Unity engine: UnityEngine.UI and TextMeshPro. Nothing is drawn: each graphic keeps
// the values it is given, and text measures itself from its length and font size.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        public override void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.width, sprite.height);
            }
        }
    }

    public class Mask : UIBehaviour
    {
    }

    public class Selectable : UIBehaviour
    {
    }

    /// <summary>
    /// Pressed or dragged, the value follows the pointer along the slider's width: minValue at its
    /// left edge, maxValue at its right.
    /// </summary>
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        float current;

        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(current);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform rect = (RectTransform)transform;
            float width = rect.sizeDelta.x * RectTransformUtility.WorldScale(rect).x;
            value = Mathf.Lerp(minValue, maxValue, (eventData.position.x - rect.position.x + width / 2) / width);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        Vector2 position = new Vector2(0, 1);

        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                Vector2 clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (clamped != position)
                {
                    position = clamped;
                    onValueChanged.Invoke(position);
                }
            }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_FontAsset : Object
    {
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4
    }

    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        Left,
        Center,
        Right
    }

    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public FontStyles fontStyle { get; set; }
        public float fontSize { get; set; } = 36;
        public TextAlignmentOptions alignment { get; set; }
        public float lineSpacing { get; set; }

        public float preferredWidth
        {
            // Each character counts as half the font size wide, and the longest line sets the
            // width, so "Hi\nHello" at size 36 gives 5 * 36 * 0.5 = 90, unlike TextMeshPro, which
            // measures the font's glyphs.
            get { return text == null ? 0 : text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
        }

        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(text))
                {
                    return 0;
                }
                float width = rectTransform.sizeDelta.x;
                // Lines wrap from that same estimate, and each line counts at least once, even
                // when empty: 10 characters at size 36 in a 100-wide rect give 180 / 100, rounded
                // up to 2 lines, so 2 * 43.2 = 86.4 tall with no lineSpacing.
                int lines = text.Split('\n').Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / Math.Max(width, 1))));
                return lines * (fontSize * 1.2f + lineSpacing);
            }
        }

        public Bounds textBounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(Math.Min(preferredWidth, rectTransform.sizeDelta.x), preferredHeight, 0)); }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace UnityEngine.Events
{
    using System.Collections.Generic;

    public class UnityEvent<T>
    {
        readonly List<System.Action<T>> listeners = new List<System.Action<T>>();

        public void AddListener(System.Action<T> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T value)
        {
            foreach (System.Action<T> listener in listeners.ToArray())
            {
                listener(value);
            }
        }
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }

    public class Image : VisualElement
    {
    }

    public class Button : VisualElement
    {
    }

    public class Slider : VisualElement
    {
    }

    public class Cursor
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}
