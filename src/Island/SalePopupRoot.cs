/*
 * Scene references to the store and nag views of the sale popup.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class SalePopupRoot : PopupSceneRoot<SalePopupRoot, SalePopupController>
    {
        public SaleStoreView StoreView;
        public SaleNagView NagView;
    }
}
