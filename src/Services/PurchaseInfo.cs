/*
 * Tracks one purchase attempt. Initiate marks it pending and StartValidating flags validation.
 * Successful or Failed ends the attempt by clearing both flags and setting the outcome.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Services
{
	public class PurchaseInfo
	{
		public StoreProduct StoreProduct;
		public List<RewardController> RewardControllers;

		public bool IsPending { get; private set; }
		public bool IsValidating { get; private set; }
		/// <summary>
		/// Stays false until Successful is called.
		/// </summary>
		public bool Success { get; private set; }

		public PurchaseInfo(StoreProduct storeProduct)
		{
			StoreProduct = storeProduct;
		}

		public void Initiate()
		{
			IsPending = true;
			IsValidating = false;
		}

		public void Successful()
		{
			Success = true;
			IsPending = false;
			IsValidating = false;
		}

		public void Failed()
		{
			Success = false;
			IsPending = false;
			IsValidating = false;
		}

		/// <summary>
		/// Leaves IsPending unchanged.
		/// </summary>
		public void StartValidating()
		{
			IsValidating = true;
		}
	}
}
