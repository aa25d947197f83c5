// Stand-in for Unity's uGUI graphics (UnityEngine.UI.Graphic, Image, RawImage, Text, VertexHelper): the values are
// kept, nothing is drawn or meshed.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // No mesh is built here: a vertex helper holds nothing to clear.
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;
        private Material materialValue;
        [System.NonSerialized] private Coroutine crossFade;
        private float crossFadeAlpha = 1f;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // Unity hands out a shared default UI material when none is set.
        public virtual Material material
        {
            get
            {
                if (materialValue != null)
                {
                    return materialValue;
                }
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultMaterial;
            }
            set { materialValue = value; }
        }

        // Fades the rendered alpha (kept apart from color, as Unity keeps it on the CanvasRenderer) over time.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (crossFade != null)
            {
                StopCoroutine(crossFade);
                crossFade = null;
            }
            if (duration <= 0f || !isActiveAndEnabled)
            {
                crossFadeAlpha = alpha;
                return;
            }
            crossFade = StartCoroutine(Fade(crossFadeAlpha, alpha, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(float from, float to, float duration, bool ignoreTimeScale)
        {
            for (var elapsed = 0f; elapsed < duration;)
            {
                yield return null;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                crossFadeAlpha = Mathf.Lerp(from, to, elapsed / duration);
            }
            crossFade = null;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public class Image : Graphic
    {
        private float fillAmountValue = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
