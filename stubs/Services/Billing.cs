// Stand-in for the outside billing service (in-app purchases); plain: no money, no store.
using System;
using System.Collections.Generic;

namespace Plugins
{
    /// <summary>
    /// A purchase answers unpaid unless a test's own call to ApproveNextPurchase approved that
    /// product; one approval pays for one purchase.
    /// </summary>
    public class Billing
    {
        private readonly List<string> _approved = new List<string>();

        /// <summary>Answers at once with paid or unpaid.</summary>
        public void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = _approved.Remove(productId);
            if (onResult != null)
                onResult(paid);
        }

        /// <summary>Test-only: the next purchase of this product is paid.</summary>
        public void ApproveNextPurchase(string productId)
        {
            _approved.Add(productId);
        }
    }
}
