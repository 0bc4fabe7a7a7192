/*
 * Runs one block-placement puzzle round. Touch input picks a block from the tray and drags it; on
 * release the block is dropped on free board tiles, fed to the yumyum, or snapped back to where it
 * was picked up. Placing a block runs as a coroutine that locks the scene, fills the tiles, clears
 * full lines, scores, may spawn or detonate bombs in bomb mode, refreshes the tray, and ends the
 * game when no tray block fits. The NewGame variants reset or restore the shared score, gem and
 * save-data counters before building the board, and raise static events that other components
 * listen to. Idle time starts a looping hint and a wink-then-sleep face sequence, and the next
 * input stops both. At game end, gems are paid out, high scores, achievements and analytics are
 * recorded, and the result, unlock and present popups are chained.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using PriveLio.Store;

public class BlockJam : MonoBehaviour
{
	// CONSTANT //
	const string					PLAY_TIME_KEY = "PLAY_TIME_SEC";
	/// <summary>
	/// Upper bound on attempts to fetch the server time in coSaveScoreToWeeklyTournament.
	/// </summary>
	const int						LOAD_TIME_RETRY_COUNT = 100;
	/// <summary>
	/// The fan-letter popup may appear on games whose total played count is a multiple of this,
	/// e.g. the 50th and 100th, and only while no fan-letter reward has been claimed.
	/// </summary>
	const int						FANLETTER_SHOW_INTERVAL = 50;

	public delegate void			BlockJamInputEvent();
	/// <summary>
	/// Raised after each block is placed on the board, once the block is abandoned and before
	/// bombs, tray refresh and the end-of-game check.
	/// </summary>
	public static event BlockJamInputEvent OnDidPlaceBlock;

	public delegate void			BlockJamScoreEvent(int i);
	/// <summary>
	/// Carries the running total, not the amount just added.
	/// </summary>
	public static event BlockJamScoreEvent OnUpdateScore;
	/// <summary>
	/// Carries the stored high score and is raised whether or not it changed.
	/// </summary>
	public static event BlockJamScoreEvent OnUpdateHighScore;
	
	public delegate void			BlockJamStateEvent();
	/// <summary>
	/// Raised at the end of every NewGame variant except NewGameForUndo.
	/// </summary>
	public static event BlockJamStateEvent OnNewGame;
	public static event BlockJamStateEvent OnEndGame;
	
	public delegate void			BlockJamTutorialEvent(List<int>[] l);
	/// <summary>
	/// Only raised in tutorial mode, with the removable lines computed after the block is placed
	/// but before they are cleared.
	/// </summary>
	public static event BlockJamTutorialEvent OnGetRemoveableLines;
	
	public Camera					cam;
	public Board					board;
	public BlockManager				blockManager;
	public GameObject				endGameNotice;
	public TextMesh					endGameNoticeLabel;
	public GameObject[]				endGameNoticeIcons;
	public Transform				scoreFeedbackContainer;
	public tk2dSlicedSprite			detonateCover;
	public TMFace					face;
	public TutorialYumyum			tutorialYumyum;
	public Yumyum					yumyum;
	/// <summary>
	/// Every entry gets its item-count bubble refreshed when a fresh game starts.
	/// </summary>
	public BJUndo[]					undo;
	/// <summary>
	/// Lets input work while the scene curtain is up, sends finished games back to the stored
	/// tutorial plan instead of the end-of-game flow, and skips yumyum hover handling.
	/// </summary>
	public bool						isTutorialMode = false;

	public enum ENDGAME_TYPE
	{
		DEFAULT,
		BOMB
	}

	/// <summary>
	/// Block currently held; set on the first pressed frame and cleared when it is placed, eaten or
	/// snapped back. Non-null means a drag is in progress.
	/// </summary>
	Block							selectedBlock;
	/// <summary>
	/// World position at pick-up, used to snap the block back to its tray slot.
	/// </summary>
	Vector3							selectedBlockOriginPos;
	/// <summary>
	/// Velocity state that Vector3.SmoothDamp carries between frames while dragging.
	/// </summary>
	Vector3							selectVelocity = Vector3.zero;
	/// <summary>
	/// Base size of the yumyum box collider; hovering enlarges it and eating or leaving restores
	/// it.
	/// </summary>
	Vector3							yumyumColliderSize = Vector3.one * 2f;

	int								tutorialModeIndex = 0;
	/// <summary>
	/// Kept so a finished tutorial board can be rebuilt with the same plan and index.
	/// </summary>
	int[][]							tutorialPlan;
		
	int								currentScore = 0;
	/// <summary>
	/// Makes the having-fun popup appear at most once per lifetime of this component.
	/// </summary>
	bool							hadAppearHavingFunPopup = false;

	/// <summary>
	/// Seconds since the last frame with mouse input; passing the hint threshold starts the hint
	/// and face sequences.
	/// </summary>
	float							noInputSec = 0f;
	/// <summary>
	/// True while the idle sequences run, so they are built only once per idle stretch.
	/// </summary>
	bool							hintEnabled = false;
	Sequence						hintSeq = null;
	Sequence						faceSeq = null;

	BJConst.GAME_MODE				gameMode;
	int								currentGainedGem = 0;
	
	/// <summary>
	/// Limits the automatic present popup to once per lifetime of this component.
	/// </summary>
	bool							didShowPresentPopupAutomatically = false;
	
	public BJConst.GAME_MODE		GameMode { get { return gameMode; } }
	public int						CurrentScore { get { return currentScore; } }
	public int						CurrentGainedGem { get { return currentGainedGem; } }
	
	/// <summary>
	/// Flag for the score-upload retry loop: once the server time is fetched, the loop stops asking
	/// again.
	/// </summary>
	bool 	didSuccessLoadTimeData = false;
		
	void Awake()
	{
		// Only asserts that every inspector reference is assigned; nothing here creates them.
		CheckInspectorMemebr();
	}
	
	void OnEnable()
	{
		// Paired with the removal in OnDisable so a disabled instance is not restarted by the side
		// menu.
		SideMenuOverlayHandler.OnRestart += OnRestart;
	}
	
	void OnDisable()
	{
		SideMenuOverlayHandler.OnRestart -= OnRestart;
	}

	void Update()
	{
		bool inputCheck = TrackingTouchState();
		// screen-touch state check
		if (false == inputCheck)
		{
			// TrackingTouchState is true while the button is held and on its release frame, so
			// only frames with no press count toward idle time.
			noInputSec += Time.deltaTime;
		}
		else
		{ 
			noInputSec = 0f;
			hintEnabled = false;

			if (null != hintSeq)
			{
				// Completing before killing lets the sequence finish its current step. faceSeq is
				// only completed, which fires its OnComplete and so StopSleepAnimation.
				hintSeq.Complete();
				hintSeq.Kill();
				hintSeq = null;			
			}
			
			if (null != faceSeq)
			{
				faceSeq.Complete();
				faceSeq = null;
			}
		}

		if (false == hintEnabled && noInputSec > BJConst.HINT_TIMER_NOINPUT_SEC)
		{
			// Hint-animation State
			hintEnabled = true;

			// Loops forever: call ShowHint, wait the repeat interval, and repeat until input kills
			// it.
			hintSeq = new Sequence();
			hintSeq.AppendCallback
			(() =>
			{
				ShowHint();
			});
			hintSeq.AppendInterval(BJConst.HINT_TIMER_REPEAT_SEC);
			hintSeq.loops = -1;
			hintSeq.Play();
			
			// Face-animation State
			faceSeq = new Sequence(new SequenceParms()
			.OnComplete
			(() =>
			{
				StopSleepAnimation();
			}));
			faceSeq.AppendCallback
			(() =>
			{
				StartCoroutine("coAnimateFaceWink");
			});
			faceSeq.AppendInterval(BJConst.WINK_TIMER_SEC);
			faceSeq.AppendCallback
			(() =>
			{
				// repeat
				StartCoroutine("coAnimateFaceWink");
			});
			faceSeq.AppendInterval(BJConst.WINK_TIMER_SEC);
			faceSeq.AppendCallback
			(() =>
			{
				// repeat
				StartCoroutine("coAnimateFaceWink");
			});
			faceSeq.AppendInterval(BJConst.WINK_TIMER_SEC);
			// After three winks spaced by BJConst.WINK_TIMER_SEC, the face goes to sleep.
			faceSeq.AppendCallback
			(() =>
			{
				AnimateFaceSleep();
			});
			// The very long trailing interval keeps the sequence from completing by itself, so
			// StopSleepAnimation only runs when input completes it.
			faceSeq.AppendInterval(1e7f);
			faceSeq.Play();
		}
	}
	
	void OnRestart()
	{
		// Restarts with the current board dimensions.
		NewGame(board.Width, board.Height);
	}
	
	/// <summary>
	/// Starts a fresh game: new seed, reset counters, play-time timer, empty board, fresh tray and
	/// cleared previous-move saves, then an immediate save. The seed is set before anything is
	/// generated, and the board exists before the save and the warning check read it.
	/// </summary>
	public void NewGame(int _width, int _height)
	{
		// Random.Range with int bounds excludes the max, so the seed is 1 to 1000. It is kept in
		// save data and logged with the final score at game end.
		DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed = UnityEngine.Random.Range(1, 1001);
		PriveLio.BMTool.Seed = DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed;
		
		DWATTHelper.startStageEvent(GetDWATTStageEventName());
		
		gameMode = BJHelper.CurrentMode;
		currentScore = 0;
		currentGainedGem = 0;
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 0;
		DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount = BJConst.MAX_YUMYUM_COUNT_PER_PLAY;
		DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount = BJConst.MAX_UNDO_COUNT_PER_PLAY;

		SetPlayTimeTimer();

		// Old tiles are released before the new grid is generated.
		board.AbandonAllTiles();
		board.GenerateBoard(_width, _height);
		blockManager.TurnOn();
		
		yumyum.UpdateItemCountBubble();
		
		foreach (var undo in this.undo)
			undo.UpdateItemCountBubble();

		ResetPreviousMoveData();
		Scene.SendMessage<PlaySceneHandler>("SaveGame");

		CheckNeedWarning();

		// Event invoke
		if (null != OnNewGame)
			OnNewGame();
	}

	/// <summary>
	/// Same steps as NewGame, but the board is built from _plan instead of empty.
	/// </summary>
	public void NewGame(int _width, int _height, int[][] _plan)
	{
		DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed = UnityEngine.Random.Range(1, 1001);
		PriveLio.BMTool.Seed = DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed;

		DWATTHelper.startStageEvent(GetDWATTStageEventName());
		
		gameMode = BJHelper.CurrentMode;
		currentScore = 0;
		currentGainedGem = 0;
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 0;
		DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount = BJConst.MAX_YUMYUM_COUNT_PER_PLAY;
		DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount = BJConst.MAX_UNDO_COUNT_PER_PLAY;

		SetPlayTimeTimer();

		board.AbandonAllTiles();
		board.GenerateBoard(_width, _height, _plan);
		blockManager.TurnOn();

		yumyum.UpdateItemCountBubble();
		
		foreach (var undo in this.undo)
			undo.UpdateItemCountBubble();

		ResetPreviousMoveData();
		Scene.SendMessage<PlaySceneHandler>("SaveGame");

		CheckNeedWarning();

		// Event invoke
		if (null != OnNewGame)
			OnNewGame();
	}

	/// <summary>
	/// Resumes a saved game by restoring the seed, score, gems, tray state and board. Unlike
	/// NewGame, it does not reset save-data counters, clear previous moves or save.
	/// </summary>
	public void NewGameForSave(int _width, int _height, int[][] _plan, int[][] _blockManageState, int _score, int _drawedBlockCount, int _playedSec, int _currentGainedGem,
		int _LastSeed )
	{
		PriveLio.BMTool.Seed = _LastSeed;

		DWATTHelper.startStageEvent(GetDWATTStageEventName());

		gameMode = BJHelper.CurrentMode;
		currentScore = _score;
		currentGainedGem = _currentGainedGem;

		// Here the tray is restored before the board is generated, the reverse of NewGame.
		blockManager.TurnOnForSave(_blockManageState);
		board.AbandonAllTiles();		
		board.GenerateBoard(_width, _height, _plan);

		SetPlayTimeTimer();
		// The play-time timer is registered fresh, then offset by the negative of _playedSec.
		BMRegenTimer.AddSeconds(PLAY_TIME_KEY, -_playedSec);

		// Restores the static draw count that is reported to analytics at game end.
		Block.drawCount = _drawedBlockCount;

		CheckNeedWarning();

		// Event invoke
		if (null != OnNewGame)
			OnNewGame();
	}

	/// <summary>
	/// Tutorial boards skip the seed, analytics, mode, gem and item-count setup. The plan and index
	/// are kept so coProcessEndGame can restart the same tutorial.
	/// </summary>
	public void NewGameForTutorial(int _width, int _height, int[][] _plan, int _modeIndex)
	{
		currentScore = 0;
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 0;

		Scene.SendMessage<PlaySceneHandler>("SaveGame");
		
		tutorialModeIndex = _modeIndex;		
		tutorialPlan = _plan;

		board.AbandonAllTiles();
		board.GenerateBoard(_width, _height, _plan);
		blockManager.TurnOnForTutorial(_modeIndex);

		// Event invoke
		if (null != OnNewGame)
			OnNewGame();
	}

	/// <summary>
	/// Rebuilds the board and tray from an undo snapshot and saves. It raises no OnNewGame and
	/// leaves the play-time timer running.
	/// </summary>
	public void NewGameForUndo(int _width, int _height, int[][] _plan, int[][] _blockManageState, int _score, int _currentGainedGem)
	{
		this.gameMode = BJHelper.CurrentMode;
		currentScore = _score;
		currentGainedGem = _currentGainedGem;

		blockManager.TurnOnForSave(_blockManageState);		
		board.AbandonAllTiles();		
		board.GenerateBoard(_width, _height, _plan);

		Scene.SendMessage<PlaySceneHandler>("SaveGame");

		CheckNeedWarning();
	}

	/// <summary>
	/// Once the yumyum tutorial is finished, sets the face and music pitch from how many tray
	/// blocks still fit. Exactly one plays the OTL face and raises pitch to 1.2; any other count
	/// returns to idle at 1.0. The music name follows the mode, e.g. CLASSIC gives bgm_classic.
	/// </summary>
	public void CheckNeedWarning()
	{
		bool needWarning = this.GetPlaceableBlockCount() == 1;
		if (false == this.DidAchieveYumyumTutorial())
			return;
		
		if (needWarning)
		{
			this.face.AnimateOTL();
		}
		else
		{
			this.face.StopOTLAnimation();
			this.face.AnimateIdle();
		}
		
		// play sound
		float pitch			= needWarning ? 1.2f : 1.0f;
		string bgmName		= string.Format("bgm_{0}", this.gameMode.ToString().ToLower());
		BMSound.Instance.SetPitch(bgmName, pitch, true);
	}

	/// <summary>
	/// A held button drives BeginBlockMove every frame, and the release frame drives EndBlockMove
	/// once. GetMouseButton is false on the release frame, so the two branches never both run.
	/// </summary>
	bool TrackingTouchState()
	{
		if (Input.GetMouseButton(0))
		{
			BeginBlockMove();
			return true;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			EndBlockMove();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs every frame the button is held. The first frame picks the block under the pointer,
	/// turns off colliders and completes running block tweens. Later frames move the block toward
	/// the pointer and show its landing shadow.
	/// </summary>
	void BeginBlockMove()
	{
		if (Scene.IsCurtain() && false == isTutorialMode)
			return;

		// 선택된 블록이 없는 경우
		if (null == selectedBlock)
		{
			// 선택된 블록을 지정합니다.
			tk2dUIItem uiItem = tk2dUIManager.Instance.PressedUIItem;
			if (null == uiItem)
				return;

			BlockTile blockTile = uiItem.GetComponent<BlockTile>();
			if (null == blockTile)
				return;
				
			// The pressed UI item is a single tile; its parent holds the Block.
			Block block = blockTile.transform.parent.GetComponent<Block>();
			if (null == block)
				return;
			
			selectedBlock = block;
			selectedBlockOriginPos = block.transform.position;
			AnimateSelcetedBlockScale(Vector3.one, 0.01f);
					
			selectedBlock.SetEnableChildCollider(false);
			// With block colliders off, the raycasts in CheckTargetBoardTile and CheckYumyumArea
			// hit board tiles and the yumyum instead of other blocks.
			SetEnableNonSelectedBlocksChildCollider(false);

			selectedBlock.ActiveTilesDropShadow(true);

			// Animation check and complete
			CompleteAllBlocksAllTweens();

			// 선택한 블록을 스케일 다운 합니다.
			selectedBlock.AnimateTileScale(0.9f);

			BMSoundHelper.Play("pick");
		}
		else
		{
			// Drag input is ignored while the block is snapping.
			if (selectedBlock.IsSnapping)
				return;
				
			CheckYumyumWhenBeginBlockMove();

			// 터치(or 클릭)한 곳이 여기 계십니다 = 화면 선택 블록...
			Vector3 targetPos = GetSelectedBlockPickUpPos();
			
			// A smooth time of 0.01 s makes the block follow the pointer almost immediately.
			selectedBlock.transform.position = Vector3.SmoothDamp(selectedBlock.transform.position, targetPos, ref selectVelocity, 0.01f);

			// Shadows are cleared and redrawn each frame so only the current landing spot shows.
			board.HideAllShadows();
			List<BoardTile> bt = CheckTargetBoardTile(selectedBlock);
			if (null != bt)
			{
				for (int i = 0; i < bt.Count; ++i)
					bt[i].ShowShadow(this.selectedBlock);
			}
		}
	}
	
	/// <summary>
	/// Runs on the release frame. The hint timer is re-registered first, even when nothing is
	/// selected.
	/// </summary>
	void EndBlockMove()
	{
		SetTimerWithSec(BJConst.HINT_TIMER_NOINPUT_SEC);

		if (Scene.IsCurtain() && false == isTutorialMode)
			return;
		
		if (null == selectedBlock)
			return;
			
		if (selectedBlock.IsSnapping)
			return;
		
		// screen-touch state off
		// 먹는 블록이 선택됬고 놓았을 때, 한번만 호출됩니다.
		if (CheckYumyumWhenEndBlockMove())
		{
			// Dropped on the yumyum: coProcessYumyum handles the block from here.
			SetEnableNonSelectedBlocksChildCollider(true);
			return;	
		}

		// 블록이 배치될 수 있는 영역을 확인합니다.
		List<BoardTile> targetTiles = CheckTargetBoardTile(selectedBlock);
		// Colliders come back only after the raycast check, since enabled block colliders would be
		// hit instead of the board.
		SetEnableNonSelectedBlocksChildCollider(true);

		// 블록이 배치될 수 없는 영역일 경우 블록을 최초 생성위치로 되돌립니다.
		if (null == targetTiles)
		{
			// 못 배치했다, 원래자리로 돌리자
			ResetSelectedBlockWithSound();
			return;
		}
		
		// 블록이 배치될 수 있는 영역일 경우 애니메이션 후 배치 절차를 실시합니다.	
		StartCoroutine(coPlaceBlock(targetTiles));
	}
	
	/// <summary>
	/// Puts the selected block back in its tray slot: restores the mode colour (hovering the yumyum
	/// dims it), snaps to the origin, returns to tray scale and clears the selection. A block must
	/// be selected when this is called.
	/// </summary>
	void ResetSelectedBlockWithSound(bool playSound = true)
	{
		if (playSound)
			BMSoundHelper.Play("cannot");
		
		selectedBlock.SetTilesColor(BJHelper.GetCurrentModeColor((int)selectedBlock.Type));
		selectedBlock.SnapTo(selectedBlockOriginPos);
		AnimateSelcetedBlockScale(BJConst.BLOCK_GEN_SIZE);
			
		selectedBlock.ActiveTilesDropShadow(false);
		selectedBlock.AnimateTileScale(1f);
		
		selectedBlock = null;
		
		board.HideAllShadows();
	}

	/// <summary>
	/// All-or-nothing check. Each tile of the selected block is projected to screen space and
	/// raycast. If any tile lands off the board, or on a disabled, occupied or refusing tile, the
	/// whole result is null. Otherwise the list follows the order of the block's tiles.
	/// </summary>
	List<BoardTile> CheckTargetBoardTile(Block b)
	{
		Debugger.Assert(null != b, "CheckTargetBoardTile : parameter b is null");

		List<BoardTile> retTargetTiles = new List<BoardTile>();
		for (int i = 0; i < selectedBlock.Tiles.Count; i++)
		{
			// 선택 블록 부모 개체로부터 보더 타일을 반환하는 방식으로 구현했었으나
			// 블록 타일이 보드 타일 영역에 들었는지를 판단하는 방식으로 변경했습니다.
			// 판단기준은 블록 타일의 중심점이 보드 타일 영역에 들었는지가 판단 기준이며
			// UI 매니저의 RayCast를 사용하였습니다.
			Vector3 blockTilePosWithScreen = cam.WorldToScreenPoint(selectedBlock.Tiles[i].transform.position);
			tk2dUIItem uiItem = tk2dUIManager.Instance.RaycastForUIItem(blockTilePosWithScreen);
			
			if (null == uiItem)
				return null;

			BoardTile boardTile = uiItem.GetComponent<BoardTile>();
			if (null == boardTile)
            	return null;
			
			if (false == boardTile.Enable || boardTile.HasBlock)
				return null;

			if (false == boardTile.CanPlaceBlock)
				return null;
				
			retTargetTiles.Add(boardTile);
		}
		
		return retTargetTiles;
	}

	/// <summary>
	/// Places the block, clears lines, scores and runs the follow-up checks while the scene is
	/// locked against other input.
	/// </summary>
	IEnumerator coPlaceBlock(List<BoardTile> targetTiles)
	{
		Debugger.Assert(null != targetTiles, "coPlaceBlock : parameter targetTiles is null");
		
		Scene.Lock();

		// The snap target starts at the first target tile and moves left by the number of empty
		// cells leading the block's top matrix row. E.g. a top row of 0,0,1 gives offsetCount 2,
		// shifting x by 2 * BJConst.TILE_GAP.
		Vector3 snapTargetPos = targetTiles[0].transform.position;
		
		int offsetCount = 0;
		for (int i = 0; i < selectedBlock.Matrix.GetLength(1); i++)
		{
			if (selectedBlock.Matrix[0, i] == 0)
				offsetCount++;
			else
				break;
		}
		
		snapTargetPos.x -= offsetCount * BJConst.TILE_GAP;
		
		// 블록을 스냅시킨 후 원하는 곳에 안착.
		yield return StartCoroutine(selectedBlock.SnapTo(snapTargetPos, true).WaitForCompletion());

		// spping의 경우라면 animation setting만.
		board.HideAllShadows();
		selectedBlock.ActiveTilesDropShadow(false);
		selectedBlock.AnimateTileScale(1f);

		for (int i = 0; i < targetTiles.Count; ++i)
		{
			// Every target tile records the block; the line clearing below reads these tiles.
			targetTiles[i].PlaceBlock(selectedBlock);
		}

		// 튜토리얼 모드 판단일 경우
		if (true == isTutorialMode)
		{
			List<int>[] removeableLines = board.GetRemoveableAllLines();
			
			if (null != OnGetRemoveableLines)
				OnGetRemoveableLines(removeableLines);
		}

		// Element 0 is the count of cleared lines, element 1 the count of bombs removed with them.
		List<int> removedData = board.CheckAndRemoveEachLines();
		int		removedLineCount = removedData[0];
		int		removedBombCount = removedData[1];

		if (removedLineCount > 0)
		{
			// Line clears pick a random clear sound and report line achievements; a plain drop
			// plays put.
			BMSoundHelper.Play(GetRandomRemoveSoundName(removedLineCount));
			ReportLineAchievements(removedLineCount);
		}
		else
			BMSoundHelper.Play("put");

		// scoring
		int			selectedBlockTileCount = selectedBlock.Tiles.Count;
		
		// Score is 10 per tile plus the line bonus plus the bomb bonus. E.g. a 4-tile block
		// clearing 2 lines with no bombs gives 40 + 300 + 0 = 340.
		int			scoreFromBlock = selectedBlockTileCount * 10;
		int			scoreFromLine = this.GetScorePerRemovedLine(removedLineCount);
		int			scoreFromBomb = removedBombCount * BJConst.BOMBMODE_SCORE_AMOUNT;
		int			scoreSum = scoreFromLine + scoreFromBlock + scoreFromBomb;

		UpdateScore(scoreSum);
		// Must run while selectedBlock is still set, since the feedback spawns at its position.
		AnimateScoreFeedback(scoreSum, removedLineCount);

		if (removedLineCount > 1)
		{
			int	minusVal = 2;
			int weightVal = 2;
			// Gems are awarded only for two or more lines: 2 lines give 1, 3 give 3, 4 give 5. The
			// Max with 0 never applies here, since removedLineCount is at least 2.
			int gainedGem = Mathf.Max(0, (removedLineCount - minusVal) * weightVal + 1);

			currentGainedGem += gainedGem;
			AnimateGemFeedback(gainedGem);
		}

		// check total removed bomb achvaements
		int totalRemovedBombCount = PlayerPrefs.GetInt("ACHIEVEMENT_REMOVED_BOMB_COUNT", 0);
		totalRemovedBombCount += removedBombCount;
		PlayerPrefs.SetInt("ACHIEVEMENT_REMOVED_BOMB_COUNT", totalRemovedBombCount);
		if (totalRemovedBombCount >= 10)
		{
			// bomb squad
			SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.bombsquad");
		}
		if (totalRemovedBombCount >= 50)
		{
			// explosive experts
			SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.bombdisposalexperts");			
		}

		// Free the block!
		// NOTICE
		// 해당 함수 호출 순서에 유념해 주세요.
		selectedBlock.Abandon();
		// Cleared right after Abandon; nothing below uses selectedBlock, and the next press can
		// start a new drag.
		selectedBlock = null;

		// Event의 Invoke는 최상단에서 실행시 안전합니다.
		// 보통의 경우는 최하단에서.
		OnDidPlaceBlock();

		// Incremented before the bomb-interval check, so with an interval of 5, bombs spawn after
		// the 5th, 10th and later placements.
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount++;
		
		// A bomb at zero ends the game before any new bomb spawns or the tray refreshes.
		if (CheckBoardHasDetonatedBombs() == true)
		{
			yield return StartCoroutine(this.coProcessEndGame(BlockJam.ENDGAME_TYPE.BOMB));
			Scene.Unlock();
			yield break;
		}

		if (this.gameMode == BJConst.GAME_MODE.BOMB)
		{
			bool needBomb = DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount % BJConst.BOMBMODE_BIRTH_BOMB_INTERVAL_BY_MOVE == 0;
			if (true == needBomb)
				this.GenerateBomb();
		}

		// 블록 리스트 업데이트
		yield return StartCoroutine(blockManager.UpdateList().WaitForCompletion());
		
		// 다시한번 저장
		Scene.SendMessage<PlaySceneHandler>("SaveGameForHistory", false);
		
		// Counted after the tray refresh, so the end check sees the new blocks.
		int canPlaceCount = this.GetPlaceableBlockCount();
		this.CheckNeedWarning();
		this.CheckYumyumTutorialTiming(canPlaceCount);

		// 다음 블록 배치가 매치 가능한지 판단
		bool hasPlaceForBlock = (canPlaceCount > 0) ? true : false;

		// No tray block fits anywhere, so the game is over.
		if (false == hasPlaceForBlock)
		{
			// Retry / Result Popup 용 진입점
			yield return StartCoroutine(coProcessEndGame(BlockJam.ENDGAME_TYPE.DEFAULT));
		}

		Scene.Unlock();
	}

	/// <summary>
	/// Tutorial games just restart their plan. Other games pay out gems and update unlocks,
	/// achievements, analytics and the leaderboard, then start the score upload. After that come
	/// the end notice, any detonation and the result popup. Any unlock popups follow, each waiting
	/// for the previous to close, and last the present popup.
	/// </summary>
	IEnumerator coProcessEndGame(BlockJam.ENDGAME_TYPE endType)
	{
		if (isTutorialMode)
		{
			NewGameForTutorial(5, 5, tutorialPlan, tutorialModeIndex);
			Scene.Unlock();
			yield break;
		}

		// Gems earned during play are only credited to the wallet here.
		Wallet.Gain("gem", currentGainedGem);
		
		if (this.gameMode == BJConst.GAME_MODE.BOMB &&
			PlayerPrefs.GetInt("ACHIEVEMENT_PLAYED_BOMBMODE", 0) == 0)
		{
			PlayerPrefs.SetInt("ACHIEVEMENT_PLAYED_BOMBMODE", 1);
			PlayerPrefs.Save();
			
			SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.newchallenge");
		}
		
		// Bomb mode unlocks when a classic game ends at or above BJConst.BOMBMODE_UNLOCK_SCORE and
		// it is not already unlocked.
		bool didUnlockBombMode = DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode == false &&
								false == currentScore < BJConst.BOMBMODE_UNLOCK_SCORE &&
								gameMode == BJConst.GAME_MODE.CLASSIC;

		if (didUnlockBombMode)
		{
			DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode = true;
			SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
		}
		
		DWATTHelper.logEvent("RANDOM.SEED", DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed.ToString(), currentScore.ToString());
		DWATTHelper.endStageEvent(true);

		OnEndGame();
		BMSoundHelper.StopBGM(0);
		ReportDWATTLogAndGamecenter();
		
		// Runs on its own; the end-of-game flow does not wait for the upload.
		StartCoroutine(this.coSaveScoreToWeeklyTournament());
		
		// check appear fan letter
		int claimedFanLetterRewardCount = PlayerPrefs.GetInt("DID_CLAIM_FANLETTER_REWARD");
		// The played-game count is bumped before the fan-letter and plus-mode checks read it.
		int playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
		playedGameCount++;
		PlayerPrefs.SetInt("PLAYED_GAME_COUNT", playedGameCount);
		PlayerPrefs.Save();

		bool canAppearFanLetterPopup = (claimedFanLetterRewardCount <= 0) && playedGameCount % FANLETTER_SHOW_INTERVAL == 0;

		// Read before UpdateHighScore overwrites the key. A stored high score of 0 counts as a
		// first game, and the rate popup skips that case.
		bool wasFirstGame = PlayerPrefs.GetInt(this.GetHighScoreKeyByPlayMode(), 0) == 0 ? true : false;
		bool didAchieveHighscore = UpdateHighScore();
		int highScore = PlayerPrefs.GetInt(this.GetHighScoreKeyByPlayMode(), 0);
		
		// The result popup receives, in this order: score, high score, new-record flag, end type
		// and gems.
		object[] param = new object[5] { currentScore, highScore, didAchieveHighscore, endType, this.CurrentGainedGem};
		// The rate popup needs a new high score on a non-first game, no fan letter this time, and
		// no earlier rate popup.
		bool canAppearRatePopup = (hadAppearHavingFunPopup == false) &&
								(canAppearFanLetterPopup == false) &&
								(didAchieveHighscore == true) &&
								(wasFirstGame == false);

		yield return StartCoroutine(coShowEndGameNotice(endType));
			
		if (endType == BlockJam.ENDGAME_TYPE.BOMB)
			yield return StartCoroutine(coAnimateDetonate());

		// The popup's closing value is handled in ProcessResultPopupCallBack.
		Scene.ShowPopup("ResultPopup", param,
		(object parm) =>
		{
			this.ProcessResultPopupCallBack(parm, canAppearRatePopup, canAppearFanLetterPopup);
		});		
		
		// bomb mode achivement
		if (gameMode == BJConst.GAME_MODE.BOMB)
		{
			// In bomb mode, an out-of-moves end reports its achievement and resets the run of bomb
			// endings to 0. A bomb ending adds to that run and reports when it reaches exactly 10.
			if (endType == BlockJam.ENDGAME_TYPE.DEFAULT)
			{
				// don't forget it
				SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.dontforgetit");
				PlayerPrefs.SetInt("ACHIEVEMENT_GAMEOVER_BY_BOMB_COUNT", 0);
				PlayerPrefs.Save();
			}
			else if (endType == BlockJam.ENDGAME_TYPE.BOMB)
			{
				int gameOverByBombCount = PlayerPrefs.GetInt("ACHIEVEMENT_GAMEOVER_BY_BOMB_COUNT", 0);
				gameOverByBombCount++;

				if (gameOverByBombCount == 10)
				{
					// bomber
					SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.bomber");
				}

				PlayerPrefs.SetInt("ACHIEVEMENT_GAMEOVER_BY_BOMB_COUNT", gameOverByBombCount);
				PlayerPrefs.Save();
			}
		}
			
		// to release thread lock
		yield return new WaitForSeconds(.7f);

		// Each unlock popup sets its flag from its close callback. The loops below poll every 0.1
		// s, so the two popups never overlap.
		bool didSeeUnlockBombPopup = true;
		if (didUnlockBombMode)
		{
			didSeeUnlockBombPopup = false;

			Scene.ShowPopup
			(	"UnlockModePopup",
				BJConst.GAME_MODE.BOMB,
				(object p) =>
				{
					didSeeUnlockBombPopup = true;
				}
			);
			
		}

		while (false == didSeeUnlockBombPopup)
			yield return new WaitForSeconds(.1f);

		bool didSeeUnlockPlusPopup = true;
		// Plus mode unlocks once the played-game count reaches
		// BJConst.PLAY_COUNT_FOR_UNLOCK_PLUSMODE. The flag is saved before the popup shows.
		if (false == DataContainer<Data.Root>.Data.instantSaveData.unlockPlusMode && playedGameCount >= BJConst.PLAY_COUNT_FOR_UNLOCK_PLUSMODE)
		{
			didSeeUnlockPlusPopup = false;

			DataContainer<Data.Root>.Data.instantSaveData.unlockPlusMode = true;
			SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
			
			Scene.ShowPopup
			(	"UnlockModePopup",
				BJConst.GAME_MODE.PLUS,
				(object p) =>
				{
					didSeeUnlockPlusPopup = true;
				}
			);
			
		}

		while (false == didSeeUnlockPlusPopup)
			yield return new WaitForSeconds(.1f);

		// A ready present always pops up. One still preparing pops up only when the wallet holds
		// fewer than 3 yumyum and it has not auto-shown before.
		if (BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.CAN_RECIEVE)
		{
			Scene.ShowPopup	(	"PresentPopup",
								null,
								(object p) =>
								{
									Scene.SendMessage<ResultPopupHandler>("UpdatePresentButtonState");
								} );
		}
		else if (BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.PREPARING)
		{
			if (Wallet.GetItemCount("yumyum") < 3 &&
			   	didShowPresentPopupAutomatically == false)
			{
				didShowPresentPopupAutomatically = true;
				
				Scene.ShowPopup(	"PresentPopup",
									null,
									(object p) =>
									{
										Scene.SendMessage<ResultPopupHandler>("UpdatePresentButtonState");
									} );
			}
		}
	}

	/// <summary>
	/// Counts board anchors where block b fits. Filled matrix cells become offsets row *
	/// board.Width + column from a top-left anchor. E.g. on an 8-wide board, a 2x2 matrix 1,0 / 1,1
	/// yields offsets 0, 8 and 9. Tiles are looked up by list position using these Index-based
	/// sums.
	/// </summary>
	int CheckCanPlaceCurrentBlocksOnBoard(Block b)
	{
		Debugger.Assert(null != b, "CheckCanPlaceCurrentBlocksOnBoard : parameter b is null");
		
		int[,] bi = b.Matrix;
		int checkingBlockMatrixSizeVertical = bi.GetLength(0);
		int checkingBlockMatrixSizeHorizontal = bi.GetLength(1);

		List<int> indexBlock = new List<int>();
		for (int i = 0; i < checkingBlockMatrixSizeVertical; ++i)
		{
			for (int ii = 0; ii < checkingBlockMatrixSizeHorizontal; ++ii)
			{
				if (bi[i, ii] == 0)
					continue;
				
				indexBlock.Add(board.Width * i + ii);
			}
		}

		int canPlaceCount = 0;
		// The anchor's row is Index / board.Height and its column Index % board.Width. Anchors
		// whose block would cross the bottom or right edge are skipped.
		for (int i = 0; i < board.Tiles.Count; ++i)
		{
			// vertical
			int checkingCanDropTileSizeVertical = (board.Tiles[i].Index / board.Height) +
					checkingBlockMatrixSizeVertical;
			if (checkingCanDropTileSizeVertical > board.Height)
				continue;
			
			// horizontal
			int checkingCanDropTileSizeHorizontal = (board.Tiles[i].Index % board.Width) +
					checkingBlockMatrixSizeHorizontal;
			if (checkingCanDropTileSizeHorizontal > board.Width)
				continue;

			bool canPutBlock = true;
			for (int ii = 0; ii < indexBlock.Count; ++ii)
			{
				int checkingTileIndex = board.Tiles[i].Index + indexBlock[ii];

				if (false == board.Tiles[checkingTileIndex].CanPlaceBlock)
				{
					canPutBlock = false;
						break;
				}
			}

			if (true == canPutBlock)
				canPlaceCount++;
		}
		return canPlaceCount;
	}

	void UpdateScore(int amount)
	{
		this.currentScore += amount;

		// event invoke
		if (null != OnUpdateScore)
			OnUpdateScore(this.currentScore);
	}

	/// <summary>
	/// Stores a new high score under the mode's key only when the current score is strictly higher,
	/// and returns whether it did. Listeners always get the resulting high score.
	/// </summary>
	bool UpdateHighScore()
	{
		bool bRet = false;
		int highScore = PlayerPrefs.GetInt(GetHighScoreKeyByPlayMode(), 0);

		if (currentScore > highScore)
		{
			highScore = currentScore;
			PlayerPrefs.SetInt(GetHighScoreKeyByPlayMode(), currentScore);
			PlayerPrefs.Save();
			bRet = true;
		}

		// event invoke
		if (null != OnUpdateHighScore)
			OnUpdateHighScore(highScore);

		return bRet;
	}

	/// <summary>
	/// Any tween already on the block under its instance ID is completed before a new one starts,
	/// so scale tweens never run at once.
	/// </summary>
	void AnimateSelcetedBlockScale(Vector3 scale, float animatSec = .01f)
	{
		int id = selectedBlock.GetInstanceID();
		HOTween.Complete(id);
		TweenParms parms = new TweenParms().Prop("localScale", scale).IntId(id).Ease(EaseType.EaseOutQuad);
		HOTween.To(selectedBlock.transform, animatSec, parms);
	}

	/// <summary>
	/// The score popup grows with cleared lines: none 1x, one 1.5x, two or three 2x, four or more
	/// 2.5x.
	/// </summary>
	void AnimateScoreFeedback(int _score, int _removedLineCount)
	{
		ScoreFeedback feedback = BMPool.GetItem<ScoreFeedback>("scoreFeedback", this.scoreFeedbackContainer);
		feedback.transform.position = this.selectedBlock.transform.position;
		
		float sizeMultipler = 0;
		if (_removedLineCount <= 0)
		{
			sizeMultipler = 1f;
		}
		else if (_removedLineCount == 1)
		{
			sizeMultipler = 1.5f;
		}
		else if (_removedLineCount == 2 || _removedLineCount == 3)
		{
			sizeMultipler = 2f;
		}
		else
		{
			sizeMultipler = 2.5f;
		}

		feedback.Show(_score, sizeMultipler);
	}

	void AnimateGemFeedback(int _count)
	{
		GemFeedback feedback = BMPool.GetItem<GemFeedback>("gemFeedback", this.scoreFeedbackContainer);
		feedback.transform.position = this.selectedBlock.transform.position;
		feedback.Show(_count);
	}
	
	/// <summary>
	/// Line bonus grows faster than linearly: 3 lines give (3 + 1) * 50 * 3 = 600, and 0 lines give
	/// 0.
	/// </summary>
	int GetScorePerRemovedLine(int count)
	{
		// 1줄 - 100, 2줄 - 300, 3줄 - 600, 4줄 - 1000, 5줄 - 1500
		// (order.n + 1) * 50 * order.n
		
		return (count + 1) * 50 * count;
	}
	

	/// <summary>
	/// Lifts the block 1.9 units above the pointer and keeps its own z.
	/// </summary>
	Vector3 GetSelectedBlockPickUpPos()
	{
		Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
		return new Vector3(pos.x, pos.y + 1.9F, selectedBlock.transform.position.z);
	}

	Vector3 GetSelectedBlockCenterPos()
	{
		Vector3 pos = selectedBlock.transform.position;
		Bounds bound = Scene.GetRenderBound(selectedBlock.gameObject);
		
		pos.y += bound.extents.y;
		return pos;
	}

	/// <summary>
	/// One line picks remove_00 to remove_03; two or three lines pick remove_04 or remove_05, since
	/// the int max is exclusive. More than three lines use remove_06.
	/// </summary>
	string GetRandomRemoveSoundName(int count)
	{
		int rand = count > 1 ? UnityEngine.Random.Range(4, 6) : UnityEngine.Random.Range(0, 4);

		if (count > 3)
			rand = 6;

		return string.Format("remove_0{0}", rand.ToString());
	}

	/// <summary>
	/// Only tray blocks before the last BJConst.PREPARE_BLOCK_COUNT entries are considered. Of
	/// those that fit somewhere, the one with the most tiles animates, and the first one wins ties.
	/// </summary>
	void ShowHint()
	{
		List<Block> bl = new List<Block>();		
		
		for (int i = 0; i < blockManager.Blocks.Count - BJConst.PREPARE_BLOCK_COUNT; ++i)
		{
			if (this.CheckCanPlaceCurrentBlocksOnBoard(blockManager.Blocks[i]) > 0)
				bl.Add(blockManager.Blocks[i]);
		}
		
		// find index to show hint animation
		int showHintIndex = 0;
		for (int i = 0; i < bl.Count; ++i)
		{
			if (bl[i].TileCount > bl[showHintIndex].TileCount)
				showHintIndex = i;
		}

		// With no fitting block there is nothing to animate.
		if (0 >= bl.Count)
		{
			Debugger.Assert(bl.Count <= 0, "There no place to put any blocks that you have.");
			return;
		}
		bl[showHintIndex].AnimateHint();
	}
	
	void SetEnableNonSelectedBlocksChildCollider(bool active)
	{
		for (int i = 0; i < blockManager.Blocks.Count; ++i)
		{
			if (blockManager.Blocks[i] == selectedBlock)
				continue;

			blockManager.Blocks[i].SetEnableChildCollider(active);
		}
	}
	
	/// <summary>
	/// Completes tweens registered under any of the three IDs a block tween may use: transform,
	/// GameObject or component instance ID.
	/// </summary>
	void CompleteAllBlocksAllTweens()
	{
		for (int i = 0 ; i < blockManager.Blocks.Count ; i++)
		{
			HOTween.Complete(blockManager.Blocks[i].transform.GetInstanceID());
			HOTween.Complete(blockManager.Blocks[i].gameObject.GetInstanceID());
			HOTween.Complete(blockManager.Blocks[i].GetInstanceID());
		}
	}
	
	/// <summary>
	/// An unknown mode logs a warning and still reports with an empty leaderboard ID.
	/// </summary>
	void ReportLeaderboard()
	{
		string leaderboardID = string.Empty;
		
		switch (this.gameMode)
		{
			case BJConst.GAME_MODE.CLASSIC :
				leaderboardID = "com.privelio.blockjam.highscore";
				break;
			case BJConst.GAME_MODE.BOMB :
				leaderboardID = "com.privelio.blockjam.highscorebombmode";
				break;
			case BJConst.GAME_MODE.PLUS :
				leaderboardID = "com.privelio.blockjam.highscoreplusmode";
				break;
		default:
			Debug.LogWarning("ReportLeaderboard : Unkown mode name");
				break;
		}
		
		SocialInfoReporter.ReportScore(currentScore, leaderboardID);
	}

	/// <summary>
	/// Each return stops at the first threshold not reached, so a score of 60000 reports the first
	/// three achievements.
	/// </summary>
	void ReportScoreAchievements()
	{
		// multiple achievements can be achieved at once
		if (currentScore < 10000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.1000");
		
		
		if (currentScore < 30000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.3000");
		
		if (currentScore < 50000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.5000");
		
		if (currentScore < 100000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.10000");
		
		if (currentScore < 300000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.30000");
		
		if (currentScore < 500000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.50000");
		
		if (currentScore < 1000000)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.100000");
	}
	
	/// <summary>
	/// The same cascade for lines: clearing 3 reports the first two achievements.
	/// </summary>
	void ReportLineAchievements(int lineCount)
	{
		// multiple achievements can be achieved at once
		if (lineCount < 2)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.duo");
		
		
		if (lineCount < 3)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.trio");
		
		if (lineCount < 4)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.foursome");
		
		if (lineCount < 5)
			return;
		SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.fivesome");
	}

	void SetTimerWithSec(float sec)
	{
		BMRegenTimer.Add("HINT_TIMER");
	}

	void SetPlayTimeTimer()
	{
		BMRegenTimer.Add(PLAY_TIME_KEY);
	}
	
	/// <summary>
	/// RATE opens the store page; CANCEL and any other value do nothing.
	/// </summary>
	void ProcessHavingFunPopupCallBack(string param)
	{
		switch (param)
		{
			case "RATE":
				// 앱으로 이동하여 평점 주기
				UncleBill.OpenStore(null, true );
				break;
			case "CANCEL":
				break;
		}		
	}
	
	/// <summary>
	/// Acts on the result choice first, then may chain one follow-up popup; the rate popup takes
	/// precedence over the fan letter.
	/// </summary>
	void ProcessResultPopupCallBack(object parm, bool canAppearRatePopup, bool canAppearFanLetterPopup)
	{
		switch ((string)parm)
		{
			case "RETRY":
				// Music was stopped at game end, so a retry restarts the mode's track before the
				// new game.
				string bgmName = string.Format("bgm_{0}", this.gameMode.ToString().ToLower());
				BMSoundHelper.PlayBGM(bgmName, 0);
				NewGame(board.Width, board.Height);
				break;
			case "HOME":
				Scene.Back();
				break;
		}
		
		if (canAppearRatePopup)
		{
			hadAppearHavingFunPopup = true;
			Scene.ShowPopup("HavingFunPopup", false,
			(object p) =>
			{
				ProcessHavingFunPopupCallBack((string)p);
			});			
		}
		else if (canAppearFanLetterPopup)
		{
			Scene.ShowPopup("FanLetterPopup", false, null);
		}
	}

	/// <summary>
	/// Buckets a score into a 1000-wide band that includes its top value. E.g. 2500 and 3000 both
	/// give 2000-3000, while 0 or any negative score gives 0-1000.
	/// </summary>
	string GetScoreSectionString(int score)
	{
		int scoreOrder = 0;

		while (true)
		{
			++scoreOrder;
			if (score <= scoreOrder * 1000)
				break;
		}

		return string.Format("{0}-{1}", (scoreOrder - 1) * 1000, scoreOrder * 1000);
	}

	/// <summary>
	/// Slides the notice body in from 15 units above, plays the mode's end sound and holds for 1 s.
	/// It then slides the body back up and hides it. The side-menu shadow stays on the whole time.
	/// </summary>
	IEnumerator coShowEndGameNotice(BlockJam.ENDGAME_TYPE endType)
	{
		this.endGameNotice.SetActive(true);
		this.UpdateEndGameNoticeUI(endType);
		
		SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.ActiveSideMenuSwitchBtnShadow(true);
		

		Transform outOfMovesBody = endGameNotice.transform.Find("Body");
		// HOTween.From animates from targetPos to the current position, which is set to zero
		// first.
		Vector3 targetPos = Vector3.up * 15f;

		// animation in
		outOfMovesBody.localPosition = Vector3.zero;
		TweenParms parms = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutQuad);
		yield return StartCoroutine(HOTween.From(outOfMovesBody, 0.3f, parms).WaitForCompletion());
		
		string soundName = string.Format("end_{0}", this.gameMode.ToString().ToLower());
		BMSoundHelper.Play(soundName);
		
		// waiting 1 more sec
		yield return new WaitForSeconds(1f);

		// animation out
		parms = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutQuad);
		yield return StartCoroutine(HOTween.To(outOfMovesBody, 0.3f, parms).WaitForCompletion());
		
		SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.ActiveSideMenuSwitchBtnShadow(false);
		
		this.endGameNotice.SetActive(false);
	}

	/// <summary>
	/// Icons are chosen by the enum value: DEFAULT shows icon 0 and BOMB icon 1, and all others are
	/// hidden.
	/// </summary>
	void UpdateEndGameNoticeUI(BlockJam.ENDGAME_TYPE endType)
	{
		string noticeText = string.Empty;
		switch (endType)
		{
			case BlockJam.ENDGAME_TYPE.DEFAULT :
				noticeText = "OUT OF MOVES!";
				break;
			case BlockJam.ENDGAME_TYPE.BOMB :
				noticeText = "BOOOOOM!";
				break;
		}
		
		this.endGameNoticeLabel.text = noticeText;
		
		for (int i = 0; i < this.endGameNoticeIcons.Length; ++i)
			this.endGameNoticeIcons[i].SetActive(i == (int)endType);
	}
	
	/// <summary>
	/// Skipped while the OTL face is up, so a wink never overrides it. The balloon stays hidden for
	/// the 3.5 s wink.
	/// </summary>
	IEnumerator coAnimateFaceWink()
	{
		// Wink face animation.
		if (face.CurrentState == TMFace.STATE.OTL)
			yield break;
		
		face.AnimateWink();
		this.yumyum.ActiveBallon(false);	// hide balloon
		
		yield return new WaitForSeconds(3.5f);
		this.StopWinkAnimation();
		
	}
	
	void StopWinkAnimation()
	{
		face.StopWinkAnimation();
		
		// The balloon comes back only once the yumyum tutorial is done or the player owns a
		// yumyum.
		if (this.DidAchieveYumyumTutorial() || Wallet.GetItemCount("yumyum") > 0)
			this.yumyum.ActiveBallon(true);	// re-active balloon
		
		face.AnimateIdle();
	}
	
	void AnimateFaceSleep()
	{
		// Like the wink, sleep also gives way to the OTL face.
		if (face.CurrentState == TMFace.STATE.OTL)
			return;
		
		face.AnimateSleep();
		this.yumyum.ActiveBallon(false); // hide balloon
	}
	
	/// <summary>
	/// CancelInvoke stops every pending Invoke on this component before the face returns to idle.
	/// </summary>
	void StopSleepAnimation()
	{
		// Stop sleep face animation until yawning first.
		CancelInvoke();
		
		if (this.DidAchieveYumyumTutorial() || Wallet.GetItemCount("yumyum") > 0)
			this.yumyum.ActiveBallon(true);	// re-active balloon
		
		face.StopSleepAnimation();
		if (face.CurrentState != TMFace.STATE.OTL)
			face.AnimateIdle();
	}
	
	/// <summary>
	/// Turns the mode name into a capitalised prefix, e.g. CLASSIC becomes Classic. It then logs
	/// play time, draw count and score band before the leaderboard and achievement reports.
	/// </summary>
	void ReportDWATTLogAndGamecenter()
	{
		// DWATT report
		char[] chArray = this.gameMode.ToString().ToLower().ToCharArray();
		chArray[0] = char.ToUpper(chArray[0]);
		string dwattClassCustomName = new String(chArray);
		
		DWATTHelper.logEvent(dwattClassCustomName + "CustomTime", "PlayTimeSec", BMRegenTimer.GetPassedSeconds(BlockJam.PLAY_TIME_KEY).ToString());
		DWATTHelper.logEvent(dwattClassCustomName + "ClearInfo", "BlockDrawCount", Block.drawCount.ToString());
		DWATTHelper.logEvent(dwattClassCustomName + "ClearInfo", "ResultScore", GetScoreSectionString(currentScore));

		ReportLeaderboard();
		ReportScoreAchievements();
	}
	
	/// <summary>
	/// Classic uses HIGHSCORE_AMOUNT, while other modes insert their name, e.g.
	/// HIGHSCORE_BOMB_AMOUNT. An unknown mode falls back to the classic key.
	/// </summary>
	string GetHighScoreKeyByPlayMode()
	{
		string prefix = string.Empty;
		switch (this.gameMode)
		{
			case BJConst.GAME_MODE.CLASSIC :
				break;
			case BJConst.GAME_MODE.BOMB :
				prefix = this.gameMode.ToString().ToUpper() + "_";
				break;
			case BJConst.GAME_MODE.PLUS :
				prefix = this.gameMode.ToString().ToUpper() + "_";
				break;
			default :
				Debug.LogWarning("GetHighScoreKeyByPlayMode : Unkown Mode name");
				break;
		}
		
		return string.Format("HIGHSCORE_{0}AMOUNT", prefix);
	}

	/// <summary>
	/// An unknown mode returns an empty stage name.
	/// </summary>
	string GetDWATTStageEventName()
	{
		switch (this.gameMode)
		{
		case BJConst.GAME_MODE.CLASSIC :
			return "Original";
		case BJConst.GAME_MODE.BOMB :
			return "Bomb";
		case BJConst.GAME_MODE.PLUS :
			return "Plus";
		default:
			Debug.LogWarning("GetDWATTStageEventName : Unkown Mode name");
			return string.Empty;
		}
	}

	/// <summary>
	/// Counts tray blocks that fit somewhere, skipping the last BJConst.PREPARE_BLOCK_COUNT entries
	/// of the block list. A count of 0 ends the game and 1 triggers the warning face.
	/// </summary>
	int GetPlaceableBlockCount()
	{
		// exclude row and column matching block
		int canPlaceCount = 0;
		for (int i = 0; i < blockManager.Blocks.Count - BJConst.PREPARE_BLOCK_COUNT; ++i)
		{
			if (this.CheckCanPlaceCurrentBlocksOnBoard(blockManager.Blocks[i]) > 0)
				canPlaceCount++;
		}
		
		return canPlaceCount;
	}

	/// <summary>
	/// Fetches the server time, with up to LOAD_TIME_RETRY_COUNT tries, and uses it as the date
	/// when saving the best score to the weekly tournament. The score is copied at the start, so a
	/// later game does not change it.
	/// </summary>
	IEnumerator coSaveScoreToWeeklyTournament()
	{
		this.didSuccessLoadTimeData = false;
		
		int score = this.currentScore;
		int retry = 0;
		bool didSuccessSave;

		while (retry < BlockJam.LOAD_TIME_RETRY_COUNT)
		{
			if (this.didSuccessLoadTimeData == true)
				break;

			WWW timeJson = new WWW("http://api.game-server.example/api/time.php");
			yield return timeJson;
			
			if (timeJson.error == null)
			{
				this.didSuccessLoadTimeData = true;
			
				string formatString = "yyyyMMddHHmmss";	//arbitrary format
				string dateString = timeJson.text;	//Grab the text from www
				// The response must match yyyyMMddHHmmss exactly, or ParseExact throws and this
				// coroutine ends.
				DateTime serverDate = DateTime.ParseExact(dateString, formatString, null);
				
				didSuccessSave = false;
				int retrySave = 0;
				// Makes up to 10 save calls one second apart and stops once a callback reports
				// success. A fetched time has already set didSuccessLoadTimeData, so the outer
				// loop exits on its next pass.
				while (retrySave < 10)
				{
					if (didSuccessSave == true)
						break;
					
					BJTournament.SaveBestScore(score, serverDate,
					(bool success) =>
					{
						didSuccessSave = success;
					});

					yield return new WaitForSeconds(1f);
					++retrySave;
				}
			}
			else
			{
				this.didSuccessLoadTimeData = false;
			}
			
			++retry;
		}
	}

	/// <summary>
	/// Deletes the three previous-move saves, so none from an earlier game remain.
	/// </summary>
	void ResetPreviousMoveData()
	{
		PlayerPrefs.DeleteKey("BlockJam_Save_Previous_2");
		PlayerPrefs.DeleteKey("BlockJam_Save_Previous_1");
		PlayerPrefs.DeleteKey("BlockJam_Save_Previous_0");
	}

	/// <summary>
	/// Starts the yumyum tutorial outside tutorial mode when exactly one tray block still fits and
	/// the tutorial is not finished.
	/// </summary>
	void CheckYumyumTutorialTiming(int canPlaceCount)
	{
		if (this.DidAchieveYumyumTutorial())
			return;
		
		if (canPlaceCount != 1)
			return;
		
		if (false == this.isTutorialMode)
			this.tutorialYumyum.Begin();
	}
	
	/// <summary>
	/// The tutorial counts as finished once the key exists, whatever its value.
	/// </summary>
	bool DidAchieveYumyumTutorial()
	{
		return PlayerPrefs.HasKey("FINISH_TUTORIAL_YUMYUM");
	}

	/// <summary>
	/// While the block is dragged over the yumyum, it is halved in scale and dimmed to half alpha.
	/// The mouth opens if uses remain; otherwise the refusal face shows. The yumyum collider grows
	/// by the block's rendered size, so the block stays over it while moved. Away from the yumyum,
	/// all of this is undone.
	/// </summary>
	void CheckYumyumWhenBeginBlockMove()
	{
		if (true == isTutorialMode)
			return;
		
		Yumyum yum = this.CheckYumyumArea(selectedBlock);
		if (null != yum)
		{
			AnimateSelcetedBlockScale(Vector3.one * 0.5f, 0.3f);
			
			Color col = BJHelper.GetCurrentModeColor((int)selectedBlock.Type);
			col.a = 0.5f;	// move position shadow
			selectedBlock.SetTilesColor(col);
			
			// only hover block
			if (DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount > 0)
			{
				face.AnimateOpenMouth();
			}
			else
			{
				face.AnimateGeh();
			}
			
			
			// check collider size to vertically wide
			Bounds blockBounds = Scene.GetRenderBound(selectedBlock.gameObject);
			// Adds 1.5 times the half-width and 3.1 times the half-height of the block's bounds to
			// the base size.
			Vector3 extendCollider = new Vector3(blockBounds.extents.x * 1.5f, blockBounds.extents.y * 3.1f, 1);
			Vector3 modifyColliderSize = yumyumColliderSize + extendCollider;
			
			yum.transform.GetComponent<BoxCollider>().size = modifyColliderSize;
		}
		else
		{
			// when far from yumyum recover to origin size
			HOTween.Complete(selectedBlock.GetInstanceID());
			AnimateSelcetedBlockScale(Vector3.one, 0.01f);
				
			selectedBlock.SetTilesColor(BJHelper.GetCurrentModeColor((int)selectedBlock.Type));
			
			if (DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount > 0)
			{
				face.AnimateCloseMouth();
			}
			else
			{
				face.AnimateIdle();
			}
			
			face.transform.parent.GetComponent<BoxCollider>().size = this.yumyumColliderSize;
		}
	}

	/// <summary>
	/// Returns true only when the release happened over the yumyum, after starting coProcessYumyum.
	/// </summary>
	bool CheckYumyumWhenEndBlockMove()
	{
		// check eat block
		Yumyum yum = this.CheckYumyumArea(selectedBlock);
		if (null != yum)
		{
			StartCoroutine(this.coProcessYumyum(yum));
			return true;
		}
		else
		{	
			if (true == isTutorialMode)
				return false;

			face.AnimateCloseMouth();
			return false;
		}
	}

	/// <summary>
	/// Any one tile over the yumyum is enough, and tiles over nothing are skipped, unlike
	/// CheckTargetBoardTile. The parameter hides the field of the same name.
	/// </summary>
	Yumyum CheckYumyumArea(Block selectedBlock)
	{
		Debugger.Assert(null != selectedBlock, "CheckYumyumArea : parameter selectedBlock is null");
		
		for (int i = 0; i < selectedBlock.Tiles.Count; ++i)
		{
			// 선택 블록 부모 개체로부터 보더 타일을 반환하는 방식으로 구현했었으나
			// 블록 타일이 보드 타일 영역에 들었는지를 판단하는 방식으로 변경했습니다.
			// 판단기준은 블록 타일의 중심점이 보드 타일 영역에 들었는지가 판단 기준이며
			// UI 매니저의 RayCast를 사용하였습니다.
			Vector3 blockTilePosWithScreen = cam.WorldToScreenPoint(selectedBlock.Tiles[i].transform.position);
			tk2dUIItem uiItem = tk2dUIManager.Instance.RaycastForUIItem(blockTilePosWithScreen);
			
			// nothing item by uiItem
			if (null == uiItem)
				continue;
				
			// is yumyum?
			Yumyum yum = uiItem.GetComponent<Yumyum>();
			if (null != yum)
				return yum;
		}
		return null;
	}

	/// <summary>
	/// Feeds the held block to the yumyum. If UseItem refuses, the block goes back, and with none
	/// left in the wallet the store popup opens. Otherwise the block shrinks into the face and is
	/// replaced by a newly generated block. History is then saved, and after the eating animation
	/// the new block returns to the original slot.
	/// </summary>
	IEnumerator coProcessYumyum(Yumyum yy)
	{
		Debugger.Assert(null != yy, "coProcessYumyum : parameter yy is null");
		
		bool success = yy.UseItem();
		if (false == success)
		{
			ResetSelectedBlockWithSound(false);
			BMSoundHelper.Play("geh");
			
			if (Wallet.GetItemCount("yumyum") <= 0)
				Scene.ShowPopup("StorePopup", "YUMYUM", null);

			yield return new WaitForSeconds(1);
			
			face.AnimateIdle();
			
			CheckNeedWarning();
			yield break;
		}
		
		Scene.Lock();
		
		BMSoundHelper.Play("gulp");
		// reset eat area size
		yy.transform.GetComponent<BoxCollider>().size = this.yumyumColliderSize;
		
		// face animation eating
		AnimateSelcetedBlockScale(Vector3.zero, 0.2f);
			
		Vector3 faceWorldCore = face.transform.position;
		selectedBlock.SnapTo(new Vector3(faceWorldCore.x, faceWorldCore.y, selectedBlock.transform.position.z));

		yield return new WaitForSeconds(.2f);
		
		// The old tiles are released and a new block is generated in the same Block object, so it
		// keeps its tray slot.
		selectedBlock.AbandonBlockTiles();
		selectedBlock.GenerateBlock(gameMode, BJConst.BLOCK_TYPE.B0, Block.ROTATION.COUNT);
		
		Scene.SendMessage<PlaySceneHandler>("SaveGameForHistory", true);

		BMSoundHelper.Play("chewing");
		float didEatAnimationSec = face.AnimateDidEat();
		
		// wait eating animation
		yield return new WaitForSeconds(didEatAnimationSec);
		
		ResetSelectedBlockWithSound(false);
		BMSoundHelper.Play("spit");

		// to release thread lock
		yield return new WaitForSeconds(.5f);
		
		// Tutorial management
		// if tutorial block yumyum
		if (tutorialYumyum.gameObject.activeSelf && success)
		{
			// Advances the tutorial step only while the tutorial overlay is active.
			tutorialYumyum.StepIdx += 1;
		}

		CheckNeedWarning();

		Scene.Unlock();
	}
	
	/// <summary>
	/// Places bombs on random enabled, occupied tiles that have none. The count is score /
	/// BJConst.BOMBMODE_BIRTH_AMOUNT_INTERVAL_BY_SCORE + 1, capped by the room left under
	/// BJConst.BOMBMODE_MAX_BOMB_COUNT. E.g. a score of 2.5 intervals gives 3. A cap of 0 or less
	/// places nothing.
	/// </summary>
	void GenerateBomb()
	{
		List<BoardTile> candidateTileArr = new List<BoardTile>();
		// select candidate ...
		for (int i = 0; i < board.Tiles.Count; ++i)
		{
			BoardTile bt = board.Tiles[i];
			
			if (false == bt.Enable)
				continue;
			
			if (false == bt.HasBlock)
				continue;
			
			if (bt.HasBomb)
				continue;
			
			candidateTileArr.Add(bt);
		}
		

		// determine how many bomb should we show
		int bombCountByScore = currentScore / BJConst.BOMBMODE_BIRTH_AMOUNT_INTERVAL_BY_SCORE + 1;
		int bombLastCount = Mathf.Min(BJConst.BOMBMODE_MAX_BOMB_COUNT - BoardTile.wholeBombCount, bombCountByScore);
		
		// birth bomb
		for ( int i = bombLastCount; i > 0; --i)
		{
			// suggestion enough out.
			if ( candidateTileArr.Count <= 0)
				break;
			
			// pick any one
			int idx = UnityEngine.Random.Range(0, candidateTileArr.Count);
			
			candidateTileArr[idx].PlaceBomb();
			
			// Removing the chosen tile keeps two bombs off one tile, and the loop stops early when
			// candidates run out.
			candidateTileArr.RemoveAt(idx);
		}		
		
	}
	
	/// <summary>
	/// Any bomb whose timer is at or below 0 ends the game.
	/// </summary>
	bool CheckBoardHasDetonatedBombs()
	{
		// 보드에 폭탄 타이머가 0일때 있으면 폭발
		for (int i = 0 ; i < board.Tiles.Count ; i++)
		{
			if (board.Tiles[i].HasBomb && board.Tiles[i].BombTimer <= 0)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Plays the first detonating tile's animation and waits until 0.1 s before it ends. Then a
	/// white cover fades out over 1 s while the camera shakes.
	/// </summary>
	IEnumerator coAnimateDetonate()
	{
		for (int i = 0 ; i < board.Tiles.Count ; i++)
		{
			BoardTile bt = board.Tiles[i];
			if (bt.HasBlock && bt.HasBomb && 0 >= bt.BombTimer)
			{
				float duration = board.Tiles[i].ShowDetonateBombAnimation().duration;
				yield return new WaitForSeconds(duration - 0.1f);
				break;
			}
		}
		
		BMSoundHelper.Play("explode");
		
		detonateCover.gameObject.SetActive(true);
		detonateCover.color = Color.white;
		
		TweenParms parms	= new TweenParms().
								Prop("color", new Color(1f, 1f, 1f, 0f)).
								Ease(EaseType.EaseOutQuad).
								OnComplete
								(
									() => 
									{
							   			detonateCover.gameObject.SetActive(false);
									}
								);
		
		HOTween.To(detonateCover, 1f, parms);
		
		// shake camera
		Vector3 camOriginalPos = Scene.SceneCamera.transform.localPosition;
		// The shake fades linearly: its amount starts at 2 and drops by 2 per second, so it nears
		// 0 as the 1 s runs out. The camera then returns to its original position.
		float shakeAmount = 2f;
	    float shakeTime = 1f;

	    while (shakeTime > 0f)
	    {
	    	Scene.SceneCamera.transform.localPosition	= camOriginalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
	     	yield return null;
	      	shakeTime									-= Time.deltaTime;
	      	shakeAmount									-= Time.deltaTime * 2f;
	    }
	 
	    // done
	    Scene.SceneCamera.transform.localPosition		= camOriginalPos;
	}
	
	void CheckInspectorMemebr()
	{
		Debugger.Assert(null != cam, "Inspector memeber cam is null");
		Debugger.Assert(null != board, "Inspector memeber board is null");
		Debugger.Assert(null != blockManager, "Inspector memeber blockManager is null");
		Debugger.Assert(null != endGameNotice, "Inspector memeber endGameNotice is null");
		Debugger.Assert(null != endGameNoticeLabel, "Inspector memeber endGameNoticeLabel is null");
		Debugger.Assert(null != endGameNoticeIcons, "Inspector memeber endGameNoticeIcons is null");
		Debugger.Assert(null != scoreFeedbackContainer, "Inspector memeber scoreFeedbackContainer is null");
		Debugger.Assert(null != detonateCover, "Inspector memeber detonateCover is null");
		Debugger.Assert(null != face, "Inspector memeber face is null");
		Debugger.Assert(null != tutorialYumyum, "Inspector memeber tutorialYumyum is null");
		Debugger.Assert(null != yumyum, "Inspector memeber yumyum is null");
		Debugger.Assert(null != undo, "Inspector member undo is null");
	}

}
