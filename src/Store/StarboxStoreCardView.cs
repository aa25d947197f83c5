/*
 * Declares the starbox card view and its icon prefab type; the card controller fills the hidden
 * Icon and BoxParticleSystem fields at runtime.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Store
{
  public class StarboxStoreCardIcon : MonoBehaviour
  {
    public ParticleSystem ParticleSystem;
  }

  public class StarboxStoreCardView : StoreCardView
  {
    public StarboxStoreCardIcon[] Icons;
    [HideInInspector] public StarboxStoreCardIcon Icon;
    [HideInInspector] public ParticleSystem BoxParticleSystem;
  }
}
