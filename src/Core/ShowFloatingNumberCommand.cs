/*
 * Builds one rich-text line for each nonzero resource amount and hands the lines to the floating
 * text controller, which spawns or queues them above an iso item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Core
{
	public class ShowFloatingNumberCommand : ICommand
	{
		private readonly List<DooberResource> Resources;
		private readonly IsoItemState IsoItem;

		[global::Inject]
		public FloatingTextController FloatingTextController { get; set; }
		
		public ShowFloatingNumberCommand(List<DooberResource> resources, IsoItemState isoItem)
		{
			Resources = resources;
			IsoItem = isoItem;
		}

		public void Execute()
		{
			// The anchor is the item's grid origin converted to world space and shifted by an
			// offset based on the item's size, with z flattened to 0.
			var position = Grid.GridToWorldPosition(IsoItem.Origin);
			position += FloatingTextController.GetItemOffsetForSize(IsoItem.Config.Size);
			position.z = 0;
			// Zero amounts are filtered out first, so only nonzero values reach the sign check: 50
			// becomes "+50" and -3 stays "-3", each wrapped in its resource color and followed by
			// its icon.
			var text = Resources.Where(r => r.Amount != 0).Select(r =>
			{
				var color = FloatingTextController.GetColorForResource(r.Type).ToHex();
				var number = r.Amount >= 0 ? "+" + r.Amount : r.Amount.ToString();
				var icon = FloatingTextController.GetIconStringForResource(r.Type);
				return $"<#{color}>{number}</color> {icon}";
			}).ToList();
			
			FloatingTextController.SpawnOrQueue(position, text);
		}
	}
}
