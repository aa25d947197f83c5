/*
 * Pairs a product's game config with its Unity IAP product, deriving availability from the two and
 * exposing price data and reward lookups.
 */
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class StoreProduct
	{
		public StoreProductConfig Config { get; private set; }
		public Product Product { get; private set; }
		public bool IsAvailable => Product != null && Config != null;
		/// <summary>
		/// A product is active only when both parts are present, the config's own flag is set and
		/// the store reports the product as purchasable.
		/// </summary>
		public bool IsActive => IsAvailable && Config.IsActive && Product.availableToPurchase;

		public StoreProduct(StoreProductConfig config, Product product)
		{
			Config = config;
			Product = product;
		}

		public decimal LocalizedPrice()
		{
			return Product.metadata.localizedPrice;
		}

		public string LocalizedPriceString()
		{
			return Product.metadata.localizedPriceString;
		}

		public string IsoCurrencyCode()
		{
			return Product.metadata.isoCurrencyCode;
		}

		/// <summary>
		/// Throws unless the config has exactly one reward.
		/// </summary>
		public RewardConfig SingleReward()
		{
			return Config.Rewards.Single();
		}

		public RewardConfig SingleRewardOrDefault(RewardType rewardType)
		{
			// Returns null unless there is exactly one reward and it has the given type.
			return Config.Rewards.Length == 1 ? Config.Rewards.SingleOrDefault(reward => reward.Type == rewardType) : null;
		}

		public RewardConfig SingleRewardOrDefault(CurrencyType currencyType)
		{
			var config = SingleRewardOrDefault(RewardType.Currency);
			return config == null || config.GetCurrencyType() != currencyType ? null : config;
		}

		public string GetTitleTextKey()
		{
			var config = SingleReward();
			var id = config.Id;
			// For example, reward id r1 and config id coins_small give popup.r1.coins_small.title.
			return $"popup.{id}.{Config.Id}.title";
		}

	}
}
