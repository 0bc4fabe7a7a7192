/*
 * Shows a notice popup that holds no data of its own. Entering and leaving do nothing, and both
 * the close button and escape close it with a null result, with the button also playing a click
 * sound.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class UpdateNoticePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField]	private Camera		cam;
	[SerializeField]	private GameObject	curtain;

	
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
	
	/// <summary>
	/// The param is ignored, so any value from the caller, null included, opens the same notice.
	/// </summary>
	public void OnEnterPopup(object param) {}
	public void OnLeavePopup() {}
	#endregion
	
	
	#region event function of OnClickCallback
//==============================================================================
//	Event Function of OnClickCallback
//==============================================================================
	private void OnClickClose() {
		BMSoundHelper.Play("button", false, 1.0f);
		// Returns null, the same result as escape, so the caller cannot tell the two apart.
		Scene.ClosePopup(null);
	}
	
	private void OnEscape() {
		// Escape closes without the button sound.
		Scene.ClosePopup(null);
	}
	#endregion
	

	#region private methods
//==============================================================================
//	Private Methods
//============================================================================== 
		
	private void CheckInspectorMemebr() {
		// Run from Awake to report a missing camera or curtain assignment early.
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
	}
	#endregion
}
