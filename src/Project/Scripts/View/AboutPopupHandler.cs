/*
 * Handles a popup with four exits. The tutorials, rate and feedback buttons each play the button
 * sound and pass their own string to Scene.ClosePopup. Close passes null after the sound, and
 * escape passes null with no sound. Awake only runs the inspector checks.
 */
using UnityEngine;

public class AboutPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    [SerializeField]
    Camera cam = null;
    [SerializeField]
    GameObject curtain = null;

    void Awake()
    {
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }    

   
    void OnClickTutorials() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("TUTORIAL");
    }

    void OnClickRate() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("HAVING_FUN");
    }    
    
    void OnClickSendFeedBack() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("SEND_FEED_BACK");
    }
    
    void OnClickClose() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }

    void OnEscape() {
        Scene.ClosePopup(null);
    }
    
    /// <summary>
    /// Asserts that both serialized references were assigned in the inspector. A missing one is
    /// reported, but it is not filled in.
    /// </summary>
    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
    }
}
