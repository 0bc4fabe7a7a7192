/*
 * Shows the tutorial panel for the game mode passed to OnEnterPopup as a boxed int. For the bomb
 * mode it also sets the sample bomb's Timer to 2. Close and escape pass null to Scene.ClosePopup.
 */
using UnityEngine;

public class ModeTutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    
    public Bomb bomb;
    public GameObject[] modes;

    void Awake()
    {
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {
    }
    
    public void OnEnterPopup(object param)
    {
        var mode = (BJConst.GAME_MODE)(int)param;
        UpdateUI(mode);
    }
    
    public void OnLeavePopup()
    {
    }

    void OnClickClose() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }

    void UpdateUI(BJConst.GAME_MODE _mode)
    {
        if(_mode == BJConst.GAME_MODE.BOMB)
        {
            bomb.Timer = 2;
        }
        for(int i = 0; i < modes.Length; ++i)
        {
            // Panels are indexed by mode value minus one, so a mode whose value is 0 or past the
            // array shows no panel.
            modes[i].SetActive((int)_mode - 1 == i);
        }
    }

    void OnEscape()
    {
        Scene.ClosePopup(null);
    }

    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
        PriveLio.Diagnostics.Debugger.Assert(bomb != null, "Inspector member bomb is null");
    }
}
