/*
 * Shows a confirmation popup whose message is picked by a warning type passed on entry.
 * OnEnterPopup plays a warning sound and looks up the text in messages. OK closes with true, while
 * the close button and escape close with false, so the caller reads a yes or no answer from the
 * popup result.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class WarningPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField]	private Camera				cam;
	[SerializeField]	private GameObject			curtain;
						public TextMesh				description;
						/// <summary>
						/// Indexed by the warning type's int value: type 0 shows the first message
						/// and type 1 the second; other values fall outside the array.
						/// </summary>
						private string[]			messages	= { "Your current game will be over.\nAre you sure?",
																"Do you really want to quit a game?"};

	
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
		BMSoundHelper.Play("warning", false, 1.0f);
		// param is unboxed as int, then cast to the warning type.
		UpdateDescription( (BJConst.WARNING_TYPE)(int)param );
	}
	
	public void OnLeavePopup() {}
	#endregion
	
	
	#region event function of OnClickCallback
//==============================================================================
//	Event Function of OnClickCallback
//==============================================================================
	private void OnClickOk() {
		BMSoundHelper.Play("button", false, 1.0f);
		// true tells the caller the warning was confirmed.
		Scene.ClosePopup(true);
	}
	
	private void OnClickClose() {
		BMSoundHelper.Play("button", false, 1.0f);
		Scene.ClosePopup(false);
	}
	#endregion
	

	#region private methods
//==============================================================================
//	Private Methods
//============================================================================== 
	private void UpdateDescription(BJConst.WARNING_TYPE type) {
		// description must be assigned, which CheckInspectorMemebr asserts in Awake.
		description.text	= messages[(int)type];
	}
	
	private void OnEscape() {
		// Escape counts as a refusal, the same as the close button but without its sound.
		Scene.ClosePopup(false);
	}
	private void CheckInspectorMemebr() {
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(description != null, "Inspector member description is null");
	}
	#endregion
}
