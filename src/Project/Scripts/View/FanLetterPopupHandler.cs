/*
 * Runs a two-step fan letter popup. Entering plays a sound and shows step 0. SendFeedBack counts
 * the attempt in PlayerPrefs, grants 3 yumyum, saves the wallet, shows step 1 with confetti and
 * opens a feedback message through NativeInterface.SendFeedback. Close passes null to
 * Scene.ClosePopup.
 */
using UnityEngine;
using PriveLio;

public class FanLetterPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    
    public GameObject[] steps;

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
        ShowStepByIndex(0);
    }
    
    public void OnLeavePopup()
    {
    }

    void OnClickClose() {
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }

    void SendFeedBack()
    {
        // The key holds a count, not a flag. GetInt returns 0 when the key is absent, so the first
        // send stores 1 and each later send adds 1.
        int try_to_get_reward_count = PlayerPrefs.GetInt("DID_CLAIM_FANLETTER_REWARD");
        ++try_to_get_reward_count;
        PlayerPrefs.SetInt("DID_CLAIM_FANLETTER_REWARD", try_to_get_reward_count);
        PlayerPrefs.Save();
        Wallet.Gain("yumyum", 3, null);
        Wallet.Save();
        BMSoundHelper.Play("button", false, 1.0f);
        ShowStepByIndex(1);
        NativeInterface.SendFeedback("feedback@studio.example", "[FANLETTER]");
    }

    /// <summary>
    /// Shows only the matching step; an index outside steps hides all of them.
    /// </summary>
    void ShowStepByIndex(int index)
    {
        for(int i = 0; i < steps.Length; ++i)
        {
            steps[i].SetActive(i == index);
        }
        if(index==1)
            BMSoundHelper.Play("confetti", false, 1.0f);
    }
    
    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
        PriveLio.Diagnostics.Debugger.Assert(steps != null, "Inspector member steps is null");
    }
}
