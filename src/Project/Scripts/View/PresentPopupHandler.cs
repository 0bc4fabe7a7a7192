/*
 * Runs the free gift cycle. OnEnterPopup picks a view from BJHelper.GetCurrentPresentState and
 * restores the notification toggle. A request sets the PRESENT_TRAGET_DATE timer
 * BJConst.PRESENT_PREPARE_DAY days ahead and may register an alarm. It then shows the preparing
 * view, where coUpdateTimeLeft counts down each second and switches to the receive view at zero.
 * Opening plays a tween sequence, grants the yumyum, removes the timer and picks a received view
 * from the yumyum count.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio.Diagnostics;

/// <summary>
/// coUpdateTimeLeft
///  update label(timeLeftLabels)
///  compare present target date to today datetime
/// 
/// AnimateOpenGiftBox
///  etc: shake gift box
/// 
/// coOpenGiftBox
///  play gift box animate
///  gift yumyum +1
///  ChangeViewByIndex wheather can more receive free gift
/// 
/// ChangeViewByIndex
///  active view(RecievePresent, RequestPresent, Preparing)
///  start coroutine(coUpdateTimeLeft), In viewstate of preparing
/// 
/// UpdateStateNotification
///  local notification to use(disable and enable)
/// 
/// OnApplicationPause
///  start coroutine(coUpdateTimeLeft) after checkig pause resume
/// 
/// OnClickRequest
///  ChangeViewByIndex -> Preparing
///  localnotification will register
/// </summary>
public class PresentPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    private const int PRESENT_YUMYUM_AMOUNT = 1;
    #region Inspector Member
	[SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    

    public GameObject[] views;
    /// <summary>
    /// Four labels in order: days, hours, minutes and seconds.
    /// </summary>
    public TextMesh[] timeLeftLabels;

    public tk2dUIToggleButton toggleNotification;

    public Transform giftBoxForOpen;
    #endregion
    /// <summary>
    /// didClickClose is reset on each entry, while didClickOpen is reset only when the receive view
    /// is shown.
    /// </summary>
    private bool didClickClose;
    private bool didClickOpen;

    #region MonoBehaviour Method
    
    void Awake()
    {
        CheckInspectorMemebr();
    }

    #endregion

    #region Member Message
    public void DoDataExchange()
    {

    }
    
    public void OnEnterPopup(object param)
    {
        didClickClose = false;

        ChangeViewByIndex(BJHelper.GetCurrentPresentState());

        // The first entry defaults notifications to on; later entries keep the player's choice.
        if(PlayerPrefs.HasKey("NEED_NOTIFICATION") == false)
        {
            PlayerPrefs.SetInt("NEED_NOTIFICATION", (int)Flag.ON);
            PlayerPrefs.Save();
        }

        bool on = PlayerPrefs.GetInt("NEED_NOTIFICATION") == (int)Flag.ON;
        toggleNotification.IsOn = on;
    }
    
    public void OnLeavePopup()
    {
    }
    #endregion

    /// <summary>
    /// The running countdown subtracts one second per tick and does not count time spent paused.
    /// Restarting it on resume reads the remaining time again.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(pause == false)
        {
            if(views[(int)BJConst.FREEGIFT_STATE.PREPARING].activeSelf)
            {
                StopCoroutine("coUpdateTimeLeft");
                StartCoroutine("coUpdateTimeLeft");
            }
        }
    }

    void OnClickRequest() {
        DWATTHelper.logEvent("FreeGiftPopup", "REQUEST_CLICKED", "1");
        BMSoundHelper.Play("button", false, 1.0f);
        // RegisterLocalNotification reads this key back for the alarm date, so the timer must be
        // set before that call.
        BMRegenTimer.Add("PRESENT_TRAGET_DATE");
        BMRegenTimer.AddDays("PRESENT_TRAGET_DATE", BJConst.PRESENT_PREPARE_DAY);

        bool on = PlayerPrefs.GetInt("NEED_NOTIFICATION") == (int)Flag.ON;
        if(on)
        {
            RegisterLocalNotification();
        }

        ChangeViewByIndex(BJConst.FREEGIFT_STATE.PREPARING);
    }
    void OnClickOkFromPrepareing()
    {
        if (didClickClose) return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }

    void OnClickOkFromCannot()
    {
        if(didClickClose) return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }
    
    void OnClickOpen() {
        if(didClickOpen) return;
        didClickOpen = true;

        StartCoroutine(coOpenGiftBox());
    }
    
    void OnClickClose() {
        if(didClickClose) return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }

    /// <summary>
    /// Acts only when the toggle differs from the stored flag. On registers the alarm, off removes
    /// all alarms, and the new value is saved.
    /// </summary>
    void UpdateStateNotification()
    {
        bool on = PlayerPrefs.GetInt("NEED_NOTIFICATION") == (int)Flag.ON;
        if(on == toggleNotification.IsOn)
        {
            return;
        }

        if(toggleNotification.IsOn)
        {
            RegisterLocalNotification();
        }
        else
        {
            UnRegisterLocalNotification();
        }

        PlayerPrefs.SetInt("NEED_NOTIFICATION", toggleNotification.IsOn ? (int)Flag.ON : (int)Flag.OFF);
        PlayerPrefs.Save();
        BMSoundHelper.Play("button", false, 1.0f);
    }

    void ChangeViewByIndex(BJConst.FREEGIFT_STATE index)
    {
        // Only the view whose index equals the state's int value stays active.
        for(int i = 0; i < views.Length; ++i)
        {
            if((int)index == i)
            {
                views[i].SetActive(true);
            }
            else
            {
                views[i].SetActive(false);
            }            
        }
        
        switch(index)
        {
            case BJConst.FREEGIFT_STATE.CAN_REQUEST:
                DWATTHelper.logEvent("FreeGiftPopup", "REQUEST_APPEARED", "1");
                break;
            case BJConst.FREEGIFT_STATE.PREPARING:
                // Started by name so that OnApplicationPause can stop it by the same name.
                StartCoroutine("coUpdateTimeLeft");
                break;
            case BJConst.FREEGIFT_STATE.CAN_RECIEVE:
                // Restores the position and scale that AnimateOpenGiftBox changed, and allows
                // opening again.
                giftBoxForOpen.localPosition = new Vector3(0, 0, -1.0f);
                giftBoxForOpen.localScale = Vector3.one;
                didClickOpen = false;
                break;
            case BJConst.FREEGIFT_STATE.RECEIVED_CAN_REQUEST:
                break;
            case BJConst.FREEGIFT_STATE.RECEIVED_CANNOT_REQUEST:
                break;
        }

    }

    IEnumerator coUpdateTimeLeft()
    {
        // The remaining time is read once and then decremented locally. For 1 day 2 hours the
        // labels show 1, 2, 0, 0. The tick that reaches zero switches to CAN_RECIEVE and ends the
        // loop. A negative start shows zeros and ends after one tick.
        System.TimeSpan ts = BJHelper.GetCurrentPresentRemainTime();
        do
        {
        	timeLeftLabels[0].text = Mathf.Max(0, ts.Days).ToString();
        	timeLeftLabels[1].text = Mathf.Max(0, ts.Hours).ToString();
        	timeLeftLabels[2].text = Mathf.Max(0, ts.Minutes).ToString();
        	timeLeftLabels[3].text = Mathf.Max(0, ts.Seconds).ToString();

            yield return new WaitForSeconds(1.0f);
            ts = ts.Subtract(System.TimeSpan.FromSeconds(1.0f));

            if(ts.TotalSeconds <= 0)
                ChangeViewByIndex(BJConst.FREEGIFT_STATE.CAN_RECIEVE);
        } while(ts.TotalSeconds > 0);
    }

    void RegisterLocalNotification()
    {
        // All alarms are removed first, so repeated requests leave one alarm for the current
        // target date.
        PriveLio.Alarm.AllUnRegister();
        System.DateTime date = BMRegenTimer.GetDateTime("PRESENT_TRAGET_DATE");
        string title = "FREE GIFT";
        string message = "Collect your FREE gift now!";
        PriveLio.Alarm.Register(title, message, date, false);
    }
    void UnRegisterLocalNotification()
    {
        PriveLio.Alarm.AllUnRegister();
    }

    IEnumerator coOpenGiftBox()
    {
        BMSoundHelper.Play("giftbox_shake", false, 1.0f);
        // Waits for the whole tween sequence before playing the open sounds and granting the
        // reward.
        yield return StartCoroutine(AnimateOpenGiftBox().WaitForCompletion());
        BMSoundHelper.Play("giftbox_open", false, 1.0f);
        BMSoundHelper.Play("giftbox_reward", false, 1.0f);
        
        PriveLio.Wallet.Gain("yumyum", PRESENT_YUMYUM_AMOUNT, null);
        PriveLio.Wallet.Save();

        BMRegenTimer.Remove("PRESENT_TRAGET_DATE");
        // With 3 or more yumyum after the grant, the player gets the view that cannot request
        // again; with fewer, the view that can.
        BJConst.FREEGIFT_STATE state = (PriveLio.Wallet.GetItemCount("yumyum") >= 3) ? BJConst.FREEGIFT_STATE.RECEIVED_CANNOT_REQUEST : BJConst.FREEGIFT_STATE.RECEIVED_CAN_REQUEST;
        ChangeViewByIndex(state);
    }
    Sequence AnimateOpenGiftBox()
    {
        Sequence mySequence = new Sequence();
        {
            // Starts at z -0.2 and shakes 0.4 units right in 10 yoyo loops of 0.05 s, about 0.5 s
            // in all. A scale-up to double, lasting 0.5 s, is inserted at 0.6 s, so the sequence
            // runs about 1.1 s.
            giftBoxForOpen.localPosition = new Vector3(0, 0, -0.2f);
            TweenParms tp = new TweenParms();
            tp.Prop("localPosition", Vector3.right * 0.4f); // To
            tp.Ease(EaseType.EaseInOutQuad);
            tp.Loops(10, LoopType.Yoyo);
            mySequence.Append(HOTween.To(giftBoxForOpen, 0.05f, tp));
        }
        {
            TweenParms tp = new TweenParms();
            tp.Prop("localScale", Vector3.one * 2); // To
            tp.Ease(EaseType.EaseOutQuad);
            mySequence.Insert(0.6f,HOTween.To(giftBoxForOpen, 0.5f, tp));
        }
        mySequence.Play();
        return mySequence;
    }

    void OnEscape()
    {
        if (didClickClose) return;
        didClickClose = true;
        
        Scene.ClosePopup(null);
    }

    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
        PriveLio.Diagnostics.Debugger.Assert(views != null, "Inspector member views is null");
        PriveLio.Diagnostics.Debugger.Assert(timeLeftLabels != null, "Inspector member timeLeftLabels is null");
    }
}
