/*
 * Runs the photobook puzzle for one photo, from a scaled-down preview to a full-size drag-and-drop
 * board and back. Init reads the photo's state: a collected photo gets a freshly built board with
 * one container per piece, and a photo whose puzzle is done shows the finished photo. Drags move a
 * whole container, and on release its pieces snap onto a nearby neighbour's container. When one
 * container is left, the puzzle is saved as complete, a reward sequence plays and the board goes
 * back to preview. sortedPieceContainers holds both the draw order and the count of loose groups
 * that decides completion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.EnergyFullScreenReward;
using Alsanor.Coroutines;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alsanor.Adv5.Puzzle
{
	public class PuzzleController : SceneController<PuzzleController, PuzzleRoot>, IBackButtonHandler
	{
	    /// <summary>
	    /// The start button's canvas draws this many sorting orders above the main canvas, so it
	    /// stays above every piece container, which are numbered upward from the canvas order.
	    /// </summary>
	    public const int PuzzleSortingOrderOffset = 20;
	    
		private const float TweenDuration = 0.3f;
		/// <summary>
		/// Largest distance, in world units, between a piece and the spot where it would sit beside
		/// a connected piece for the two to still snap together.
		/// </summary>
		private const float MatchingThreshold = 50f;
		/// <summary>
		/// In preview the board is drawn at 45% of full size.
		/// </summary>
		private const float PreviewScaleFactor = 0.45f;

	    private const float CompletePhotoScale = 1.3f;

	    /// <summary>
	    /// The finished board sits 30 units lower in preview than the unfinished one, and the photo
	    /// is tilted by CompletePhotoRotation.
	    /// </summary>
	    private readonly Vector3 CompletePhotoPositionOffset = new Vector3(0f, -30f, 0f);
	    private readonly Vector3 CompletePhotoRotation = new Vector3(0f, 0f, 2.5f);


	    /// <summary>
	    /// True while the full-size board is open, and OnBackButton uses it to choose between
	    /// closing the board and closing the page.
	    /// </summary>
	    private bool isShowingPuzzleBoard;
	    
		/// <summary>
		/// Piece groups in draw order, with the last drawn on top. Empty containers are pruned by
		/// ApplySorting, so Count == 1 means every piece is joined.
		/// </summary>
		private List<PuzzlePieceContainerController> sortedPieceContainers = new List<PuzzlePieceContainerController>();
		/// <summary>
		/// Maps a piece view hit by a raycast back to its controller, and CreatePuzzlePiece fills
		/// it.
		/// </summary>
		private Dictionary<PuzzlePieceView, PuzzlePieceViewController> pieceViewControllerLookup = new Dictionary<PuzzlePieceView, PuzzlePieceViewController>();

		private Sprite characterPhoto;
		private PhotoConfig photoConfig;
		/// <summary>
		/// Keeps the scatter animation of the pieces to the first time the board is opened.
		/// </summary>
		private bool initialPushDone;

		private PuzzleTemplate template;
		private PuzzlePieceViewController selectedPiece;

		[Inject]
		public PhotobookStateService PhotobookStateService { private get; set; }
		[Inject]
		public BlurController BlurController { private get; set; }
		[Inject]
		public IGameStateService GameStateService { private get; set; }
		[Inject]
		public IAchievementService AchievementService { private get; set; }
		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }

		/// <summary>
		/// Must be called before any interaction, since every later step reads characterPhoto and
		/// photoConfig. Photo states other than the two handled in InitView leave the view unset.
		/// </summary>
		public void Init(Sprite characterPhoto, PhotoConfig photoConfig)
		{
			this.characterPhoto = characterPhoto;
			this.photoConfig = photoConfig;

			SceneRoot.CompleteParticles.SetActive(false);

			InitView();
			AddListener();
		}

		private void InitView()
		{
			PhotobookStateService.PhotoState state = PhotobookStateService.GetPhotoState(photoConfig.PhotoId);

			if (state == Services.PhotobookStateService.PhotoState.CollectionCompleted)
			{
				InitPuzzleView();
				ShowPreview(false);
			}
			else if (state == Services.PhotobookStateService.PhotoState.PuzzleCompleted)
			{
				InitPuzzleCompleteView();
			}
		}

		private void InitPuzzleView()
		{
			initialPushDone = false;
			
			SceneRoot.gameObject.SetActive(true);

			SceneRoot.PuzzleBoard.localScale = Vector3.one;
			SceneRoot.PuzzleBoard.localPosition = Vector3.zero;

			SceneRoot.CompletedPhoto.gameObject.SetActive(false);
			SceneRoot.TouchInteractionReceiver.gameObject.SetActive(false);
			
			SpriteEffectFactory.AddButtonHighlight(SceneRoot.StartPuzzleButton.gameObject);
			SceneRoot.StartPuzzleButton.gameObject.SetActive(true);

			SceneRoot.StartPuzzleCanvas.sortingOrder = SceneRoot.Canvas.sortingOrder + PuzzleSortingOrderOffset;
			SceneRoot.StartPuzzleLabel.text = LocalisationService.GetText("popup.photobook.start_button");

			// Sets the photo texture on the shared material, so every cloned piece shows its slice
			// of the same image through its own UVs.
			InitPuzzleImage(characterPhoto.texture);

			// The template must be picked before InitPuzzlePieceControllers and
			// PickStartPositions, which both read it.
			template = PickPuzzleTemplate();
			InitPuzzlePieceControllers();

			ShowPreviewPosition();
		}

		private void InitPuzzleImage(Texture2D texture)
		{
			Material puzzleMaterial = SceneRoot.PuzzlePieceView.Renderer.sharedMaterial;
			puzzleMaterial.SetTexture("_MainTex", texture);
		}

		/// <summary>
		/// Picks among templates whose piece count matches the photo config, seeding the choice
		/// with the photo id's hash code. The last return is reached only when no template matches.
		/// </summary>
		private PuzzleTemplate PickPuzzleTemplate()
		{
			List<PuzzleTemplate> templates = SceneRoot.TemplateLibrary.Templates.Where(t => t.PieceCount == photoConfig.PuzzlePieces).ToList();
			Assert.That(templates.Count > 0, string.Format("No puzzle template available with piece count {0}.", photoConfig.PuzzlePieces));
			
			if(templates.Count > 1)
			{
				return templates.GetDeterministicRandom(photoConfig.PhotoId.GetHashCode());
			}
			else if(templates.Count == 1)
			{
				return templates.First();	
			}

			return SceneRoot.TemplateLibrary.Templates.GetDeterministicRandom(photoConfig.PhotoId.GetHashCode());
		}

		/// <summary>
		/// Works in two passes: the first creates every controller and its own container, so the
		/// second can turn each piece's connection ids into controllers through the dictionary.
		/// Each start position is popped, so no two pieces share one.
		/// </summary>
		private void InitPuzzlePieceControllers()
		{
			int startSortingOrder = SceneRoot.Canvas.sortingOrder + 1;

			List<Transform> startPositions = PickStartPositions();
			
			Dictionary<PuzzlePiece, PuzzlePieceViewController> pieceControllers = new Dictionary<PuzzlePiece, PuzzlePieceViewController>();
			foreach(PuzzlePiece piece in template.Pieces)
			{
				Vector3 startPosition = startPositions.Pop().position;

				PuzzlePieceViewController viewController = CreatePuzzlePiece(piece, startPosition, startSortingOrder);
				
				pieceControllers.Add(piece, viewController);

				CreatePuzzlePieceContainer(viewController);
			}

			foreach(PuzzlePiece piece in template.Pieces)
			{
				IEnumerable<PuzzlePieceViewController> connectedPieces = piece.Connections.Select(id => pieceControllers[template.GetPuzzlePiece(id)]);
				pieceControllers[piece].SetupConnectedPieces(connectedPieces);
			}

			ApplySorting();
		}

		/// <summary>
		/// Takes the first N configured start transforms and shuffles them with a seed from the
		/// photo id. For a 12-piece template there must be at least 12 start positions.
		/// </summary>
		private List<Transform> PickStartPositions()
		{
			int requiredStartPositions = template.PieceCount;
			Assert.That(requiredStartPositions <= SceneRoot.StartPositions.Length, string.Format("Not enough start positions configured for {0} puzzle pieces.", requiredStartPositions));

			return SceneRoot.StartPositions.Take(requiredStartPositions).ToList().Shuffle(photoConfig.PhotoId.GetHashCode());
		}

		/// <summary>
		/// Clones the template piece view and registers it in pieceViewControllerLookup.
		/// OnBeginDrag depends on every draggable view having an entry there.
		/// </summary>
		private PuzzlePieceViewController CreatePuzzlePiece(PuzzlePiece piece, Vector2 startPosition, int sortingOrder)
		{
			PuzzlePieceViewController viewController = InjectionFactory.Create<PuzzlePieceViewController>();

			PuzzlePieceView view = SceneRoot.PuzzlePieceView.CloneInHierarchy(true);
			view.name = "piece_" + piece.Id;
			viewController.Init(piece, view, (startPosition), sortingOrder);

			pieceViewControllerLookup.Add(view, viewController);

			return viewController;
		}
		
		/// <summary>
		/// Every piece begins alone in its own container on the board, at its start position.
		/// Containers merge as pieces match.
		/// </summary>
		private void CreatePuzzlePieceContainer(PuzzlePieceViewController controller)
		{
			PuzzlePieceContainerController container = InjectionFactory.Create<PuzzlePieceContainerController>();
			container.Init(SceneRoot.PuzzleBoard);
			container.AttachPiece(controller, controller.StartPosition);

			sortedPieceContainers.Add(container);
		}
		
		/// <summary>
		/// Jumps to the preview layout with no tween. AnimateToPreviewPosition tweens to the same
		/// targets.
		/// </summary>
		private void ShowPreviewPosition(bool puzzleCompleted = false)
		{
			SceneRoot.PuzzleBoard.localScale = Vector3.one * PreviewScaleFactor;
			SceneRoot.PuzzleBoard.localPosition = SceneRoot.PuzzlePreviewArea.transform.localPosition + (puzzleCompleted ? CompletePhotoPositionOffset : Vector3.zero);

			if (SceneRoot.CompletedPhoto.gameObject.activeSelf)
			{
				SceneRoot.CompletedPhoto.rectTransform.localScale = Vector3.one * CompletePhotoScale;
				SceneRoot.CompletedPhoto.rectTransform.localRotation = Quaternion.Euler(CompletePhotoRotation);
			}
		}

		/// <summary>
		/// Returns to the preview state: drag handlers are replaced, blur removed, and either the
		/// start button or the completed-photo click target is shown.
		/// </summary>
		private void ShowPreview(bool puzzleIsCompleted)
		{
			isShowingPuzzleBoard = false;
			
			RemovePuzzleListeners();
			
			SceneRoot.CloseButton.gameObject.SetActive(false);
			SceneRoot.PuzzleCompleteEffect.gameObject.SetActive(false);

			SceneRoot.CompletedPhoto.raycastTarget = true;

			// Passing true shows the UI elements that ShowPuzzle hid with false.
			InjectionFactory.Create<SetUnblurredUiElementsVisibilityCommand>(true).Execute();

			BlurController.Unblur();

			SceneRoot.TouchInteractionReceiver.gameObject.SetActive(false);

			SceneRoot.StartPuzzleButton.gameObject.SetActive(!puzzleIsCompleted);
			SceneRoot.PuzzleCompleteListener.gameObject.SetActive(puzzleIsCompleted);

		}

		/// <summary>
		/// Finished puzzles show the whole photo instead of pieces. initialPushDone is set so the
		/// scatter push never runs for them.
		/// </summary>
		private void InitPuzzleCompleteView()
		{
			initialPushDone = true;
			
	        SceneRoot.TouchInteractionReceiver.gameObject.SetActive(false);
			SceneRoot.PuzzleCompleteListener.gameObject.SetActive(true);

			SceneRoot.StartPuzzleButton.gameObject.SetActive(false);

			SceneRoot.PuzzleBoard.gameObject.SetActive(true);
			SceneRoot.CloseButton.gameObject.SetActive(false);

			SceneRoot.CompletedPhoto.gameObject.SetActive(true);
			SceneRoot.CompletedPhoto.sprite = characterPhoto;
			// Fades the photo in from transparent to opaque over 0.2 seconds.
			SceneRoot.CompletedPhoto.Alpha(0.0f);
			SceneRoot.CompletedPhoto.DOColor(Color.white, 0.2f);

			SceneRoot.gameObject.SetActive(true);

			ShowPreviewPosition(true);
		}

		private void AddListener()
		{
			SceneRoot.StartPuzzleButton.onClick.AddListener(StartPuzzle);
			SceneRoot.CloseButton.onClick.AddListener(Close);

			// Tapping the finished photo opens it full size through ShowCompletedPuzzle.
			SceneRoot.PuzzleCompleteListener.onClick.AddListener(_ => ShowCompletedPuzzle());
		}
		
		private void StartPuzzle()
		{
            InjectionFactory.Create<PhotobookTrackingCommand>(TrackingId.Photobook, TrackingValues.Photobook.Start, this.photoConfig.PhotoId).Execute();

			SceneRoot.StartPuzzleButton.gameObject.SetActive(false);
			ShowPuzzle();

			// Lowers the drag threshold so a drag starts almost at once. Cleanup restores it.
			EventSystemService.SetDragThresholdFactor(0.01f);
			
			AddPuzzleListeners();
		}

		/// <summary>
		/// Shared by starting the puzzle and by viewing the finished photo. It blurs what lies
		/// behind the board and tweens the board to full size.
		/// </summary>
		private void ShowPuzzle()
		{
			isShowingPuzzleBoard = true;

			InjectionFactory.Create<SetUnblurredUiElementsVisibilityCommand>(false).Execute();

			SceneRoot.PuzzleBoard.gameObject.SetActive(false);
			// The blur is placed one sorting order below the puzzle canvas. The board is kept
			// inactive only while the blur is set up.
			BlurController.Blur(SceneRoot.Canvas.sortingOrder - 1, BlurCamera.All, SceneRoot.BlurredBackgroundSettings);
			SceneRoot.PuzzleBoard.gameObject.SetActive(true);

			SceneRoot.CloseButton.gameObject.SetActive(true);
			SceneRoot.CloseButton.transform.parent.localScale = Vector3.one;
			// From() makes the close button grow from 0.2 scale up to the 1 set just before, over
			// 0.2 seconds.
			SceneRoot.CloseButton.transform.parent.DOScale(0.2f, 0.2f).From();

			SceneRoot.TouchInteractionReceiver.gameObject.SetActive(true);

			AnimateToPuzzlePosition();
		}

		/// <summary>
		/// A visible completed photo is only scaled and straightened. Otherwise the containers get
		/// their one-time push.
		/// </summary>
		private void AnimateToPuzzlePosition()
		{
			SceneRoot.PuzzleBoard.DOScale(Vector3.one, TweenDuration);
			SceneRoot.PuzzleBoard.DOLocalMove(Vector3.zero, TweenDuration);

			if(SceneRoot.CompletedPhoto.gameObject.activeSelf)
			{
				SceneRoot.CompletedPhoto.rectTransform.DOScale(Vector3.one, TweenDuration);
				SceneRoot.CompletedPhoto.rectTransform.DORotate(Vector3.zero, TweenDuration);
			}
			else if(!initialPushDone)
			{
				sortedPieceContainers.ForEach(container => container.InitialPush(0.21000001f));
				initialPushDone = true;
			}
		}

		private void AddPuzzleListeners()
		{
			SceneRoot.TouchInteractionReceiver.OnBeginDragAction += OnBeginDrag;
			SceneRoot.TouchInteractionReceiver.OnDragAction += OnDrag;
			SceneRoot.TouchInteractionReceiver.OnEndDragAction += OnDragEnd;
		}

		/// <summary>
		/// Picks the topmost piece under the pointer: hits are ordered by sorting order, highest
		/// first, so where pieces overlap the one drawn on top is dragged.
		/// </summary>
		private void OnBeginDrag(PointerEventData pointerEventData)
		{
			Camera raycastCamera = SceneRoot.Canvas.worldCamera;

			Vector2 position = pointerEventData.position;
			IEnumerable<MeshRenderer> renderers = raycastCamera.ComponentsAtTouch3D<MeshRenderer>(position)
				.OrderByDescending(renderer => renderer.sortingOrder);
			MeshRenderer renderer = renderers.FirstOrDefault(t => t.GetComponent<PuzzlePieceView>());

			if(renderer != null)
			{
				PuzzlePieceView view = renderer.GetComponent<PuzzlePieceView>();

				selectedPiece = pieceViewControllerLookup[view];

				Vector3 worldPosition = ScreenToWorldPosition(position);

				// Stores the grab point so the container keeps its offset to the finger during
				// OnDrag.
				selectedPiece.Container.SetOffset(worldPosition);
				SortToTop(selectedPiece.Container);
			}
		}

		/// <summary>
		/// Intersects the camera ray with the plane at the scene root's z. Example: a ray starting
		/// at z = -10 with direction z = 1 and a root at z = 0 gives t = 10, so the point is origin
		/// + 10 * direction.
		/// </summary>
		private Vector3 ScreenToWorldPosition(Vector2 screenPos)
		{
			Ray ray = SceneRoot.Canvas.worldCamera.ScreenPointToRay(screenPos);
			return ray.origin + (SceneRoot.transform.position.z - ray.origin.z) / ray.direction.z * ray.direction;
		}

		/// <summary>
		/// Moving the container to the end of the list gives it the highest sorting order after
		/// ApplySorting.
		/// </summary>
		private void SortToTop(PuzzlePieceContainerController pieceContainer)
		{
			sortedPieceContainers.RemoveAll(c => c == pieceContainer);
			sortedPieceContainers.Add(pieceContainer);

			ApplySorting();
		}

		/// <summary>
		/// Pruning empty or destroyed containers here is what lets IsPuzzleFinished count loose
		/// groups. With a canvas order of 10 and three containers, they get 11, 12 and 13.
		/// </summary>
		private void ApplySorting()
		{
			sortedPieceContainers.RemoveAll(c => c == null || !c.AttachedPieces.Any());

			int startSortingOrder = SceneRoot.Canvas.sortingOrder;
			for(int i = 0; i < sortedPieceContainers.Count; i++)
			{
				sortedPieceContainers[i].SetZOrder(startSortingOrder + i + 1);
			}
		}

		private void OnDrag(PointerEventData pointerEventData)
		{
			if(selectedPiece != null)
			{
				Vector3 position = ScreenToWorldPosition(pointerEventData.position);
				selectedPiece.Container.SetWorldPosition(position);
			}
		}

		/// <summary>
		/// Matching runs only on release, for the container that was dragged, and the selection is
		/// then cleared.
		/// </summary>
		private void OnDragEnd(PointerEventData pointerEventData)
		{
			if (selectedPiece != null)
			{
				CheckPieceContainerForMatch(selectedPiece.Container);
				selectedPiece = null;
			}
		}

		/// <summary>
		/// Stops at the first match, so one release merges at most one pair of containers. The
		/// merged group is moved to the top and then checked for completion.
		/// </summary>
		private void CheckPieceContainerForMatch(PuzzlePieceContainerController container)
		{
			foreach(PuzzlePieceViewController piece in container.AttachedPieces)
			{
				foreach(PuzzlePieceViewController connectedPiece in piece.Connections)
				{
					Vector2 deltaPosition;
					if(IsMatch(piece, connectedPiece, out deltaPosition))
					{
						connectedPiece.Container.AttachPiece(piece, deltaPosition);
						SortToTop(connectedPiece.Container);
						AudioService.PlaySFX(AudioId.photobook_match_puzzle_pieces);

						if(IsPuzzleFinished())
						{
							AudioService.PlaySFX(AudioId.photobook_puzzle_done);
							CompletePuzzle();
						}

						return;
					}
				}
			}
		}

		/// <summary>
		/// Example: final positions (0,0) and (100,0) with world positions (10,10) and (120,20)
		/// give deltaToOther (100,0) and an expected spot of (110,10). The delta (10,10) has a
		/// length of about 14.1, which is within 50, so it matches. Pieces already in the same
		/// container never match.
		/// </summary>
		bool IsMatch(PuzzlePieceViewController controller, PuzzlePieceViewController other, out Vector2 deltaPosition)
		{
			if(controller.Container == other.Container)
			{
				deltaPosition = Vector2.zero;
				return false;
			}

			Vector2 deltaToOther = other.FinalPosition - controller.FinalPosition;
			Vector2 finalWorldPosition = controller.WorldPosition + deltaToOther;
			deltaPosition = other.WorldPosition - finalWorldPosition;

			return deltaPosition.magnitude <= MatchingThreshold;
		}

		private bool IsPuzzleFinished()
		{
			return sortedPieceContainers != null && sortedPieceContainers.Count == 1;
		}

		private void CompletePuzzle()
		{
			PuzzlePieceContainerController lastPiece = sortedPieceContainers[0];

			RemovePuzzleListeners();
			
			// Marking the puzzle complete and claiming the reward both happen inside the save
			// callback.
			GameStateService.Save(() =>
			{
				PhotobookStateService.CompletePuzzle(photoConfig.PhotoId);
				InjectionFactory.Create<ClaimPhotobookPuzzleRewardCommand>().Execute();
			});
			
            InjectionFactory.Create<PhotobookTrackingCommand>(TrackingId.Photobook, TrackingValues.Photobook.Complete, this.photoConfig.PhotoId).Execute();
			AchievementService.UpdateIncrementalAchievement<PhotoAchievement>();

			SceneRoot.CloseButton.gameObject.SetActive(false);

			
			// Runs in order: a quarter-second wait, centering the last container and waiting for
			// it, the particles and the effect, a two-second wait, the energy reward, and finally
			// the return to preview.
			IEnumerator waitCoroutine = Coroutines.Coroutines.Yield(AwaitConstants.WaitQuaterSecond)
				.ContinueWith(() => lastPiece.CenterOnScreen().WaitForCompletion())
				.ContinueWith(() => SceneRoot.CompleteParticles.SetActive(true))
				.ContinueWith(() => SceneRoot.PuzzleCompleteEffect.gameObject.SetActive(true))
				.ContinueWith(() => Coroutines.Coroutines.Yield(AwaitConstants.WaitTwoSeconds))
				.ContinueWith(ShowEnergyReward)
				.ContinueWith(ClosePuzzleScreen);
			
			SceneRoot.StartAndCatch(waitCoroutine);
		}
		
		private IEnumerator ShowEnergyReward()
		{
			return InjectionFactory.Create<DisplayEnergyFullScreenRewardCommand>(EnergyRewardType.OneBar, EnergyStateService.EnergyState.MaxEnergy, true).Execute();
		}
		
		private void RemovePuzzleListeners()
		{
			if(SceneRoot != null)
			{
				// Assigning empty handlers instead of removing them one by one also drops the
				// close-on-click handler added by ShowCompletedPuzzle.
				SceneRoot.TouchInteractionReceiver.OnPointerClickAction = a => { };
				SceneRoot.TouchInteractionReceiver.OnBeginDragAction = a => { };
				SceneRoot.TouchInteractionReceiver.OnDragAction = a => { };
				SceneRoot.TouchInteractionReceiver.OnEndDragAction = a => { };
			}
			
		}

		/// <summary>
		/// Destroys the merged piece containers and shows the whole photo at full opacity in their
		/// place before animating back to preview.
		/// </summary>
		private void ClosePuzzleScreen()
		{
			RemovePuzzleListeners();

			ClearPieceContainers();
			
			SceneRoot.CompletedPhoto.sprite = characterPhoto;
			SceneRoot.CompletedPhoto.gameObject.SetActive(true);
			SceneRoot.CompletedPhoto.Alpha(1);

			Close();
		}
		
		/// <summary>
		/// Any tap on the touch receiver then closes the enlarged photo. The photo stops taking
		/// raycasts while enlarged.
		/// </summary>
		private void ShowCompletedPuzzle()
		{
			SceneRoot.TouchInteractionReceiver.OnPointerClickAction += _ => Close();
			SceneRoot.CompletedPhoto.raycastTarget = false;
			
			ShowPuzzle();
		}

		private void ClearPieceContainers()
		{
			foreach(PuzzlePieceContainerController container in sortedPieceContainers)
			{
				container.Dispose();
			}
			sortedPieceContainers.Clear();
		}

		/// <summary>
		/// Reads the saved state again, so a puzzle completed during this session gets the lowered,
		/// completed preview layout.
		/// </summary>
		private void Close()
		{
			PhotobookStateService.PhotoState photoState = PhotobookStateService.GetPhotoState(photoConfig.PhotoId);
			bool puzzleCompleted = photoState == Services.PhotobookStateService.PhotoState.PuzzleCompleted;
			
			AnimateToPreviewPosition(puzzleCompleted);
			ShowPreview(puzzleCompleted);
		}
		
		private void AnimateToPreviewPosition(bool puzzleCompleted = false)
		{
			SceneRoot.PuzzleBoard.DOScale(Vector3.one * PreviewScaleFactor, TweenDuration);
			SceneRoot.PuzzleBoard.DOLocalMove(SceneRoot.PuzzlePreviewArea.transform.localPosition + (puzzleCompleted ? CompletePhotoPositionOffset : Vector3.zero), TweenDuration);

			if (SceneRoot.CompletedPhoto.gameObject.activeSelf)
			{
				SceneRoot.CompletedPhoto.rectTransform.DOScale(Vector3.one * CompletePhotoScale, TweenDuration);
				SceneRoot.CompletedPhoto.rectTransform.DORotate(CompletePhotoRotation, TweenDuration);
			}
		}

		public override void Dispose()
		{
			Cleanup();
			
			base.Dispose();
		}

		/// <summary>
		/// Also called by Dispose. It restores the drag threshold and blur, destroys the pieces,
		/// and hides the scene root when it still exists.
		/// </summary>
		public void Cleanup()
		{
			EventSystemService.ResetDragThreshold();
			
			RemoveListeners();
			RemovePuzzleListeners();

			ClearPieceContainers();
			pieceViewControllerLookup.Clear();
			sortedPieceContainers.Clear();

			BlurController.Unblur();

			if(SceneRoot != null)
			{
				SceneRoot.gameObject.SetActive(false);
			}
		}

	    /// <summary>
	    /// While the board is open, back returns to the preview. Otherwise it closes the photo
	    /// detail page.
	    /// </summary>
	    public void OnBackButton()
	    {
	        if (isShowingPuzzleBoard)
	        {
	            Close();
	        }
	        else
	        {
	            InjectionFactory.Create<CloseDetailPageCommand>().Execute();
	        }
	    }
    }
}
