/*
 * Sets SaleId to "sale.welcome" on every payment in the history whose ProductId is
 * "sale.welcome.tier5". Other payments keep their SaleId, and running it again writes the same
 * value.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Services
{
    public class MigrateWelcomeOfferSale : IMigration
    {
		private const string WelcomeOfferProductId = "sale.welcome.tier5";
		private const string WelcomeOfferSaleId = "sale.welcome";

        public MigrateWelcomeOfferSale()
        {
        }
		
		public void Migrate(GameState gameState)
		{
			var paymentDetails = gameState.UserState.Payment.History;

			for(var i = 0; i < paymentDetails.Count; i++)
			{
				var payment = paymentDetails[i];

				if (payment.ProductId == WelcomeOfferProductId)
				{
					payment.SaleId = WelcomeOfferSaleId;
				}
			}
	    }
	}
}
