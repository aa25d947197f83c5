// The game's sales configs: the "sales" document lists the sales (store product, how long a sale runs, its discount
// and its texts); the "zzz_8ball_sales" document names the sale the player's segment is offered now.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Data
{
    public class SaleConfig
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("prod_id")]
        public string ProductId;

        // in seconds
        [JsonProperty("duration")]
        public int Duration;

        // in percent off the original price
        [JsonProperty("discount")]
        public int Discount;

        [JsonProperty("loca_keys")]
        public Dictionary<string, string> LocaKeys = new Dictionary<string, string>();
    }
}

namespace Alsanor.Adv5.Services
{
    using Alsanor.Adv5.Data;

    public class SalesConfig
    {
        [JsonProperty("sales")]
        public List<SaleConfig> Sales = new List<SaleConfig>();
    }

    public class ActiveSaleConfig
    {
        [JsonProperty("id")]
        public string SaleId;
    }

    public static class SaleConfigExtensions
    {
        // The price before the sale's discount, from the discounted price.
        public static float GetOriginalPrice(this SaleConfig config, float price)
        {
            return price * 100f / (100 - config.Discount);
        }
    }
}
