/*
 * Drives a scrolling list of landmark sequence cells, where each cell is either a dot or a level.
 * It keeps at most one cell highlighted, centres cells instantly or with a 0.25 second tween, and
 * plays bar completion. Completing a bar centres the cell, increments its bar progress and
 * animates the bar. If the animation reports the sequence complete, it centres the cell again and
 * plays the completion.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Landmark
{
	public class SequenceListController : ScrollRectController<SequenceState, SequenceController, SequenceView>
	{
		private const float SnapTime = 0.25f;

		private int currentHighlight = -1;

		public void Init(SequenceListView sequenceListView)
		{
			// Maps each cell controller type to the view it shows. GetCellViewControllerType picks
			// the level controller when IsLevel is set, and the dot controller otherwise.
			var viewControllerTypes = new System.Collections.Generic.Dictionary<System.Type, SequenceView>
			{
				{ typeof(DotSequenceController), sequenceListView.DotSequenceView },
				{ typeof(LevelSequenceController), sequenceListView.LevelSequenceView }
			};
			
			Init(sequenceListView.ScrollRect, viewControllerTypes);
		}

		protected override System.Type GetCellViewControllerType(SequenceState cellData, int index)
		{
			return cellData.IsLevel ? typeof(LevelSequenceController) : typeof(DotSequenceController);
		}

		public void Highlight(int index, SequenceHighlightType highlightType)
		{
			// Clears the previous highlight first, so only one cell stays highlighted. Passing
			// None only clears: Highlight(3, X) followed by Highlight(5, None) resets cell 3 and
			// leaves no highlight.
			if (currentHighlight != -1)
			{
				SetHighlightType(currentHighlight, SequenceHighlightType.None);
				currentHighlight = -1;
			}
			if (highlightType != SequenceHighlightType.None)
			{
				SetHighlightType(index, highlightType);
				currentHighlight = index;
			}
		}
		
		private void SetHighlightType(int index, SequenceHighlightType highlightType)
		{
			// Indexes past the built containers are ignored.
			if (index >= cellContainers.Count)
			{
				return;
			}
			
			CellContainer<SequenceState, SequenceController, SequenceView> cellContainer = cellContainers[index];
			SequenceState sequenceState = cellContainer.GetCellData();
			sequenceState.Highlight = highlightType;
			// The changed state is written back so the cell view refreshes.
			cellContainer.UpdateCellData(sequenceState);
		}
		
		public override void CenterCell(int index)
		{
			// Rebuilds the layout first so the anchor position is current before centring.
			LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
			// Out-of-range indexes are clamped: with 10 cells, an index of 12 becomes 9.
			index = Mathf.Clamp(index, 0, CellCount - 1);
			SequenceController controller = GetOrActivateCellViewController(index);
			ScrollRect.CenterObject(controller.GetFocusAnchor());
			// Zeroing velocity stops leftover inertia from moving the list off centre.
			ScrollRect.velocity = Vector2.zero;
			HandlePositionChanged();
		}

		public IEnumerator AnimateCenterCell(int index)
		{
			index = Mathf.Clamp(index, 0, CellCount - 1);
			return ScrollRect.CenterObject(GetOrActivateCellViewController(index).GetFocusAnchor(), SnapTime, HandlePositionChanged);
		}
		
		public IEnumerator CompleteBar(int index)
		{
			index = Mathf.Clamp(index, 0, CellCount - 1);
			CellContainer<SequenceState, SequenceController, SequenceView> cellContainer = cellContainers[index];
			
			SequenceState cellData = cellContainer.GetCellData();
			
			return ScrollRect.CenterObject(GetOrActivateCellViewController(index).GetFocusAnchor(),SnapTime, HandlePositionChanged)
				.ContinueWith(() => cellData.BarProgress++).ContinueWith(() => GetOrActivateCellViewController(index).AnimateBarProgress())
				.ContinueWith(sequenceComplete =>
				{ 
					if (sequenceComplete)
                    {
						return ScrollRect.CenterObject(GetOrActivateCellViewController(index).GetFocusAnchor(), SnapTime, HandlePositionChanged).ContinueWith(() => GetOrActivateCellViewController(index).CompleteSequence());
					}

					return Alsanor.Coroutines.Coroutines.Empty();
				});
		}

		public void EnableScrollRect(bool status)
		{
			// Disabling the ScrollRect component stops the user from scrolling the list.
			ScrollRect.enabled = status;

		}
	}
}
