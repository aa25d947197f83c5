/*
 * Base for controllers that drive one cell view. It owns the view and toggles its GameObject, and
 * it keeps a separate Enabled flag whose transitions fire OnEnable and OnDisable once each.
 * Subclasses fill the view in Update.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public abstract class CellViewController<TData, TView> : IDisposable
        where TView : MonoBehaviour, ICellView
    {
        public bool Enabled { get; private set; }
        /// <summary>
        /// When true, CellContainer keeps this controller attached unless removal is forced.
        /// </summary>
        public virtual bool stayActive => false;

        public TView View { get; private set; }


        public virtual void Init(TView view)
        {
            this.View = view;
            // New views start hidden until a container activates them.
            this.SetActive(false);
        }

        public void SetActive(bool status)
        {
            this.View.gameObject.SetActive(status);
        }

        public void Enable()
        {
            // The guard makes repeated calls fire OnEnable only once per change of state.
            if (!Enabled)
            {
                Enabled = true;
                OnEnable();
            }
        }

        public void Disable()
        {
            if (Enabled)
            {
                Enabled = false;
                OnDisable();
            }
        }

        public void AddToContainer(RectTransform container)
        {
           View.GetComponent<RectTransform>().AddToContainerInCenter(container);
        }

        public abstract void Update(TData data, int index);

        public virtual void Dispose()
        {
            GameObject.Destroy(View.gameObject);
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }
    }
}
