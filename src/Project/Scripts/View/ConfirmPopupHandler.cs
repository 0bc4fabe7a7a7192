/*
 * Shows a confirmation whose text and buttons come from the object array given to OnEnterPopup. OK
 * passes true to Scene.ClosePopup, while close and escape pass false. didClickClose is reset on
 * each entry and lets only the first of these act.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using PriveLio;

public class ConfirmPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    

    public TextMesh titleLabel;
    public TextMesh descriptionLabel;
    public GameObject[] buttonMode;
    /// <summary>
    /// Set by the first of OK, close or escape, so repeated taps during closing pass no second
    /// result.
    /// </summary>
    private bool didClickClose;

    /// <summary>
    /// Values double as indexes into buttonMode: ONE selects element 0 and TWO selects element 1.
    /// </summary>
    enum BUTTON_TYPE
    {
        ONE,
        TWO,
    }

    void Awake()
    {
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {

    }
    
    public void OnEnterPopup(object param)
    {
        didClickClose = false;
        UpdateLabels(param);
    }
    
    public void OnLeavePopup()
    {
    }

    void OnClickOk() {
        if(didClickClose)   return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(true);
    }
    
    void OnClickClose() {
        if(didClickClose) return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(false);
    }

    /// <summary>
    /// The first element must be a string. "STORE" also needs an ItemInfo second and shows two
    /// buttons, while "UNDO" shows one. Any other string leaves labels and buttons unchanged.
    /// </summary>
    void UpdateLabels(object param)
    {
        object[] arguments = (object[])param;
        if (string.Equals((string)arguments[0], "STORE"))
        {
	        ItemInfo ii = (ItemInfo)arguments[1];
            // Every type other than YUMYUM is labelled Undo. With a reward of 1500 the title reads
            // "Yum Yum x1,500" under comma grouping.
            string itemName = (ii.itemType == ItemInfo.TYPE.YUMYUM) ? "Yum Yum" : "Undo";
	        titleLabel.text = string.Format("{0} x{1}", itemName, ii.reward.ToString("N0"));
	        descriptionLabel.text = "Are you sure you want to buy it?";
	        UpdateButtonMode(BUTTON_TYPE.TWO);
        }
        else if (string.Equals((string)arguments[0], "UNDO"))
        {
	        titleLabel.text = "Undo Item";
	        descriptionLabel.text = "Do you want to undo it?";
            UpdateButtonMode(BUTTON_TYPE.ONE);
        }
    }
    
    void CheckInspectorMemebr()
    {
        Debugger.Assert(cam != null, "Inspector member cam is null");
        Debugger.Assert(curtain != null, "Inspector member curtain is null");
        Debugger.Assert(titleLabel != null, "Inspector member titleLabel is null");
        Debugger.Assert(descriptionLabel != null, "Inspector member descriptionLabel is null");
    }
    
    void OnEscape()
    {
        if (didClickClose) return;
        didClickClose = true;
        Scene.ClosePopup(false);
    }

    /// <summary>
    /// Activates only the element whose index equals the mode value and hides the rest.
    /// </summary>
    void UpdateButtonMode(BUTTON_TYPE mode)
    {
        for(int i = 0; i < buttonMode.Length; ++i)
        {
            buttonMode[i].SetActive((int)mode == i);
        }
    }
}
