/*
 * Keeps item view controllers indexed both by item state and by view, so either one finds its
 * controller. Add and Remove keep the two maps in step, and Dispose disposes every controller
 * before clearing both.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IsoItemViewControllerService : IDisposable
    {
        private readonly Dictionary<IsoItemState, IsoItemViewController> isoItemStateViewMapping = new Dictionary<IsoItemState, IsoItemViewController>();
        private readonly Dictionary<IsoItemView, IsoItemViewController> isoItemViewControllerMapping = new Dictionary<IsoItemView, IsoItemViewController>();

        public void Dispose()
        {
            foreach (var viewController in isoItemStateViewMapping.Values)
            {
                viewController.Dispose();
            }

            isoItemStateViewMapping.Clear();
            isoItemViewControllerMapping.Clear();
        }

        public IsoItemViewController GetViewController(IsoItemState isoItem)
        {
            IsoItemViewController viewController;
            // An unknown item gives null instead of throwing.
            if(isoItemStateViewMapping.TryGetValue(isoItem, out viewController))
            {
                return viewController;
            }

            return null;
        }

        public IsoItemViewController GetViewController(IsoItemView view)
        {
            IsoItemViewController viewController;
            if(isoItemViewControllerMapping.TryGetValue(view, out viewController))
            {
                return viewController;
            }

            return null;
        }

        public void Add(IsoItemState isoItem, IsoItemViewController isoItemViewController)
        {
            // Dictionary.Add throws on a duplicate key, so each item and each view can be
            // registered only once.
            isoItemStateViewMapping.Add(isoItem, isoItemViewController);
            isoItemViewControllerMapping.Add(isoItemViewController.View, isoItemViewController);
        }

        public void Remove(IsoItemState isoItem)
        {
            // The view entry is removed before Dispose destroys the view object, then the state
            // entry is removed.
            var viewController = GetViewController(isoItem);

            isoItemViewControllerMapping.Remove(viewController.View);
            viewController.Dispose();

            isoItemStateViewMapping.Remove(isoItem);
        }
    }
}
