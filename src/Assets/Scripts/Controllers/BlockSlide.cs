/*
 * Runs a sliding-block puzzle: Start builds one Block per layout entry under the grid and wires
 * drag, key-exit and button events, and each drag is turned into a MoveBlock call that tweens the
 * block and updates its row and column when the tween ends. Grid cells map to local positions
 * through GetPosition, with rows growing upward. Hints run a solver on a worker thread from the
 * GetSolution coroutine and cache the solution, so a later hint first looks up the current board
 * in it. The blocks list keeps layout order, which restart and the solver's block indices both
 * depend on.
 */
using DG.Tweening;
using GameKit.Misc;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.BlockSlide.Solver;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.UI;
using Block = RoadTrip2017.MiniGames.BlockSlide.Block;
using SolverBlock = RoadTrip2017.MiniGames.BlockSlide.Solver.Block;

namespace RoadTrip2017.Controllers
{
	public class BlockSlide : MiniGameBase
	{
		/// <summary>
		/// Size of one grid cell; GetPosition multiplies cell coordinates and block extents by it.
		/// </summary>
		[SerializeField]
		private Vector2 blockSize;

		/// <summary>
		/// Tween time per cell travelled, so longer slides take proportionally longer.
		/// </summary>
		[SerializeField, Range(0, 1)]
		private float duration;

		[SerializeField]
		private Ease easing;

		public bool IsExitOpen { get; set; }
		/// <summary>
		/// True from the start of a block tween until its completion callback; drags are ignored
		/// meanwhile.
		/// </summary>
		public bool IsMoving { get; set; }

		private readonly List<Block> blocks = new List<Block>();

		public BlockSlide() {
		}

		[SerializeField]
		private Views.BlockSlide blockSlideView;

		[SerializeField] 
		private RectTransform grid;

		[SerializeField]
		private BlockSlideLayout layout;

		[SerializeField]
		private PopupMatch3 popupMatch3;

		[SerializeField]
		private HintBlock hintBlockPrefab;

		public BlockSlideLayout Layout {
			get { return layout; }
		}
	
		private int numMoves;

		/// <summary>
		/// Set by GetSolution to the solution's boards after the first one; SolutionStep and
		/// GetSolutionStep advance it one move per call.
		/// </summary>
		private int solutionIndex;
		private float time;
		private IEnumerator<Board> solutionMovesEnumerator;
		/// <summary>
		/// Cached solver result, written by the worker thread in GetSolution and reused by later
		/// hint clicks.
		/// </summary>
		private BoardSolution solution;
		private HintBlock hintBlock;

		public void Start() {
			if (gameManager != null) {
				// A layout from the game manager replaces the serialized one when it returns
				// non-null.
				layout = gameManager.GetLayoutForBlockSlide() ?? layout;
			}
			IsPaused = true;

			foreach (LayoutInfo info in layout.GridLayout) {
				// Blocks are added in layout order, so blocks[i] pairs with GridLayout[i] as long
				// as each entry yields one block.
				Block block = Instantiate(info.Prefab, grid.transform);
				if (block != null) {
					block.Setup(GetPosition(block, info.Row, info.Col));
					block.ReparentShadow(grid);
					block.Row = info.Row;
					block.Col = info.Col;
					block.DragEvent += OnDragEvent;

					Key key = block as Key;
					if (key != null) {
						key.ExitEvent += KeyOnExitEvent;
						key.ExitOpenEvent += KeyOnExitOpenEvent;
					}

					blocks.Add(block);
				}
			}

			// Listeners are cleared first so repeated Start calls do not stack handlers.
			blockSlideView.HintButton.onClick.RemoveAllListeners();
			blockSlideView.HintButton.onClick.AddListener(OnHintButtonClicked);

			blockSlideView.RestartButton.onClick.RemoveAllListeners();
			blockSlideView.RestartButton.onClick.AddListener(OnRestartButtonClicked);

			sceneName = userSettings.CurrentSceneName;
			Setup(blockSlideView, OnFadeInComplete, OnPause);
		}

		private void OnHintButtonClicked() {
			if (solution == null) {
				StartCoroutine(GetSolution());
			} else {
				var current = new Board();
				current.Populate(blocks);

				var containsState = false;
				// Looks for the live board inside the cached solution; if it is absent the player
				// has left the solved path and a fresh solve starts.
				using (IEnumerator<Board> moves = solution.Moves.GetEnumerator()) {
					// MoveNext runs before the flag is tested, so after a match the enumerator
					// steps once more and Current becomes the board after the matching state,
					// which is the next move to show; ShowSolutionStep ignores a null step.
					while (moves.MoveNext() && !containsState) {
						if (moves.Current != null) {
							containsState = moves.Current.Equals(current);
						}
					}

					if (containsState) {
						ShowSolutionStep(moves.Current);
					}
				}

				if (!containsState) {
					StartCoroutine(GetSolution());
				}
			}
		}

		private void SolutionStep() {
			int index = 0;
			int distance = 0;
			SolverBlock.Direction direction = SolverBlock.Direction.Left;

			if (GetSolutionStep(ref index, ref distance, ref direction)) {
				Block block = blocks[index];

				switch (direction) {
					case SolverBlock.Direction.Up:
						// Up adds to Row because rows count upward; e.g. Row 1 moved Up by 2
						// targets Row 3.
						MoveBlock(block, block.Row + distance, block.Col, distance);
						break;
					case SolverBlock.Direction.Down:
						MoveBlock(block, block.Row - distance, block.Col, distance);
						break;
					case SolverBlock.Direction.Left:
						MoveBlock(block, block.Row, block.Col - distance, distance);
						break;
					case SolverBlock.Direction.Right:
						MoveBlock(block, block.Row, block.Col + distance, distance);
						break;
				}
			}
		}

		/// <summary>
		/// Copies the next solution board's block index, distance and direction into the ref
		/// arguments; returns false and leaves them unchanged when the moves run out or the board
		/// is null.
		/// </summary>
		private bool GetSolutionStep(ref int index, ref int distance, ref SolverBlock.Direction direction) {
			if (solutionMovesEnumerator.MoveNext()) {
				Board moveState = solutionMovesEnumerator.Current;

				if (moveState != null) {
					index = moveState.BlockIndex;
					distance = moveState.BlockDistance;
					direction = moveState.BlockDirection;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Disables input, shows a solving popup, then waits one end-of-frame and one more frame
		/// before snapshotting the board so the popup can appear first.
		/// </summary>
		public IEnumerator GetSolution() {
			blockSlideView.IsInteractable = false;
			SetIsInteractable(false);

			var popup = Instantiate(popupMatch3, blockSlideView.transform);
			if (popup != null) {
				RectTransform rt = blockSlideView.LightImage.GetComponent<RectTransform>();
				popup.RectTransform.SetSiblingIndex(rt.GetSiblingIndex() + 1);
				yield return popup.Open(ScriptLocalization.Get("BLOCKSLIDE_SOLVING"));
			}

			yield return YieldHelpers.EndOfFrame;

			var sw = new Stopwatch();
			sw.Start();

			var board = new Board();
			board.Populate(blocks);
			board.DebugDump();

			var lockHandle = new object();
			var done = false;
			yield return null;

			// The solver runs off the main thread; only the done flag is shared under the lock,
			// and the coroutine polls it once per frame.
			var thread = new UnityThread(() => {
				var solver = new RoadTrip2017.MiniGames.BlockSlide.Solver.Solver();
				solution = solver.Solve(board);

				lock (lockHandle) {
					done = true;
				}
			});
			thread.Start();

			// abort coroutine after 60 seconds, to avoid locking up the game
			var time = 60f;
			while (time > 0) {
				time -= Time.deltaTime;
				yield return null;
				lock (lockHandle) {
					if (done) {
						break;
					}
				}
			}

			// If 60 seconds of frame time pass first, the thread is aborted and solution may stay
			// null, so no hint is shown.
			if (thread.IsAlive) {
				thread.Abort();
			}

			sw.Stop();

			if (solution != null) {
				foreach (Board m in solution.Moves) {
					m.DebugDump();
				}

				UnityEngine.Debug.LogFormat("solution in {0} steps, elapsed {1:00}:{2:00}.{3:00}", solution.MoveCount,
					sw.Elapsed.Minutes, sw.Elapsed.Seconds, sw.Elapsed.Milliseconds/10);

				// The first board is the starting state, so it is skipped and the hint shows board
				// index 1, the first actual move.
				solutionMovesEnumerator = solution.Moves.Skip(1).GetEnumerator();
			
				ShowSolutionStep(solution.Moves.ElementAtOrDefault(1));
			}

			if (popup != null) {
				popup.Close();
			}

			blockSlideView.IsInteractable = true;
			SetIsInteractable(true);
		}

		private void ShowSolutionStep(Board step) {
			if (step == null) {
				return;
			}

			// The hint button stays disabled until ClearSolutionStep removes the hint.
			blockSlideView.HintButton.interactable = false;

			var index = step.BlockIndex;
			var distance = step.BlockDistance;
			var direction = step.BlockDirection;
			var block = blocks[index];
			if (block != null) {
				hintBlock = Instantiate(hintBlockPrefab, grid.transform);
				if (hintBlock != null) {
					// The hint block gets GetPosition as a callback so it places itself in the
					// same grid coordinates as real blocks.
					hintBlock.Setup(block, direction, distance,
						(Block block1, int r, int c) => GetPosition(block1, r, c));
				}
			}
		}

		/// <summary>
		/// Called after each handled drag, so any visible hint disappears once the player moves.
		/// </summary>
		private void ClearSolutionStep() {
			if (hintBlock == null) {
				return;
			}

			hintBlock.Clear();
			hintBlock = null;
			blockSlideView.HintButton.interactable = true;
		}

		private void OnRestartButtonClicked() {
			// Puts each block back at its layout cell by index, relying on blocks and GridLayout
			// sharing order.
			for (var i = 0; i < blocks.Count; i++) {
				Block block = blocks[i];
				LayoutInfo info = layout.GridLayout[i];
				block.Reset(GetPosition(block, info.Row, info.Col));
				block.ReparentShadow(grid);
				block.Row = info.Row;
				block.Col = info.Col;
			}
			
			numMoves = 0;
			blockSlideView.ShowMoves(numMoves);
		}

		private void KeyOnExitOpenEvent(bool isOpen) {
			IsExitOpen = isOpen;
			blockSlideView.ShowExitOpen(isOpen);
			// Hints are disabled while the exit is open.
			blockSlideView.HintButton.interactable = !isOpen;
		}

		private void KeyOnExitEvent(Key key) {
			// Unsubscribing first means this key can complete the puzzle only once.
			key.ExitEvent -= KeyOnExitEvent;
			PlaySfx("unlock");
			OnComplete();
		}

		private void OnComplete() {
			IsCompleted = true;
			ShowPuzzleCompleteDialog();
		}

		/// <summary>
		/// isInteractable true unpauses and enables every block; false pauses and locks them.
		/// </summary>
		private void OnPause(bool isInteractable) {
			IsPaused = !isInteractable;
			SetIsInteractable(isInteractable);
		}

		protected override void OnFadeInComplete() {
			ShowHowToPlayDialog(
				() => OnPause(false),
				() => {
					OnPause(true);
					StartSkipTimer();
				});
		}

		public Vector2 GetPosition(Block block, int row, int col) {
			// Returns the block's centre: with a cell width of 100, col 2 and Width 2 give x = 200
			// + 100 = 300.
			float x = col*blockSize.x + block.Width*0.5f*blockSize.x;
			float y = row*blockSize.y + block.Height*0.5f*blockSize.y;
			return new Vector2(x, y);
		}

		private void SetIsInteractable(bool isInteractable) {
			foreach (Block block in blocks) {
				block.IsInteractable = isInteractable;
			}
		}

		/// <summary>
		/// Moves the dragged block as far as it can go in the drag direction, stopping at the block
		/// or edge the raycast hit.
		/// </summary>
		private void OnDragEvent(Block block, Vector2 direction, RaycastHit2D raycast) {
			if (IsMoving) {
				return;
			}

			if (raycast.collider == null) {
				return; 
			}

			var row = block.Row;
			var col = block.Col;
			UnityEngine.Debug.LogFormat("drag {0} collider {1} row {2} col {3} row2 {4} col2 {5}", block, raycast.collider, row, col, block.Row2, block.Col2);

			Block other = raycast.collider.GetComponent<Block>();

			if (other != null) {

				UnityEngine.Debug.LogFormat("other {0} row {1} col {2} row2 {3} col2 {4}", other, other.Row, other.Col, other.Row2, other.Col2);

				if (direction == Vector2.left) {
					// Left stops one column past the hit block's right column Col2: block Col 5
					// and other Col2 2 give target column 3, distance 2.
					MoveBlock(block, row, other.Col2 + 1, block.Col - (other.Col2 + 1));
				}
				
				if (direction == Vector2.right) {
					// Right stops so the block's right side touches the other block's left column.
					MoveBlock(block, row, other.Col - block.Width, other.Col - block.Width - block.Col);
				}
								
				if (direction == Vector2.up) {
					MoveBlock(block, other.Row - block.Height, col, other.Row - block.Height - block.Row);
				}

				if (direction == Vector2.down) {
					MoveBlock(block, other.Row2 + 1, col, block.Row - (other.Row2 + 1));
				}
			} else {
				var edge = raycast.collider.GetComponent<EdgeCollider2D>();

				if (edge != null) {
					UnityEngine.Debug.LogFormat("edge {0}", edge);
					
					// A hit on the edge collider slides to the grid boundary: column or row 0, or
					// MaxCols/MaxRows minus the block's size.
					if (direction == Vector2.left) {
						MoveBlock(block, row, 0, block.Col);
					}
					
					if (direction == Vector2.right) {
						
						var col_ = (layout.MaxCols - block.Width);
						
						MoveBlock(block, row, col_, col_ - block.Col);
					}
					
					if (direction == Vector2.up) {
						
						var row_ = layout.MaxRows - block.Height;
						
						MoveBlock(block, row_, col, row_ - block.Row);
					}
					
					if (direction == Vector2.down) {
						MoveBlock(block, 0, col, block.Row);
					}

				} else {
					var key = block as Key;
					// Only a Key can pass through the collider named exit; it is sent to column 7
					// with the distance measured from its current column.
					if (key != null && raycast.collider.name.Equals("exit")) {
						UnityEngine.Debug.LogFormat("EXIT");

						MoveBlock(block, row, 7, 7-block.Col);
					}
				}
			}

			ClearSolutionStep();
		}

		private void MoveBlock(Block block, int row, int col, int distance) {
			// A zero distance returns early, so it neither counts as a move nor sets IsMoving.
			if (distance == 0) {
				return;
			}

			IsMoving = true;
			UnityEngine.Debug.LogFormat("moving {0} to row {1} col {2} distance {3}", block, row, col, distance);
			
			// E.g. duration 0.1 and distance 3 give a 0.3 second tween.
			var t = duration*distance;
			block.Move(GetPosition(block, row, col), t, easing, () => {
				// Row and Col change only when the tween completes, so logic reading them during
				// the slide still sees the old cell.
				block.Row = row;
				block.Col = col;
			
				IsMoving = false;
			});

			PlaySfx("tab_click");
			// The move counter rises as soon as a move starts, not when it finishes.
			blockSlideView.ShowMoves(++numMoves);
		}
	}
}
