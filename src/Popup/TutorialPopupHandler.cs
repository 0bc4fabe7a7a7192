/*
 * Runs a paged tutorial popup in which next-page clicks advance through pages, and reaching the
 * board page starts a chain of missions on a BlockJam board. OnEnterPopup subscribes to BlockJam's
 * removable-lines event and resets the page, mission and plan counters, so each opening restarts
 * from the first page; OnLeavePopup unsubscribes. Some missions wait for the player to clear
 * lines, checked in OnGetRemoveableLines. Others advance on their own after a blocking delay in
 * coSwitchMission. Once the missions run out the next page is shown, and paging past the last page
 * closes the popup and records the tutorial as finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;

public class TutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// Page index at which SwitchPageTo starts the mission sequence instead of only showing the
	/// page.
	/// </summary>
	private const int PREPARE_BOARD_PAGE_INDEX	= 2;
	
	[SerializeField]	private Camera			cam;
	[SerializeField]	private GameObject		curtain;
	public				BlockJam				blockJam;
	public				GameObject[]			pages;
	public				GameObject[]			missions;
	private				int						currentPageNum;
	private				int						currentMissionNum;
	private				int						boardPlanCount;
	/// <summary>
	/// Slide animator of the page or mission currently shown; OnUpdateScore plays its second step
	/// during mission 0.
	/// </summary>
	private				SlideObejctsInOrder		currentSlideObject;
	
	private List<int[][]>	tutorialPlans		= new List<int[][]>(); //튜토리얼 게시판 배치 판들
	/// <summary>
	/// Index 0 is checked for mission 0 and index 1 for mission 2, both in DidAchieveMission.
	/// </summary>
	private int[]			missionTargetLines	= {2, 2}; //각 미션을 달성하기 위한 없애야 하는 줄 수
	/// <summary>
	/// Indexed by currentMissionNum; true entries (missions 1 and 3) move on through
	/// coSwitchMission instead of loading a board.
	/// </summary>
	private bool[]			needAutoSwitchingMission	= {false, true, false, true}; //다음 보드를 자동으로 보여줘야 하는 지에 대한 각 미션별 여부
	/// <summary>
	/// Read as 25 entries for the 5 x 5 board NewTutorial creates; it is registered first in
	/// tutorialPlans, so mission 0 gets it.
	/// </summary>
	private int[][]			missionPlan1	= new int[][]{	new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{1, 0, 0}, new int[]{1, 0, 0}, new int[]{1, 0, 0}, new int[]{1, 0, 0}, new int[]{1, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}};
	/// <summary>
	/// Second registered plan, loaded for mission 2 once boardPlanCount has reached 1.
	/// </summary>
	private int[][]			missionPlan2	= new int[][]{	new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{1, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{1, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{1, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{1, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0},
															new int[]{2, 0, 0}, new int[]{2, 0, 0}, new int[]{1, 0, 0}, new int[]{2, 0, 0}, new int[]{2, 0, 0}};
	
	
	#region public methods
//==============================================================================
//	Public Methods
//============================================================================== 
	#endregion
	
	
	#region MonoBehaviour events
//==============================================================================
//	MonoBehaviour Events
//============================================================================== 
	private void Awake() {
		CheckInspectorMemebr();

		// Plans must be registered before any mission runs, because NewTutorial indexes
		// tutorialPlans by boardPlanCount.
		InitTutorialPlans();
	}
	#endregion
	
	
	#region Event function of IPopupWnd
//==============================================================================
//	Event function of IPopupWnd
//============================================================================== 
	public void DoDataExchange() {}
	
	public void OnEnterPopup(object param) {
		// Subscribed on entry and removed in OnLeavePopup, so a closed tutorial stops reacting to
		// board events.
		BlockJam.OnGetRemoveableLines += OnGetRemoveableLines;
		
		currentPageNum		= 0;
		currentMissionNum		= 0;
		// Resetting boardPlanCount makes plan loading start again from missionPlan1 on each
		// opening.
		boardPlanCount		= 0;
		SwitchPageTo(currentPageNum);
	}
	public void OnLeavePopup() {
		BlockJam.OnGetRemoveableLines -= OnGetRemoveableLines;
	}
	#endregion
	

	#region event function of OnClickCallback
//==============================================================================
//	Event Function of OnClickCallback
//==============================================================================
	private void OnGetRemoveableLines(List<int>[] _list) {
		Debugger.Assert(_list != null, "OnGetRemoveableLines : parameter _list is null");
		
		bool didAchieveMission = DidAchieveMission(_list);
		if(didAchieveMission) {
			currentMissionNum++;
			SwitchMissionTo();
		}
		
		// Once currentMissionNum reaches the mission count, the page after the board page is
		// shown.
		if(currentMissionNum == missions.Length)
			OnClickNextPage();
	}
	
	private void OnClickNextPage() {
		BMSoundHelper.Play("button", false, 1.0f);
		
		currentPageNum++;
		SwitchPageTo(currentPageNum);
	}
	
	private void OnClickClose() {
		BMSoundHelper.Play("button", false, 1.0f);
		
		Scene.ClosePopup("CANCEL");
		
		// Both closing paths, CANCEL here and MAIN in OnClickPlay, set FINISH_TUTORIAL to 1.
		PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
	}
	
	private void OnClickTheme(tk2dUIItem item) {
		BMSoundHelper.Play("button", false, 1.0f);
		
		// The clicked item's GameObject name becomes the theme name, so theme buttons must be
		// named after themes.
		BMThemeHelper.ThemeName = item.gameObject.name;
		
		OnClickNextPage();
	}
	
	private void OnClickPlay() {
		BMSoundHelper.Play("button", false, 1.0f);
		
		Scene.ClosePopup("MAIN");
		
		PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
	}
	#endregion
	

	#region private methods
//==============================================================================
//	Private Methods
//============================================================================== 
	private void NewTutorial(int modeIndex) {
		// Mission 0 maps to mode 0 and mission 2 to mode 1; any other index keeps 0. Each call
		// uses up the next plan, so the first call loads missionPlan1 and the second missionPlan2.
		int gameMode = 0;
		switch(modeIndex) {//0 : Color, 1 : Shape, 2 : Both(Color + Shape), //see Prefab/BlockJam.prefab 
		case 0: gameMode = 0; break;
		case 2: gameMode = 1; break;
		}
		blockJam.NewGameForTutorial( 5, 5, tutorialPlans[boardPlanCount], gameMode);
		boardPlanCount++;
	}
	
	private void SwitchPageTo(int pageIndex) {
		if(pageIndex >= pages.Length)
			OnClickClose();
		
		if(pageIndex == pages.Length -1)
			BMSoundHelper.Play("confetti", false, 1.0f);
		
		
		for(int i=0 ; i<pages.Length ; i++) {
			bool isTargetPage = (i == pageIndex)?
								true:
								false;
			
			//Show or hide page
			pages[i].SetActive(isTargetPage);
			
			//Slide object in order
			if(isTargetPage == true) {
				Transform	slideObject	= pages[i].transform.Find("SlideObjects");
				
				if(slideObject != null) {
					currentSlideObject	= slideObject.GetComponent<SlideObejctsInOrder>();
					if(currentSlideObject != null)
						currentSlideObject.In();
				}
			}
		}

		// On the board page the missions start at currentMissionNum, which OnEnterPopup set to 0.
		if(pageIndex == PREPARE_BOARD_PAGE_INDEX) {
			SwitchMissionTo();
		}
		if(pageIndex == pages.Length - 1) {
			currentSlideObject	= null; //completed slide object will be destroyed
		}
	}
	private void SwitchMissionTo() {
		// Shows only the current mission, turns every mission's finger back on and plays the
		// slide-in; mission 0 plays only step 0 and waits for a score update to play step 1.
		for(int i=0 ; i<missions.Length ; i++) {
			bool isTargetMission = (i == currentMissionNum)?
									true :
									false;
			//Show or hide mission
			missions[i].SetActive(isTargetMission);
			
			//Set a finger to be actived in default
			Transform finger = missions[i].transform.Find("finger");
			if(finger != null) {
				finger.gameObject.SetActive(true);
			}

			//Slide object in order
			if(isTargetMission == true) {
				Transform slideObject = missions[i].transform.Find("SlideObjects");
				if(slideObject != null) {
					currentSlideObject = slideObject.GetComponent<SlideObejctsInOrder>();
					if(currentSlideObject != null)
					if(currentMissionNum == 0) { //first time
						currentSlideObject.In(0);
						BlockJam.OnUpdateScore += OnUpdateScore;
					}
					else {
						currentSlideObject.In();
					}
				}
			}
		}

		// Example: mission 1 is flagged true, so it stays up for 2.5 s before mission 2 loads the
		// second plan; missions 0 and 2 load a board and wait for cleared lines.
		if(needAutoSwitchingMission[currentMissionNum]) {
			StartCoroutine(coSwitchMission());
		}
		else {
			NewTutorial(currentMissionNum);
		}
	}
	
	private void OnUpdateScore(int score) {
		// Unsubscribes on the first score update during mission 0, so step 1 plays once.
		if(currentSlideObject != null && currentMissionNum == 0) {
			currentSlideObject.In(1);
			BlockJam.OnUpdateScore -= OnUpdateScore;
		}
	}
	
	/** switch board with next plan automatically after some finishing some mission as many times */
	private IEnumerator coSwitchMission() {
		// Input on the popup camera is blocked for the 2.5 s wait and unblocked before advancing.
		Scene.Block(Scene.PopupCamera);
		yield return new WaitForSeconds(2.5f);
		Scene.UnBlock(Scene.PopupCamera);
		
		currentMissionNum++;
		// After the last mission this moves straight to the next page instead of calling
		// SwitchMissionTo with an index past the mission arrays.
		if(currentMissionNum >= missions.Length) {
			currentPageNum++;
			SwitchPageTo(currentPageNum);
			yield break;
		}

		SwitchMissionTo();
	}
	
	private bool DidAchieveMission(List<int>[] _list) {
		Debugger.Assert(_list != null, "DidAchieveMission : parameter _list is null"); 
		
		// Only missions 0 and 2 can succeed here, and every other mission returns false. Example:
		// in mission 0, a first list containing 2 returns true.
		bool result = false;
		switch(currentMissionNum) {
		case 0:
			if(_list[0].Contains( missionTargetLines[0] ))
				result = true;
			break;
		case 2:
			if(_list[1].Contains( missionTargetLines[1] ))
				result = true;
			break;
		}
		
		return result;
	}
	
	/** register plan */
	private void InitTutorialPlans() {
		tutorialPlans.Add( missionPlan1 );
		tutorialPlans.Add( missionPlan2 );
	}
		
	/// <summary>
	/// Called from Awake, so a missing inspector assignment is reported before the popup is used.
	/// </summary>
	private void CheckInspectorMemebr() {
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(blockJam != null, "Inspector member blockjam is null");
		Debugger.Assert(pages != null, "Inspector member pages is null");
		Debugger.Assert(missions != null, "Inspector member missions is null");
	}
	#endregion
}
