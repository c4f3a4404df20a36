/*
 * Runs a Mahjong solitaire mini-game. Start creates one tile per layout position, places it on a
 * half-tile grid shifted per layer, optionally flies it in, and gives faces to consecutive pairs.
 * After each match or reshuffle, UpdateTiles refreshes the free tiles and the matching pairs. When
 * no pair is left, tiles are reshuffled until the Solver reports the board solvable or the
 * attempts run out, which ends on a no-more-moves dialog. Tile selections arrive through
 * OnSelectedTileEvent, and an inactivity coroutine highlights a hint pair that hides again after
 * hintTimer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using GameKit.Collections;
using GameKit.Misc;
using RoadTrip2017.MiniGames.Mahjong;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Controllers
{
	public class Mahjong : MiniGameBase
	{
		[SerializeField]
		private Views.Mahjong mahjongView;

		[SerializeField]
		private Transform board;
		
		[SerializeField]
		private TileSets tileSets;
		
		[SerializeField]
		private TileLayout tileLayout;
		
		[SerializeField]
		private Grid grid;

		[SerializeField]
		private Tile prefab;
		
		[SerializeField]
		private DialogReshuffle dialogReshuffle;
		
		[SerializeField]
		private DialogNoMoreMoves dialogNoMoreMoves;
		
		[SerializeField]
		private int matchScore;
		
		[SerializeField]
		private float delay;
		
		[SerializeField]
		private float durationIn;

		[SerializeField]
		private float durationPosition;
		
		[SerializeField]
		private float timeStep;

		[SerializeField]
		private Ease easing;
		
		[SerializeField]
		private float shuffleIn;
		
		[SerializeField]
		private float shuffleOut;
		
		[SerializeField]
		private bool animateIn;

		[SerializeField]
		private float hintInactiveTimer;

		[SerializeField]
		private float hintTimer;

		[SerializeField]
		private int numAttempts;

		[SerializeField]
		private bool enableCheats;
		
		/// <summary>
		/// Pairs matchable right now; UpdateAvailableMatches rebuilds the list together with
		/// matchingPairsIt, which GetHintPair walks so that successive hints cycle through the
		/// pairs.
		/// </summary>
		private List<TilePair> matchingPairs;
		private IEnumerator<TilePair> matchingPairsIt;
		
		/// <summary>
		/// Set only by CreateHintPath; StartShuffle clears hintPairsIt, and OnMatch clears it when
		/// the matched tiles are not its current pair.
		/// </summary>
		private List<TilePair> hintPairs;
		private IEnumerator<TilePair> hintPairsIt;
		/// <summary>
		/// The pair currently highlighted; while it is non-null, showHintCoroutine is the timer
		/// that will hide it, and ClearHints relies on that.
		/// </summary>
		private TilePair hintPair;
		
		/// <summary>
		/// selectedTile1 holds the first pick; selectedTile2 is set only while a second pick is
		/// being compared.
		/// </summary>
		private Tile selectedTile1;
		private Tile selectedTile2;

		private TilesBase tilesBase;

		/// <summary>
		/// Pending inactivity timer that shows a hint; replaced whenever it is restarted.
		/// </summary>
		private Coroutine inactiveTimerCoroutine;
		private Coroutine showHintCoroutine;

		private int score;
		
		public void Start()
		{
			if(gameManager != null)
			{
				// A layout supplied by the game manager replaces the serialized one, unless it
				// returns null.
				tileLayout = gameManager.GetLayoutForMahjong() ?? tileLayout;
			}
			
			tileLayout.CalcMinMax();

			tilesBase = new TilesBase(tileLayout);

			var centre = grid.Centre;
			var animDelay = 0f;
			var index = 0;
			
			foreach(var tilePosition in tileLayout.Layout)
			{
				var tile = Instantiate(prefab);

				if(tile != null)
				{
					// Rows and columns step by half a tile, and each layer adds Spacing; with
					// Offset.x 0, HalfTileWidth 0.5 and Spacing.x 0.1, Col 4 on Layer 1 gives x =
					// 2 + 0.1 = 2.1.
					var x = grid.Offset.x + (tilePosition.Col * grid.HalfTileWidth) + grid.Spacing.x * tilePosition.Layer;
					var y = grid.Offset.y + (tilePosition.Row * grid.HalfTileHeight) + grid.Spacing.y * tilePosition.Layer;
					// Layer 0 gets z 90 and layer 3 gets 87, so higher layers have smaller z.
					var z = (tilePosition.Layer > 0 ? -tilePosition.Layer : 0) + 90;
					
					var gridPosition = new Vector3(x, y, z);
					
					tile.GridPosition = gridPosition;

					// Animated tiles start at x 25 at the centre's height; SetParent with false
					// keeps this as the position relative to the board.
					tile.transform.localPosition = animateIn ? new Vector3(25f, centre.y, z) : gridPosition;
					tile.transform.SetParent(board, false);

					UpdateTilePosition(tile, tilePosition);
					
					// Removing before adding leaves exactly one handler on the tile.
					tile.SelectedEvent -= OnSelectedTileEvent;
					tile.SelectedEvent += OnSelectedTileEvent;
					
					if(animateIn)
					{
						// Each tile waits delay plus timeStep times its place in line, so with
						// delay 0.5 and timeStep 0.1 the third tile starts at 0.7 s; it moves to
						// the centre, then eases to its grid spot.
						var sequence = DOTween.Sequence();
						
						sequence.PrependInterval(delay + animDelay);
						
						sequence.Append(tile.transform.DOLocalMove(centre, durationIn));
						
						sequence.Append(tile.transform.DOLocalMove(gridPosition, durationPosition).SetEase(easing));

						sequence.OnComplete(delegate
						{
							// OnIntroComplete acts only once every tile is active, so the board
							// updates after the last sequence finishes.
							tile.IsActive = tile.IsInteractable = true;

							OnIntroComplete();
						});

						animDelay += timeStep;
					}
					else
					{
						tile.IsActive = tile.IsInteractable = true;
					}

					// Counts only tiles that were instantiated, in layout order.
					tile.Index = index++;
					
					tilesBase.AddTile(tile);
				}
			}

			// The initial deal follows the layout's pair indices when they cover every tile, and
			// it is not checked for solvability.
			ShuffleTiles(tilesBase, true, true);

			// With the intro animation, UpdateTiles waits for OnIntroComplete instead.
			if(!animateIn)
			{
				UpdateTiles();
			}
			
			mahjongView.HintButton.onClick.RemoveAllListeners();
			mahjongView.HintButton.onClick.AddListener(OnHintButtonClicked);

			sceneName = userSettings.CurrentSceneName;
			
			Setup(mahjongView, OnFadeInComplete, OnPause);
		}

		private void OnHintButtonClicked()
		{
			ClearHints();
			ShowHint();
		}

		protected override void OnFadeInComplete()
		{
			// The first callback blocks tile input and the second restores it and starts the skip
			// timer; ShowHowToPlayDialog decides when each runs.
			ShowHowToPlayDialog(
				delegate
				{
					tilesBase.SetInteractable(false);	
				},
				delegate
				{
					tilesBase.SetInteractable(true);

					StartSkipTimer();
				}
			);
		}

		private void OnPause(bool isInteractable)
		{
			tilesBase.SetInteractable(isInteractable);

			// Tiles are told they are paused when input is switched off.
			foreach(var tile in tilesBase.GetAll().ToList())
			{
				tile.OnPause(!isInteractable);
			}
			
			EnableHint(!isInteractable);
		}

		private void UpdateTilePosition(Tile tile, TilePosition tilePosition)
		{
			tile.Position = tilePosition;

			tile.UpdateOrder(grid.CalcSortingOrder(tilePosition));

			// Only tiles on the bottom layer cast a shadow.
			tile.ShowShadow(tilePosition.Layer == 0);
		}

		private void StartShuffle(Action onCompleted)
		{
			// Faces are about to change, so the layout hint path no longer fits.
			hintPairsIt = null;
			
			var completed = new List<Tile>();

			var tiles = tilesBase.GetAll().ToList();

			foreach(var tile in tiles)
			{
				var sequence = DOTween.Sequence();
				
				// Faces were already assigned without redrawing by AttemptShuffle; each tile shows
				// its new face while hidden at the centre, then flies back to its GridPosition.
				sequence.Append(tile.transform.DOLocalMove(grid.Centre, shuffleIn).OnComplete(delegate { tile.UpdateTileFace(); }));
				
				sequence.Append(tile.transform.DOLocalMove(tile.GridPosition, shuffleOut).SetEase(easing));
				
				sequence.OnComplete(delegate
				{
					completed.Add(tile);
				});
			}

			// The completed list fills as sequences finish; WaitForShuffle runs onCompleted once
			// every tile is back.
			StartCoroutine(WaitForShuffle(completed, tiles.Count, onCompleted));
		}

		private bool AttemptShuffle()
		{
			// Reshuffles randomly, ignoring the layout pairs, until the Solver accepts one; the
			// do-while runs at least once even if numAttempts is 0. On failure the tiles keep the
			// last unsolvable faces.
			var attempts = numAttempts;
			
			bool result;
			
			do
			{
				ShuffleTiles(tilesBase, false, false);

				result = Solver.GetIsSolveable(tilesBase);

				if(result)
				{
					break;
				}
			}
			while(--attempts > 0);
			
			UnityEngine.Debug.LogFormat("numAttempts {0}", numAttempts - attempts);
			
			return result;
		}
		
		private IEnumerator WaitForShuffle(List<Tile> completed, int count, Action onCompleted)
		{
			// Polls until every tile counted at the start has reported back.
			while(completed.Count < count)
			{
				yield return YieldHelpers.Get(1f);
			}
			
			onCompleted();
		}

		private void ShuffleTiles(TilesBase @base, bool useLayout, bool updateFace)
		{
			var data = GetAvailableTileSetTiles();                
			
			using(IEnumerator<TileSetInfo> it = data.GetEnumerator())
			{
				var tiles = GetShuffledTiles(@base, useLayout);
				
				// Consecutive tiles form a pair that shares one face, so the tile count is assumed
				// to be even.
				for(var i = 0; i < tiles.Count; i += 2)
				{
					it.MoveNext();

					// When more pairs than faces exist, the faces wrap around; with 3 faces and 8
					// tiles the pairs get faces 1, 2, 3, 1.
					if(it.Current == null)
					{
						it.Reset();
						it.MoveNext();
					}

					var tileSetInfo = it.Current;

					var tileSet = tileSetInfo.TileSet;
					var value = tileSetInfo.Value;

					var tileA = tiles[i];
					var tileB = tiles[i + 1];
					
					tileA.TileSet = tileSet;
					tileA.Value = value;

					if(updateFace)
					{
						tileA.UpdateTileFace();
					}

					tileB.TileSet = tileSet;
					tileB.Value = value;

					if(updateFace)
					{
						tileB.UpdateTileFace();
					}
				}
			}
		}

		private void CreateHintPath()
		{
			// Layout hints apply only when the pair indices cover every remaining tile, which is
			// true only before any match.
			var useLayout = tileLayout.PairIndices.Count == tilesBase.Count;
			
			if(useLayout)
			{
				var pairs = GetLayoutHintPairs().ToList();
				
				// Union drops pairs that are equal; if the result is empty, the matching pairs are
				// used on their own.
				var union = matchingPairs.Union(pairs).ToList();
				
				hintPairs = union.Any() ? union : matchingPairs;

				hintPairsIt = hintPairs.GetEnumerator();
			}
		}
		
		private IEnumerable<TilePair> GetLayoutHintPairs()
		{
			var tiles = tilesBase.GetAll().ToList();
			
			for(var i = 0; i < tiles.Count; i += 2)
			{
				// Each two consecutive PairIndices entries name two tiles, by their position in
				// GetAll, that belong together.
				var indexA = tileLayout.PairIndices[i];
				var indexB = tileLayout.PairIndices[i + 1];

				yield return new TilePair(tiles[indexA], tiles[indexB]);
			}
		}
		
		private List<TileSetInfo> GetAvailableTileSetTiles()
		{
			// An empty TileSetTypes list means any tile set may be used; the order is shuffled
			// with the shared random.
			return tileLayout.TileSetTypes.Count == 0 ? 
				tileSets.GetAllAvailable().Shuffle(random).ToList() : 
				tileSets.GetAvailable(tileLayout.TileSetTypes).Shuffle(random).ToList();
		}

		private List<Tile> GetShuffledTiles(TilesBase @base, bool useLayout)
		{
			// The layout order is used only when requested and when its pair indices cover every
			// tile; otherwise TilesBase returns a random order.
			var hasLayout = useLayout && tileLayout.PairIndices.Count == @base.Count;
			
			return hasLayout ? GetTilePairsFromLayout(@base).ToList() : @base.GetShuffledTiles(random);
		}
		
		/// <summary>
		/// Gets the tile pairs from the specified layout.
		/// </summary>
		/// <param name="base">Base.</param>
		/// <returns>The tiles from layout.</returns>
		private IEnumerable<Tile> GetTilePairsFromLayout(TilesBase @base)
		{
			var tiles = @base.GetAll().ToList();

			// Returning tiles in PairIndices order lets ShuffleTiles' pairwise step give each
			// listed pair the same face.
			foreach(var index in tileLayout.PairIndices)
			{
				yield return tiles[index];
			}
		}

		private void OnIntroComplete()
		{
			if(tilesBase.All(tile => tile.IsActive))
			{
				UpdateTiles();
			}
		}

		private void OnSelectedTileEvent(Tile tile)
		{
			// A selection restarts the inactivity timer, but only if one is already pending.
			if(inactiveTimerCoroutine != null)
			{
				StopCoroutine(inactiveTimerCoroutine);
				inactiveTimerCoroutine = StartCoroutine(CheckHintTimer());
			}
			
			ClearHints();

			if(tile.IsSelected)
			{
				if(selectedTile1 == null)
				{
					selectedTile1 = tile;
				}
				else
				{
					selectedTile2 = tile;
					
					// Whether two tiles match is decided by the first tile's tile set.
					if(selectedTile1.TileSet.GetIsMatch(selectedTile1, selectedTile2))
					{
						OnMatch(selectedTile1, selectedTile2);

						selectedTile1 = selectedTile2 = null;
						
						UpdateTiles();

						// The completion check runs by name one second later, after the matched
						// tiles react.
						Invoke("CheckIsCompleted", 1f);
					}
					else
					{
						// On a mismatch the earlier tile is deselected and the new tile becomes
						// the first pick.
						selectedTile1.SetIsSelected(false);
						selectedTile1 = selectedTile2;
						selectedTile2 = null;
					}
				}
			}
			else
			{
				selectedTile1 = null;
				selectedTile2 = null;

				// Deselecting clears both picks and restarts the hint timer.
				CheckForHint();
			}
		}

		private void OnMatch(Tile tileA, Tile tileB)
		{
			if(sfxPlayer != null)
			{
				sfxPlayer.Play("mahjong_matched");
			}
			
			// Adding MaxLayerOffset draws matched tiles above the rest while they leave.
			tileA.UpdateOrder(grid.MaxLayerOffset + tileA.Order);
			tileB.UpdateOrder(grid.MaxLayerOffset + tileB.Order);

			tileA.ClearHighlight();
			tileB.ClearHighlight();
			
			tileA.ShowShadow(false);
			tileB.ShowShadow(false);
	
			tilesBase.RemoveTile(tileA);
			tilesBase.RemoveTile(tileB);

			if(hintPairsIt != null && hintPairsIt.Current != null && !hintPairsIt.Current.Contains(tileA, tileB))
			{
				hintPairsIt = null;
			}
			
			tileA.OnMatched();
			tileB.OnMatched();

			UpdateScore(tileA.transform.position);
		}

		private void UpdateScore(Vector3 position)
		{
			scoreFloatManager.ShowScore(matchScore, position);

			score += matchScore;

			mahjongView.ShowScore(score, true);
		}

		/// <summary>
		/// Checks the is completed.
		/// </summary>
		public void CheckIsCompleted()
		{
			if(GetIsCompleted())
			{
				OnComplete();
			}
		}

		private void OnComplete()
		{
			StopAllCoroutines();

			ShowPuzzleCompleteDialog();
		}

		private bool GetIsCompleted()
		{
			return tilesBase.Count == 0;
		}

		private void UpdateTiles()
		{
			tilesBase.UpdateFreeTiles();
			
			UpdateAvailableMatches();
			
			// A finished board stops here, so no reshuffle dialog opens after the last match.
			if(GetIsCompleted())
			{
				return;
			}

			if(matchingPairs.Count == 0)
			{
				StartCoroutine(ShowDialogReShuffle());
			}
			else
			{
				CheckForHint();

				var sw = new Stopwatch();
		
				sw.Start();
				
				// The solver runs here only so its result and duration can be logged; 1.234 s
				// prints as "01.23".
				var solveable = Solver.GetIsSolveable(tilesBase);

				sw.Stop();
				
				UnityEngine.Debug.LogFormat("solveable {0} elapsed {1:00}.{2:00}", solveable, sw.Elapsed.Seconds, sw.Elapsed.Milliseconds / 10);
			}
		}

		private IEnumerator ShowDialogReShuffle()
		{
			// Waits a frame, then locks input while the shuffle is computed.
			yield return YieldHelpers.EndOfFrame;
			
			tilesBase.SetInteractable(false);
			mahjongView.IsInteractable = false;

			// New faces are set before the dialog opens; closing it plays the shuffle animation
			// and then rescans the board.
			var result = AttemptShuffle();

			if(result)
			{
				dialogReshuffle.Load();
				
				dialogReshuffle.OnClose(delegate(DialogReshuffle dialog)
				{
					StartShuffle(delegate
					{
						UpdateTiles();

						tilesBase.SetInteractable(true);
						mahjongView.IsInteractable = true;
					});
				});
				
				dialogReshuffle.Open();
			}
			else
			{
				dialogNoMoreMoves.Load();
				
				dialogNoMoreMoves.OnClose(delegate(DialogNoMoreMoves dialog)
				{
					ReturnToMap(false);
				});

				dialogNoMoreMoves.Open();
			}
		}
		
		private void CheckForHint()
		{
			if(inactiveTimerCoroutine != null)
			{
				StopCoroutine(inactiveTimerCoroutine);
			}
			
			inactiveTimerCoroutine = StartCoroutine(CheckHintTimer());
		}

		private IEnumerator CheckHintTimer()
		{
			// Waits hintInactiveTimer with no selection before showing a hint.
			yield return YieldHelpers.Get(hintInactiveTimer);

			yield return YieldHelpers.EndOfFrame;

			ShowHint();
		}

		private void ShowHint()
		{
			// Leaves no hint when no pairs exist; this also keeps the wrap-around in GetHintPair
			// from recursing forever.
			if(!matchingPairs.Any())
			{
				return;
			}
			
			hintPair = GetHintPair();
			
			if(hintPair == null)
			{
				return;
			}

			EnableHint(true);

			showHintCoroutine = StartCoroutine(ShowHintTimer());
		}

		private TilePair GetHintPair()
		{
			TilePair hintPair = null;

			if(selectedTile1 != null)
			{
				// A hint prefers a pair containing the current pick; if none exists, the pick is
				// dropped.
				hintPair = matchingPairs.FirstOrDefault(tilePair => tilePair.Contains(selectedTile1));
				
				if(hintPair == null)
				{
					selectedTile1.SetIsSelected(false);
					selectedTile1 = null;
				}
			}
			
			if(hintPair == null)
			{
				if(matchingPairsIt.MoveNext())
				{
					hintPair = matchingPairsIt.Current;	
				}
				else
				{
					// At the end of the list the enumerator is reset and the first pair is taken,
					// so hints cycle.
					matchingPairsIt.Reset();
					return GetHintPair();
				}
			}

			return hintPair;
		}

		private void EnableHint(bool isEnabled)
		{
			if(hintPair != null)
			{
				if(hintPair.First != null)
				{
					hintPair.First.EnableHint(isEnabled);
				}

				if(hintPair.Second != null)
				{
					hintPair.Second.EnableHint(isEnabled);
				}
			}
		}

		private IEnumerator ShowHintTimer()
		{
			yield return YieldHelpers.Get(hintTimer);

			EnableHint(false);

			hintPair = null;
		}

		private void ClearHints()
		{
			if(hintPair != null)
			{
				EnableHint(false);

				// A non-null hintPair means ShowHint started this coroutine.
				StopCoroutine(showHintCoroutine);
				
				hintPair = null;
			}
		}

		private void UpdateAvailableMatches()
		{
			matchingPairs = tilesBase.GetMatchingPairs().ToList();
			// Replacing the list and its enumerator together keeps hints from reading an outdated
			// list.
			matchingPairsIt = matchingPairs.GetEnumerator();
			
			mahjongView.ShowMatches(matchingPairs.Count, true);
			mahjongView.ShowTilesRemain(tilesBase.Count, true);
		}

		/// <summary>
		/// Converts world point coordinates to grid row and column.
		/// </summary>
		/// <returns>The world to grid coordinates.</returns>
		/// <param name="point">Point.</param>
		public Vector3 WorldToGridCoordinates(Vector3 point)
		{
			// Dividing the offset from the board by the half-tile size gives fractional columns
			// and rows: 1.5 units right with HalfTileWidth 0.5 gives 3.
			var x = (point.x - board.transform.position.x) / grid.HalfTileWidth;
			var y = (point.y - board.transform.position.y) / grid.HalfTileHeight;

			return new Vector3(x, y);
		}
		
		public Vector3 GridToWorldCoordinates(int row, int col)
		{
			// Measured from this controller's transform, not the board, plus the grid Offset, with
			// z 0.
			var x = transform.position.x + (col * grid.HalfTileWidth);
			var y = transform.position.y + (row * grid.HalfTileHeight);
			
			return new Vector3(x + grid.Offset.x, y + grid.Offset.y, 0);
		}

		/// <summary>
		/// Gets the local position from the tile position.
		/// </summary>
		/// <returns>The local position.</returns>
		/// <param name="tilePosition">Tile position.</param>
		public Vector3 GridToLocalPosition(TilePosition tilePosition)
		{
			// Same placement formula that Start uses for each tile's GridPosition.
			var x = grid.Offset.x + (tilePosition.Col * grid.HalfTileWidth) + grid.Spacing.x * tilePosition.Layer;
			var y = grid.Offset.y + (tilePosition.Row * grid.HalfTileHeight) + grid.Spacing.y * tilePosition.Layer;

			var z = (tilePosition.Layer > 0 ? -tilePosition.Layer : 0) + 90;
			
			return new Vector3(x, y, z);
		}
		
		/// <summary>
		/// Determines whether the specified point is inside the grid bounds.
		/// </summary>
		/// <returns><c>true</c> if this instance is inside grid bounds the specified point; otherwise, <c>false</c>.</returns>
		/// <param name="point">Point.</param>
		public bool GetIsInsideGridBounds(Vector3 point)
		{
			var minX = transform.position.x;
			var maxX = minX + grid.Width;

			var minY = transform.position.y;
			var maxY = minY + grid.Height;

			// Edges count as inside; the rectangle starts at this transform and spans the grid's
			// Width and Height.
			return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
		}

		/// <summary>
		/// Determines whether the specified row and col are inside the grid bounds.
		/// </summary>
		/// <returns><c>true</c> if this instance is inside grid bounds the specified row col; otherwise, <c>false</c>.</returns>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		public bool GetIsInsideGridBounds(int row, int col)
		{
			// Sub-cell ranges include 0 and exclude MaxSubCols and MaxSubRows.
			return col >= 0 && col < grid.MaxSubCols && row >= 0 && row < grid.MaxSubRows;
		}
		
	}
}
