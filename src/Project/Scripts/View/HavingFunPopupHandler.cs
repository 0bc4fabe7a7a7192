/*
 * Asks whether the player is having fun. Entering plays the "please" sound. Rate passes "RATE" to
 * Scene.ClosePopup and close passes "CANCEL", each with the button sound, while escape passes null
 * silently.
 */
using UnityEngine;

public class HavingFunPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    

    void Awake()
    {
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {

    }
    
    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("please", false, 1.0f);
    }
    
    public void OnLeavePopup()
    {
    }

    void OnClickRate() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("RATE");
    }
    
    void OnClickClose() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("CANCEL");
    }

    void OnEscape() {
        Scene.ClosePopup(null);
    }
    
    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
    }
}
