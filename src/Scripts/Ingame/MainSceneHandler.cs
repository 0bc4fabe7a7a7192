/*
 * Runs the main menu scene. On entry it keeps bgm_classic playing, shows the first-run tutorial
 * and raises OnEnter. If the instant save data still holds a game, it switches almost at once to
 * PlayScene; otherwise it starts the face's sleep animation. The mode buttons store the chosen
 * mode in PlayerPrefs under "GAMEMODE" before changing scene, and locked modes show a LockedPopup
 * instead. An endless coroutine wiggles the play button while the scene is shown, and it is
 * stopped with the face animation on leaving.
 */
using UnityEngine;
using System.Collections;
using System;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;

public class MainSceneHandler : MonoBehaviour, IHandlerBase , IGameScene {
		public delegate void MainSceneEvent(string s);
		/// <summary>
		/// Static event raised with "MainScene" on each entry.
		/// </summary>
		public static event MainSceneEvent OnEnter;
		
		[SerializeField]	private	Camera		cam;
		[SerializeField]	private	GameObject	curtain;
		public				Transform	playButton;
		public				GameObject	bombModeLock;
		public				GameObject	plusModeLock;
		
		
		public				TMFace		face;
		
		private				void Awake(){
				CheckInspectorMemebr();
		}


		public				void DoDataExchange(){}
		
		/// <summary>
		/// The music restarts only if bgm_classic is not already playing, so returning from classic
		/// play keeps it running. The present popup check still runs after a scene change has been
		/// requested.
		/// </summary>
		public				void OnEnterScene(object param){
				if (BMSoundHelper.IsPlaying("bgm_classic") ==false) {
						BMSoundHelper.StopBGM(0, true, 0.5f);
						BMSoundHelper.PlayBGM("bgm_classic", 0, true, true);
				}
				CheckAchievedTutorial();
				OnEnter("MainScene");
				
				// This check looks only at the three arrays. PlaySceneHandler also checks the -1
				// fields and starts a new game if any of them is set.
				if (HasSavedGame() == true){
						Scene.SceneChangeTime = 0.01f;
						Scene.ChangeTo("PlayScene");
				}else{
						face.AnimateSleep();
				}
				
				UpdateBombModeButtonState();
				UpdatePlusModeButtonState();
				StartCoroutine("coAnimatePlayButotnIdle");
				CheckCanAppearPresentPopup();
		}
		
		/// <summary>
		/// StopCoroutine by name works because the coroutine was started by the same string.
		/// </summary>
		public				void OnLeaveScene(){
				StopCoroutine("coAnimatePlayButotnIdle");
				face.StopSleepAnimation();
				face.CurrentState = TMFace.STATE.IDLE;
		}
		
		/// <summary>
		/// The mode is saved to PlayerPrefs before the scene change.
		/// </summary>
		private				void OnClickPlayClassic(){
				PlayerPrefs.SetInt("GAMEMODE", (int)BJConst.GAME_MODE.CLASSIC);
				PlayerPrefs.Save();
				BMSoundHelper.Play("button");
				Scene.ChangeTo("PlayScene");
		}
		
		/// <summary>
		/// The unlock flag lives in the instant save data, the same flag that drives the lock
		/// overlay.
		/// </summary>
		private				void OnClickPlayBombMode(){
				bool isUnlockBombMode = DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode;
				
				if (isUnlockBombMode == true){
						PlayerPrefs.SetInt("GAMEMODE", (int)BJConst.GAME_MODE.BOMB);
						PlayerPrefs.Save();
						BMSoundHelper.Play("button");
						Scene.ChangeTo("PlayScene");
				}else{
						Scene.ShowPopup("LockedPopup", BJConst.GAME_MODE.BOMB, null);
				}
		}
		
		private				void OnClickPlayPlusMode(){
				bool isUnlockPlusMode = DataContainer<Data.Root>.Data.instantSaveData.unlockPlusMode;
				
				if (isUnlockPlusMode == true){
						PlayerPrefs.SetInt("GAMEMODE", (int)BJConst.GAME_MODE.PLUS);
						PlayerPrefs.Save();
						BMSoundHelper.Play("button");
						Scene.ChangeTo("PlayScene");
				}else{
						Scene.ShowPopup("LockedPopup", BJConst.GAME_MODE.PLUS, null);
				}
		}
		
		private				bool HasSavedGame(){
				if (DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize == null){
						return false;
				}
				
				if (DataContainer<Data.Root>.Data.instantSaveData.saveBoardState == null){
						return false;
				}
				
				if (DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState == null){
						return false;
				}
				
				return true;
		}
		
		/// <summary>
		/// The lock overlay is visible while the mode is still locked.
		/// </summary>
		private				void				UpdateBombModeButtonState(){
				bombModeLock.SetActive(!DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode);
		}
		
		private				void				UpdatePlusModeButtonState(){
				plusModeLock.SetActive(!DataContainer<Data.Root>.Data.instantSaveData.unlockPlusMode);
		}
		
		/// <summary>
		/// An open side menu takes the escape first. Otherwise the app quits only when the warning
		/// popup returns true.
		/// </summary>
		private				void				OnEscape(){
				if (SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.IsShowing == true)	{
						SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.Hide();
						return;
				}
				
				Scene.ShowPopup("WarningPopup", BJConst.WARNING_TYPE.MAIN_SCENE, delegate(object isOK) {
						if ((bool)isOK == false){
								return;
						}
						
						NativeInterface.ApplicationQuit();
				});
		}
		
		/// <summary>
		/// Each cycle waits 5 seconds and then waits for the 0.8-second wiggle to finish, so one
		/// cycle takes about 5.8 seconds. The loop never ends on its own.
		/// </summary>
		private				IEnumerator	coAnimatePlayButotnIdle() {
				while (true) {
						yield return new WaitForSeconds(5);
						
						yield return StartCoroutine(AnimatePlayButotnIdle().WaitForCompletion());
				}
		}
		
		/// <summary>
		/// Starts from no rotation, turns to 5 degrees about z over 0.3 seconds, then springs back
		/// to no rotation over 0.5 seconds. Both values are absolute, not relative.
		/// </summary>
		private				Holoville.HOTween.Sequence AnimatePlayButotnIdle(){
				playButton.localRotation = Quaternion.identity;
				Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence(new SequenceParms().IntId(playButton.GetInstanceID()));
				
				TweenParms parms = new TweenParms().Prop("localRotation", Vector3.forward * 5, false).Ease(EaseType.EaseOutQuad);
				seq.Append(HOTween.To(playButton, 0.3f, parms));
				parms = new TweenParms().Prop("localRotation", Quaternion.identity, false).Ease(EaseType.EaseOutElastic);
				seq.Append(HOTween.To(playButton, 0.5f, parms));
				seq.Play();
				return seq;
		}
		
		/// <summary>
		/// The tutorial popup opens whenever the "FINISH_TUTORIAL" key is absent. This method does
		/// not write that key.
		/// </summary>
		private				void CheckAchievedTutorial(){
				bool hasFinished = PlayerPrefs.HasKey("FINISH_TUTORIAL");
				
				if (hasFinished == false){
						// Tutorial이 아직 안끝났으면  바로 시작
						Scene.ShowPopup("TutorialPopup", null, new Action<object>(delegate(object  p) {
								string ret = (string)p;
								switch (ret) {
								case "MAIN":
										break;
										
								case "CANCEL":
										break;
								}
						}));
				}
		}
		
		/// <summary>
		/// The present popup appears only when the "PRESENT_TRAGET_DATE" timer key exists and no
		/// time remains. It opens 1.1 seconds later through Invoke.
		/// </summary>
		private				void				CheckCanAppearPresentPopup(){
				bool exist = BMRegenTimer.HasKey("PRESENT_TRAGET_DATE");
				
				if (exist == false){
				}else{
						if (BJHelper.GetCurrentPresentRemainTime().TotalSeconds <= 0){
								Invoke("ShowPresentPopup",1.1f);
						}
				}
		}
		private				void				ShowPresentPopup(){
				Scene.ShowPopup("PresentPopup");
		}
		
		private				void CheckInspectorMemebr(){
				Debugger.Assert(cam != null,			"Inspector member cam is null");
				Debugger.Assert(curtain != null,		"Inspector member curtain is null");
				
				Debugger.Assert(playButton != null,		"Inspector playButton cam is null");
				Debugger.Assert(bombModeLock != null,	"Inspector member bombModeLock is null");
				Debugger.Assert(plusModeLock != null,	"Inspector member plusModeLock is null");
				
				Debugger.Assert(face != null,			"Inspector member face is null");
		}
		
		
}
