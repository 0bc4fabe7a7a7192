/*
 * Runs the play scene. On entry it subscribes to game events and wallet changes, then either
 * resumes the game held in the shared instant save data or starts a new 10x10 board. It also
 * starts the mode's music and tutorial and makes room for a banner. Board and block state are
 * flattened into that save data, and history snapshots of it back the undo buttons. A
 * three-character USED_YUMYUM_HISTORY string runs alongside the snapshots so that an undo can
 * refund a yumyum. Leaving the scene or ending a game writes -1/null sentinels, which HasSavedGame
 * reads as "no saved game". OnLeaveScene must remove every handler that OnEnterScene adds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase , IGameScene {
		public delegate void PlaySceneEvent(string s);
		/// <summary>
		/// Static event raised with the scene name each time this scene is entered.
		/// </summary>
		public static event PlaySceneEvent OnEnter;
		
		private				List<Data.InstantSave>		playHistory		= new List<Data.InstantSave>();
		[SerializeField]	private	Camera				cam;
		[SerializeField]	private	GameObject			curtain;
		public				BlockJam					blockJam;
		public				TextMesh					currentScoreLabel;
		public				TextMesh					highscoreLabel;
		public				GameObject					bestScoreUI;
		public				GameObject					tutorialYumyum;
		public				Transform					form;
		/// <summary>
		/// UpdateUndoButtonState activates only the button whose index equals the availability flag
		/// as an int: element 0 when undo is unavailable, element 1 when it is available.
		/// </summary>
		public				BJUndo[]					undoButtons;
		
		private				void Awake(){
				CheckInspectorMemebr();
		}
		
		private				void CheckInspectorMemebr(){
				Debugger.Assert(cam != null,				"Inspector member cam is null");
				Debugger.Assert(curtain != null,			"Inspector member curtain is null");
				Debugger.Assert(blockJam != null,			"Inspector member blockJam is null");
				Debugger.Assert(currentScoreLabel != null,	"Inspector member currentScoreLabel is null");
				Debugger.Assert(highscoreLabel != null,		"Inspector member highscoreLabel is null");
				Debugger.Assert(bestScoreUI != null,		"Inspector member bestScoreUI is null");
				Debugger.Assert(tutorialYumyum != null,		"Inspector member tutorialYumyum is null");
				Debugger.Assert(form != null,				"Inspector member form is null");
		}
		
		public				void DoDataExchange(){}
		
		/// <summary>
		/// SceneChangeTime is set before a saved game is loaded. The banner reflow runs only when
		/// Store.UncleBill.IsRich is true, and later whenever "adfree" is gained.
		/// </summary>
		public				void OnEnterScene(object param){
				BlockJam.OnNewGame		+= OnNewGame;
				BlockJam.OnEndGame		+= OnEndGame;
				BlockJam.OnUpdateScore	+= OnUpdateScore;
				BlockJam.OnUpdateHighScore	+= OnUpdateHighScore;
				Wallet.itemChangedCallback += OnChangeItem;
				
				if (HasSavedGame(DataContainer<Data.Root>.Data.instantSaveData) == true){
						Scene.SceneChangeTime = 1f;
						LoadSavedGame();
				}else{
						blockJam.NewGame(10, 10);
				}
				
				PlayBGM();
				OnEnter("PlayScene");
				CheckAchievedBombModeTutorial();
				CheckAchievedPlusModeTutorial();
				
				if (PriveLio.Store.UncleBill.IsRich == true){
						UpdateUIPosByBannerHieght();
				}
		}
		
		/// <summary>
		/// Resetting the save data here means a game left through this path is not resumed next
		/// time. The pitch of the current mode's music is set back to 1.
		/// </summary>
		public				void OnLeaveScene(){
				BlockJam.OnNewGame		-= OnNewGame;
				BlockJam.OnEndGame		-= OnEndGame;
				BlockJam.OnUpdateScore	-= OnUpdateScore;
				BlockJam.OnUpdateHighScore	-= OnUpdateHighScore;
				Wallet.itemChangedCallback -= OnChangeItem;

				SetDefaultSaveData();
				
				string bgmName = string.Format("bgm_{0}", BJHelper.CurrentMode.ToString().ToLower());
				BMSound.Instance.SetPitch(bgmName, 1, true);
		}
		
		private				void				OnClickYumyum(){
				BMSoundHelper.Play("button");
				Scene.ShowPopup("StorePopup");
				blockJam.CheckNeedWarning();
		}
		
		
		/// <summary>
		/// Handles the enabled undo button. With no undo items, it opens the store on the "UNDO"
		/// page and refreshes the buttons when that popup returns. Otherwise it asks for
		/// confirmation, and only a true result spends one item, saves the wallet and rolls the
		/// board back.
		/// </summary>
		private				void				OnClickCanUndo(){
				if (Wallet.GetItemCount("undo") <= 0){
						// -- Jump to Store --//
						BMSoundHelper.Play("button");
						Scene.ShowPopup("StorePopup", "UNDO", delegate(object param) {
								UpdateUndoButtonState();
						});
						return;
				}
				
				BMSoundHelper.Play("button");
				object[] args = new object[] {"UNDO"};
				Scene.ShowPopup("ConfirmPopup", args, delegate(object success) {
						if ((bool)success == false){
								return;
						}
						
						Wallet.Use("undo", 1);
						Wallet.Save();
						foreach (BJUndo undo in blockJam.undo){
								undo.UpdateItemCountBubble();
						}
						
						ProcessUseUndo();
						UpdateScoreLabel(blockJam.CurrentScore);
				});
		}
		
		/// <summary>
		/// Handles the disabled undo button. Items are owned here, but no snapshot exists or the
		/// per-game allowance is spent, so it only plays a sound and shakes button 0.
		/// </summary>
		private				void				OnClickCanNotUndo(){
				if (Wallet.GetItemCount("undo") <= 0){
						// -- Jump to Store --//
						BMSoundHelper.Play("button");
						Scene.ShowPopup("StorePopup", "UNDO", delegate(object param) {
								UpdateUndoButtonState();
						});
						return;
				}
				
				BMSoundHelper.Play("geh");
				undoButtons[0].gameObject.Shake(1f, Vector2.right);
		}
		
		/// <summary>
		/// Slot 0 is the newest snapshot. If its fields hold the reset sentinels, nothing is
		/// restored.
		/// </summary>
		private				void				ProcessUseUndo(){
				Data.InstantSave prevData = SaveInstantData.DeserializePreviousMove(0);
				bool hasPrevData = HasSavedGame(prevData);
				if (!hasPrevData) {
						Debug.Log("no exist saved game");
						return;
				}
				
				LoadPreviousMoveGame(prevData);
				UpdateUndoButtonState();
		}
		
		/// <summary>
		/// Only a positive count of "adfree" triggers the UI shift. Other items are ignored.
		/// </summary>
		private				void				OnChangeItem(InventoryItem item, int count){
				switch (item.id) {
				case "adfree":
						if (count > 0){
								UpdateUIPosByBannerHieght();
						}
						break;
				}
		}
		
		private				void				OnUpdateScore(int _score){
				UpdateScoreLabel(_score);
		}
		
		private				void				OnUpdateHighScore(int _highScore){
				UpdateHighScoreLabel(_highScore);
		}
		
		/// <summary>
		/// Passing -1 makes UpdateHighScoreLabel read the stored best score for the current mode.
		/// </summary>
		private				void				OnNewGame(){
				UpdateScoreLabel(blockJam.CurrentScore);
				UpdateHighScoreLabel(-1);
				AlignBestScoreUI();
				UpdateUndoButtonState();
		}
		
		private				void				OnEndGame(){
				SetDefaultSaveData();
		}
		
		private				void				UpdateScoreLabel(int score){
				currentScoreLabel.GetComponent<CountAnimation>().Do(score,0.3f,true);
		}
		
		/// <summary>
		/// Each mode keeps its best score under its own PlayerPrefs key. A value of 0 or less falls
		/// back to that key. For example, 12345 is shown as "Best  12,345", using the current
		/// culture's group separator.
		/// </summary>
		private				void				UpdateHighScoreLabel(int _highScore){
				string typeStr		= string.Empty;
				
				switch (BJHelper.CurrentMode) {
				case BJConst.GAME_MODE.CLASSIC:
						typeStr	= "HIGHSCORE_AMOUNT";
						break;
				case BJConst.GAME_MODE.BOMB:
						typeStr	= "HIGHSCORE_BOMB_AMOUNT";
						break;
				case BJConst.GAME_MODE.PLUS:
						typeStr	= "HIGHSCORE_PLUS_AMOUNT";
						break;
				default:
						Debug.LogWarning("UpdateHighScoreLabel : Unkown mode name");
						break;
				}
				
				int tempHighscore = _highScore;
				if (tempHighscore <= 0){
						tempHighscore = PlayerPrefs.GetInt(typeStr, 0);
				}
				highscoreLabel.text =  string.Format("Best  {0}", tempHighscore.ToString("N0" ));
		}
		
		/// <summary>
		/// Sets the x position to the negative of the bounds' half-width. With extents.x of 1.5 the
		/// UI moves to x = -1.5, and y and z are kept.
		/// </summary>
		private				void				AlignBestScoreUI(){
				float offset		= Scene.GetBound(bestScoreUI).extents.x;
				Vector3 originPos	= bestScoreUI.transform.localPosition;
				bestScoreUI.transform.localPosition = new Vector3(-offset, originPos.y, originPos.z);
		}
		
		/// <summary>
		/// Classic mode keeps whatever is already playing, since the main scene starts bgm_classic.
		/// Other modes fade out and start "bgm_" plus the lowercase mode name, for example BOMB
		/// gives "bgm_bomb".
		/// </summary>
		private				void				PlayBGM(){
				if (BJHelper.CurrentMode == BJConst.GAME_MODE.CLASSIC){}
				else {
						string bgmName = string.Format("bgm_{0}", BJHelper.CurrentMode.ToString().ToLower());
						BMSoundHelper.StopBGM(0, true, 0.5f);
						BMSoundHelper.PlayBGM(bgmName, 0, true, true);					
				}
		}
		
		/// <summary>
		/// After rebuilding the board, the snapshot slots shift down: 1 becomes 0, 2 becomes 1, and
		/// 2 is removed. Any slot left empty has its key deleted, because GetString returns an
		/// empty string for a missing key.
		/// </summary>
		private				void				LoadPreviousMoveGame(Data.InstantSave save){
				int saveScore							= save.saveCurrentScore;
				int[] saveBoardSize				= save.saveBoardSize;
				int[][] saveBoardState		= save.saveBoardState;
				int[][] saveBlockManagerState	= save.saveBlockManagerState;
				int saveCurrentGainedGem		= save.saveCurrentGainedGem;
				
				blockJam.NewGameForUndo(saveBoardSize[0], saveBoardSize[1], saveBoardState, saveBlockManagerState,
				                        saveScore, saveCurrentGainedGem);
				
				PlayerPrefs.SetString("BlockJam_Save_Previous_0", PlayerPrefs.GetString("BlockJam_Save_Previous_1"));
				PlayerPrefs.SetString("BlockJam_Save_Previous_1", PlayerPrefs.GetString("BlockJam_Save_Previous_2"));
				
				PlayerPrefs.DeleteKey("BlockJam_Save_Previous_2");
				
				for (int i = 0; i < 2; i++){
						string key = "BlockJam_Save_Previous_" + i.ToString();
						string val = PlayerPrefs.GetString(key);
						
						if(string.IsNullOrEmpty(val) == true){
								PlayerPrefs.DeleteKey(key);
						}
				}
				
				// 리와인드 할 때 yumyum도 다시 돌려주기위해.
				string yumyumHistory = PlayerPrefs.GetString("USED_YUMYUM_HISTORY", "000");
				// The last character is the flag of the newest snapshot, which is the one being
				// undone. Prepending "0" and keeping 3 characters drops it. For example, "011"
				// refunds one yumyum and becomes "001".
				bool didUseYumyum = yumyumHistory.Substring(yumyumHistory.Length -1, 1).Equals("1");
				if (didUseYumyum == true){ 
						Wallet.Gain("yumyum", 1);
						Wallet.Save();
				}
				yumyumHistory = "0" + yumyumHistory;
				yumyumHistory = yumyumHistory.Substring(0, 3);
				PlayerPrefs.SetString("USED_YUMYUM_HISTORY", yumyumHistory);
				PlayerPrefs.Save();
				
				// An undo uses up one of the per-game undos and takes back one placed block.
				DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount -= 1;
				DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount -= 1;
				SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
		}
		
		/// <summary>
		/// Resumes a full save, including draw count, play time and random seed, which history
		/// snapshots do not refresh.
		/// </summary>
		private				void				LoadSavedGame(){
				int saveScore					= DataContainer<Data.Root>.Data.instantSaveData.saveCurrentScore;
				int[] saveBoardSize				= DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize;
				int[][] saveBoardState			= DataContainer<Data.Root>.Data.instantSaveData.saveBoardState;
		
				int[][] saveBlockManagerState	= DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState;
				int saveDrawedBlockCount		= DataContainer<Data.Root>.Data.instantSaveData.saveDrawedBlockCount;
				int savePlayedSec				= DataContainer<Data.Root>.Data.instantSaveData.savePlayedSec;
				int saveCurrentGainedGem		= DataContainer<Data.Root>.Data.instantSaveData.saveCurrentGainedGem;
				int saveLastSeed				= DataContainer<Data.Root>.Data.instantSaveData.saveLastSeed;
				
				blockJam.NewGameForSave(saveBoardSize[0], saveBoardSize[1], saveBoardState,
				                        saveBlockManagerState, saveScore, saveDrawedBlockCount, savePlayedSec,
				                        saveCurrentGainedGem, saveLastSeed);
		}
		
		/// <summary>
		/// Stores the seed, board, blocks, draw count and play time in the shared save data, then
		/// writes it out as the resumable game.
		/// </summary>
		private				void				SaveGame(){
				DataContainer<Data.Root>.Data.instantSaveData.saveLastSeed		= BMTool.Seed;
				
				SaveBoardStateWithSize();	// board는 일렬로 저장하고 불러올때 블럭의 개수로 다시 2차 배열을 나누어 저장함.
				SaveBlocks();
				
				DataContainer<Data.Root>.Data.instantSaveData.saveDrawedBlockCount	= Block.drawCount;
				DataContainer<Data.Root>.Data.instantSaveData.savePlayedSec			= BMRegenTimer.GetPassedSeconds("PLAY_TIME_SEC");
				
				SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
		}
		
		/// <summary>
		/// A history snapshot carries only the seed, board, score, gem and blocks. The undo buttons
		/// are refreshed afterwards, so the new snapshot can enable undo.
		/// </summary>
		private				void				SaveGameForHistory(bool didUseYumyum = false){
				DataContainer<Data.Root>.Data.instantSaveData.saveLastSeed = BMTool.Seed;
				
				SaveBoardStateWithSize();
				SaveBlocks();
				
				SaveInstantData.SerializeGameForHistory(DataContainer<Data.Root>.Data.instantSaveData);
				UpdateUndoButtonState();
				
				string yumyumHistory = PlayerPrefs.GetString("USED_YUMYUM_HISTORY", "000");
				yumyumHistory += didUseYumyum == true ? "1" : "0";
				// The new flag is appended and the oldest character dropped, so "001" plus a used
				// yumyum gives "0011" and then "011". The string must hold at least 3 characters
				// before this step.
				yumyumHistory = yumyumHistory.Substring(1, 3);
				PlayerPrefs.SetString("USED_YUMYUM_HISTORY", yumyumHistory);
		}
		
		/// <summary>
		/// Each tile becomes [boardType, blockType, hasBlock 0/1, bombTimer]. The size is stored as
		/// [Width, Height], which the loaders read back as saveBoardSize[0] and [1]. Score and gem
		/// are written here so that both save paths carry them.
		/// </summary>
		private				void				SaveBoardStateWithSize(){
				List<int[]> boardState = new List<int[]>();
				
				for (int i = 0; i < blockJam.board.Tiles.Count; i++) {
						int tileState				= (int)blockJam.board.Tiles[i].BoardType;
						int tileBlockType		= (int)blockJam.board.Tiles[i].BlockType;
						int hasBlock					= blockJam.board.Tiles[i].HasBlock == true ? 1 : 0;
						int bombTimer						= blockJam.board.Tiles[i].BombTimer;
						
						boardState.Add(new int[]{tileState, tileBlockType, hasBlock, bombTimer});
				}
				
				DataContainer<Data.Root>.Data.instantSaveData.saveCurrentScore		= blockJam.CurrentScore;
				DataContainer<Data.Root>.Data.instantSaveData.saveCurrentGainedGem	= blockJam.CurrentGainedGem;
				DataContainer<Data.Root>.Data.instantSaveData.saveBoardState		= boardState.ToArray();
				DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize			= new int[] { blockJam.board.Width, blockJam.board.Height };
		}
		
		/// <summary>
		/// Each waiting block is stored as [type, rotation], in the order of blockManager.Blocks.
		/// </summary>
		private				void				SaveBlocks(){
				List<int[]> blockManagerState = new List<int[]>();
				
				for (int i = 0; i < blockJam.blockManager.Blocks.Count; i++) {
						int blockType			= (int)blockJam.blockManager.Blocks[i].Type;
						int blockRotation	= (int)blockJam.blockManager.Blocks[i].Rotation;
						
						blockManagerState.Add(new int[]{blockType, blockRotation});
				}
				
				DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState = blockManagerState.ToArray();
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////
		
		private				bool				HasSavedGame(Data.InstantSave save){
				// Any one field left at its reset value (-1 or null) means there is no usable
				// save. These are exactly the fields SetDefaultSaveData resets.
				if (save.saveCurrentScore == -1){
						return false;
				}
				
				if (save.saveCurrentGainedGem == -1){
						return false;
				}
				
				if (save.saveDrawedBlockCount == -1){
						return false;
				}
				
				if (save.savePlayedSec == -1){
						return false;
				}
				
				if (save.saveBoardSize == null){
						return false;
				}
				
				if (save.saveBoardState == null){
						return false;
				}
				
				if (save.saveBlockManagerState == null){
						return false;
				}
				return true;
		}
		
		/// <summary>
		/// Resets only the resumable-game fields. Seed, unlock flags and the use counters are left
		/// alone, and the result is written out at once.
		/// </summary>
		private				void				SetDefaultSaveData(){
				DataContainer<Data.Root>.Data.instantSaveData.saveCurrentScore	= -1;
				DataContainer<Data.Root>.Data.instantSaveData.saveCurrentGainedGem	= -1;
				DataContainer<Data.Root>.Data.instantSaveData.saveDrawedBlockCount		= -1;
				DataContainer<Data.Root>.Data.instantSaveData.savePlayedSec				= -1;
				
				DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize				= null;
				DataContainer<Data.Root>.Data.instantSaveData.saveBoardState			= null;
				DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState		= null;
				
				SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////
		
		private				void				CheckAchievedBombModeTutorial(){
				// Runs only in bomb mode. The completion key is written in the popup's callback,
				// so the tutorial shows again until that callback runs.
				if (BJHelper.CurrentMode != BJConst.GAME_MODE.BOMB){
						return;
				}
				
				bool hasFinished = PlayerPrefs.HasKey("FINISH_TUTORIAL_BOMB");
				
				if (hasFinished == false){
						// Tutorial이 아직 안끝났으면  바로 시작
						Scene.ShowPopup("ModeTutorialPopup", BJConst.GAME_MODE.BOMB, new Action<object>(delegate(object param) {
								PlayerPrefs.SetInt("FINISH_TUTORIAL_BOMB", 1);
								PlayerPrefs.Save();
						}));
				}
		}
		
		private				void				CheckAchievedPlusModeTutorial(){
				// Same as the bomb tutorial, but for plus mode and with its own key.
				if (BJHelper.CurrentMode != BJConst.GAME_MODE.PLUS){
						return;
				}
				
				bool hasFinished = PlayerPrefs.HasKey("FINISH_TUTORIAL_PLUS");
				
				if (hasFinished == false){
						// Tutorial이 아직 안끝났으면  바로 시작
						Scene.ShowPopup("ModeTutorialPopup", BJConst.GAME_MODE.PLUS, new Action<object>(delegate(object param) {
								PlayerPrefs.SetInt("FINISH_TUTORIAL_PLUS", 1);
								PlayerPrefs.Save();
						}));
				}
		}
		
		/// <summary>
		/// Sets the form's local y to minus half the banner height. A banner of 0.8 world units
		/// gives y = -0.4, and a height of 0 leaves the form unchanged.
		/// </summary>
		private				void				UpdateUIPosByBannerHieght(){
				float offset = GetBannerHeightInWorld(this.gameObject, 0); 
				if (offset > 0.0f){
						form.SetLocalPositionY(-(offset/2));
				}
		}
		
		/// <summary>
		/// Undo is available only when slot 0 holds a snapshot and the per-game undo allowance is
		/// above 0. Unavailable buttons are drawn at 0.4 alpha.
		/// </summary>
		private				void				UpdateUndoButtonState(){
				foreach (BJUndo undo in blockJam.undo){
						undo.UpdateItemCountBubble();
				}
				
				string previousMoveStr= PlayerPrefs.GetString("BlockJam_Save_Previous_0");
				
				bool state			= string.IsNullOrEmpty(previousMoveStr) == false && 
						DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount > 0;
				
				for (int i = 0; i < undoButtons.Length; i++) {
						Color dstColor		= state == true ? Color.white : new Color(1f, 1f, 1f, 0.4f);
						undoButtons[i].transform.Find("img").GetComponent<tk2dSprite>().color = dstColor;
						undoButtons[i].gameObject.SetActive(i == Convert.ToInt32(state));
						undoButtons[i].SetBalloonAlpha(!state);
				}
		}
		
		/// <summary>
		/// Escape is checked in order: an open yumyum tutorial blocks it, an open side menu is
		/// closed, and a curtain blocks it. Otherwise a quit warning appears, and only a true
		/// answer leaves the scene and reports the stage end.
		/// </summary>
		private				void				OnEscape(){
				if (tutorialYumyum.activeSelf == true){
						return;
				}
				
				if (SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.IsShowing == true)	{
						SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.Hide();
						return;
				}
				
				if (Scene.IsCurtain() == true){
						return;
				}
				
				Scene.ShowPopup("WarningPopup", BJConst.WARNING_TYPE.PLAY_SECENE, delegate(object param) {
						bool isQuit		= (bool)param;
						
						if (isQuit == true){
								Scene.Back();
								DWATTHelper.endStageEvent(true, -1);
						}
				});
		}
		
		/// <summary>
		/// Returns the banner's pixel height converted to world length, plus the millimetre offset
		/// converted the same way. It returns 0 when no camera is found for the object.
		/// </summary>
		private				float			GetBannerHeightInWorld(GameObject go, float _offsetMilli){
				Debugger.Assert(go != null, "GetBannerHeightInWorld : parameter go is null");
				
				Camera cam = Scene.FindCameraForObject(go);
				if (cam == null){
						Debug.Log("camera not found. use mainCamera");
						cam = Camera.main;
						Debugger.Assert(cam != null, "mainCamera is null");
						return 0f;
				}
				
				float offset = BMTool.ConvertMillimeterToWorldLength(cam, _offsetMilli);
				int bannerHeightInPixel = AdManager.GetBannerHeightInPixel();
				float worldHight = BMTool.ConvertPixelToWorldLength(cam, bannerHeightInPixel) + offset;
				return worldHight;
		}
		
		
}
