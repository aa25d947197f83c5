using UnityEngine;

namespace Alsanor.Adv5.Core
{
    [DisallowMultipleComponent]
    public class HideOnStart : MonoBehaviour
    {
        /// <summary>
        /// Deactivates its own GameObject at Start, so its Awake and OnEnable have already run
        /// once.
        /// </summary>
        public void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
