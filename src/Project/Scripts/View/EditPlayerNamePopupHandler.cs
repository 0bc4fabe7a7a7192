/*
 * Lets the player edit a nickname stored in PlayerPrefs under PLAYER_ID, which defaults to the
 * device's unique identifier. Opening the touch screen keyboard slides contentBody up with a
 * HOTween tween. While a keyboard exists, Update copies its text into the label each frame and
 * swaps the save buttons by validity. Saving stores the trimmed name and passes "Saved" to
 * Scene.ClosePopup, and closing passes "Cancel". Taps outside the body or on it first dismiss an
 * open keyboard.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

public class EditPlayerNamePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    

    public TextMesh nickNameText;
    public GameObject btnSavePossible;
    public GameObject btnSaveImpossible;
    public Transform contentBody;

    private bool didClickClose;

    /// <summary>
    /// Null until the edit or delete button opens a keyboard. It then stays set across later
    /// openings of the popup, and OnLeavePopup only deactivates it.
    /// </summary>
    private TouchScreenKeyboard keyboard = null;
    /// <summary>
    /// Local offsets for contentBody: 4.5 units up while the keyboard is open, and the origin while
    /// it is closed.
    /// </summary>
    private Vector3 keyboardOnBodyPos = Vector3.up * 4.5f;
    private Vector3 keyboardOffBodyPos = Vector3.zero;

    private void Awake()
    {
        CheckInspectorMemebr();
    }

    private void Update()
    {
        if(keyboard != null)
        {
            // Caps the name at 10 characters: an 11-character entry is cut to its first 10 and
            // written back into the keyboard.
            if(keyboard.text.Length > 10)
            {
                keyboard.text = keyboard.text.Substring(0, 10);
            }
            nickNameText.text = keyboard.text;
            CheckCanSave(nickNameText.text);
        }
    }

    #region Member Message
    public void DoDataExchange()
    {

    }
    
    public void OnEnterPopup(object param)
    {
        didClickClose = false;
        SetPlayerName();
        contentBody.localPosition = keyboardOffBodyPos;
    }
    
    public void OnLeavePopup()
    {
        if(keyboard != null) keyboard.active = false;
    }

    void OnEscape()
    {
        if (didClickClose) return;
        didClickClose = true;
        
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup(null);
    }
    #endregion

    void SetPlayerName()
    {
        string deviceUniqueId = SystemInfo.deviceUniqueIdentifier;
    	string loadedName = PlayerPrefs.GetString("PLAYER_ID", deviceUniqueId);
		nickNameText.text = loadedName;
        // A keyboard left from an earlier opening would otherwise overwrite the loaded name on the
        // next Update.
        if(keyboard != null) keyboard.text = nickNameText.text;
    }

    void OnClickSavePossible() {
        BMSoundHelper.Play("button", false, 1.0f);
        string str = nickNameText.text.Trim();
        if(!IsAlphaNumOrUnderline(str))
        {
            print("Please, use correct character !");
            return;
        }
        if (str.Length > 0)
		{
			PlayerPrefs.SetString("PLAYER_ID", str);
			PlayerPrefs.Save();
            if (didClickClose) return;
            didClickClose = true;
            Scene.ClosePopup("Saved");
        }
		else
        {
            Platform.SystemAlert(string.Empty, "Edit your nickname", "ok", null, null);
        }
        
    }

    void OnClickSaveImpossible() {
        BMSoundHelper.Play("geh", false, 1.0f);
        // An invalid name gets the "geh" sound instead of the button sound.
        btnSaveImpossible.Shake(1, Vector2.right);
    }

    void OnClickClose() {
        if(didClickClose) return;
        didClickClose = true;
        
        BMSoundHelper.Play("button", false, 1.0f);
        Scene.ClosePopup("Cancel");
    }
    
    /// <summary>
    /// The flag is set first and cleared again when the tap only dismisses the keyboard. This keeps
    /// the popup open and lets a later tap still close it.
    /// </summary>
    void OnClicCloseArea() {
        if (didClickClose) return;
        didClickClose = true;

        BMSoundHelper.Play("button", false, 1.0f);

        if(CanCloseKeyboard())
        {
            CloseKeyboardAndMoveDownBody();
            didClickClose = false;
            return;
        }

        Scene.ClosePopup("Cancel");
    }

    void OnClickContentBody()
    {
        BMSoundHelper.Play("button", false, 1.0f);
        if(CanCloseKeyboard()) CloseKeyboardAndMoveDownBody();
    }

    void OnClickDelete() {
        BMSoundHelper.Play("button", false, 1.0f);
        // Delete opens a keyboard itself if none exists, then empties its text. The body moves up
        // only when the keyboard is not already active.
        if(keyboard == null)
        {
            TouchScreenKeyboard.hideInput = false;
            keyboard = TouchScreenKeyboard.Open(nickNameText.text, TouchScreenKeyboardType.Default, true, false, false, false, "Edit your nickname");
        }
        keyboard.text = string.Empty;
        if(!keyboard.active)
        {
            AnimateContentBodyMove(true);
        }
    }

    void OnClickEditName() {
        TouchScreenKeyboard.hideInput = false;
        keyboard = TouchScreenKeyboard.Open(nickNameText.text, TouchScreenKeyboardType.Default, true, false, false, false, "Edit your nickname");
        AnimateContentBodyMove(true);
    }

	/// <summary>
	/// Accepts ASCII letters, underscores and anything char.IsNumber counts as numeric. "Ab_1"
	/// passes, "Ab 1" fails at the space, and null or empty fails.
	/// </summary>
	bool IsAlphaNumOrUnderline(string str)
	{
		if (string.IsNullOrEmpty(str))
			return false;
		for (int i = 0; i < str.Length; ++i)
		{
			if ('A' <= str[i] && str[i] <= 'Z') continue;
			if ('a' <= str[i] && str[i] <= 'z') continue;
			if (char.IsNumber(str[i])) continue;
			if (str[i] == '_') continue;
			return false;
		}
		return true;
	}

    void CheckCanSave(string text)
    {
        bool isValid = IsAlphaNumOrUnderline(text);
        
        this.btnSaveImpossible.SetActive(!isValid);
        this.btnSavePossible.SetActive(isValid);
        // Valid text is drawn dark grey (40/255 on each channel) and invalid text red.
        this.nickNameText.color = isValid ? new Color(40 / 255.0f, 40 / 255.0f, 40 / 255.0f) : Color.red;
    }

    void AnimateContentBodyMove(bool isKeyboardOn)
    {
        Vector3 targetPos = isKeyboardOn ? keyboardOnBodyPos : keyboardOffBodyPos;
        TweenParms tp = new TweenParms();
        tp.Prop("localPosition", targetPos);
        tp.Ease(EaseType.EaseOutQuad);
        HOTween.To(contentBody, 0.3f, tp);
    }

    /// <summary>
    /// Callers test CanCloseKeyboard first, because keyboard is used here without a null check.
    /// </summary>
    void CloseKeyboardAndMoveDownBody()
    {
        keyboard.active = false;
        AnimateContentBodyMove(false);
    }

    bool CanCloseKeyboard()
    {
        return keyboard != null && keyboard.active == true;
    }

    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
        PriveLio.Diagnostics.Debugger.Assert(nickNameText != null, "Inspector member nickNameText is null");
        PriveLio.Diagnostics.Debugger.Assert(btnSavePossible != null, "Inspector member btnSavePossible is null");
        PriveLio.Diagnostics.Debugger.Assert(btnSaveImpossible != null, "Inspector member btnSaveImpossible is null");
        PriveLio.Diagnostics.Debugger.Assert(contentBody != null, "Inspector member contentBody is null");
    }
}
