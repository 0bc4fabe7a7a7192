/*
 * Shows details for one store item. OnEnterPopup receives a name string, activates the matching
 * entry in items and enables the close colliders. Closing disables the colliders before closing
 * the popup.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class StoreItemInfoPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public BoxCollider closeAreaCollider;
	public BoxCollider closeButtonCollider;

	public GameObject[] items;

	void Awake() {
		CheckInspectorMemebr();
	}

	#region IHandlerBase

	public void DoDataExchange() {}

	public void OnEnterPopup(object param) {
		UpdateView(param);
		ActiveColliders(true);
	}

	public void OnLeavePopup() {}

	#endregion

	void OnClickClose() {
		BMSoundHelper.Play("button");
		ActiveColliders(false);
		Scene.ClosePopup();
	}
	
	void UpdateView(object p) {
		// Any string other than "YUMYUM" or "UNDO" hides both entries; a non-string param throws
		// on this cast.
		System.String childName = (System.String)p;
		items[0].SetActive(childName.Equals("YUMYUM"));
		items[1].SetActive(childName.Equals("UNDO"));
	}

	void OnEscape() {
		Scene.ClosePopup();
	}

	void ActiveColliders(bool active)
	{
		// Both colliders are switched together so that the close area and the close button accept
		// taps only while the popup is open.
		closeAreaCollider.enabled = active;
		closeButtonCollider.enabled = active;
	}

	void CheckInspectorMemebr() {
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(closeAreaCollider != null, "Inspector member closeAreaCollider is null");
		Debugger.Assert(closeButtonCollider != null, "Inspector member closeButtonCollider is null");
		Debugger.Assert(items != null, "Inspector member items is null");
	}
}
