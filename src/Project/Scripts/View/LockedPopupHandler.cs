/*
 * Explains a locked game mode. OnEnterPopup unboxes its parameter as an int, casts it to
 * BJConst.GAME_MODE and plays a warning sound. It then shows that mode's panel and a played-games
 * counter. Close and escape pass null.
 */
using UnityEngine;

public class LockedPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    
    public GameObject[] modes;
    public TextMesh plusModeCounterLabel;

    void Awake()
    {
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {
    }
    
    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("warning", false, 1.0f);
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
        int playCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
        // Shows progress as played over required, e.g. "3 / 10" when PLAYED_GAME_COUNT is 3 and
        // the constant is 10. A missing key reads as 0.
        string appendText = string.Format("{0} / {1}", playCount, BJConst.PLAY_COUNT_FOR_UNLOCK_PLUSMODE);
        plusModeCounterLabel.text = appendText;

        for(int i = 0; i < modes.Length; ++i)
        {
            // Mode values are offset by one from the array: value 1 shows element 0 and value 2
            // shows element 1.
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
    }
}
