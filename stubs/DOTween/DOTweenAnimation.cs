// Stand-in for DOTween Pro's DOTweenAnimation component. The animation it is set up with lives in the prefab, which
// isn't here: its tween is an empty span of its duration, made when first asked for and started by its owner.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        private Tween created;

        public Tween tween
        {
            get
            {
                if (created == null)
                {
                    created = DOTween.Sequence().AppendInterval(duration).Pause();
                }
                return created;
            }
        }
    }
}
