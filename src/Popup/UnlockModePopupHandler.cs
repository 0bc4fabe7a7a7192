/*
 * Plays confetti and shows the panel for a game mode passed in on entry. OnEnterPopup unboxes the
 * param as an int mode, and UpdateUI turns on just the matching entry of modes. The close button
 * returns CANCEL, while escape closes with null.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class UnlockModePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField]	private Camera		cam;
	[SerializeField]	private GameObject	curtain;
						public GameObject[]	modes;

	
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
	}
	#endregion
	
	
	#region Event function of IPopupWnd
//==============================================================================
//	Event function of IPopupWnd
//============================================================================== 
	public void DoDataExchange() {}
	
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("confetti", false, 1.0f);
		
		// param is unboxed as int and then cast to the mode enum.
		BJConst.GAME_MODE mode = (BJConst.GAME_MODE)(int)param;
		UpdateUI( mode);
	}
	public void OnLeavePopup() {}
	#endregion
	
	
	#region event function of OnClickCallback
//==============================================================================
//	Event Function of OnClickCallback
//==============================================================================
	private void OnClickClose() {
		// The CANCEL result tells a button close apart from escape, which closes with null.
		BMSoundHelper.Play("button", false, 1.0f);
		Scene.ClosePopup("CANCEL");
	}
	
	private void OnEscape() {
		Scene.ClosePopup(null);
	}
	#endregion
	

	#region private methods
//==============================================================================
//	Private Methods
//============================================================================== 
	private void UpdateUI(BJConst.GAME_MODE _mode) {
		for(int i=0 ; i<modes.Length ; i++) {
			// Modes are offset by one: mode 1 turns on modes[0] and mode 2 turns on modes[1]; a
			// mode of 0 or one past the array hides every entry.
			modes[i].SetActive( i==((int)_mode)-1 );
		}
	}
		
	private void CheckInspectorMemebr() {
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(modes != null, "Inspector member modes is null");
	}
	#endregion
}
