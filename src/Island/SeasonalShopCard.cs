/*
 * Default shop card view plus a seasonal icon, a completion marker and two edge decorations.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Alsanor.Adv5.Island
{
    public class SeasonalShopCard : DefaultShopCard
    {
        public Image SeasonalIcon;
        public GameObject CompletedIcon;
        public Image DecoLeft;
        public Image DecoRight;
    }
}
