/*
 * Runs the end-of-game result popup. OnEnterPopup takes an object array with the score, best
 * score, new-best flag, end type and gained gems, and fills the labels from it. It then starts
 * three parallel coroutines: one counts the score up and bounces the gem balloon, one reveals and
 * shakes the retry button and then shows an interstitial ad, and one picks a feedback button and
 * springs yumyum into place. The present button's visibility and its Preparing/Normal look follow
 * the free-gift state, and a per-second countdown keeps it current. It is also refreshed on app
 * resume and after PresentPopup closes.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class ResultPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	/// <summary>
	/// Both the score count-up and the retry button's hidden period use this duration, so the retry
	/// button appears just as counting ends.
	/// </summary>
	const float COUNT_ANIMATION_SEC = 1.4f;
	const float INTERSTITIAL_DELAY = 0.5f;

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public TextMesh currentScoreLabel;
	public TextMesh highScoreLabel;
	public TextMesh titleLabel;

	public GameObject[] forNewHighScore;
	public GameObject[] forNoNewHighScore;

	public GameObject[] titleIconYumyum;
	public GameObject[] titleIconBomb;

	public GameObject[] feedbackButtons;

	public GameObject retryButton;

	public Transform yumyum;

	public GameObject presentButton;
	public TextMesh presentTimeLabel;

	public CountAnimation totalGemCountLabel;

	public GainedGemBalloon gainedGemBalloon;

	public RenderTextureCamera renderTextureCamera;

	/// <summary>
	/// Captured in Awake before any tween moves yumyum; coShowFeedbackButton drops yumyum 2 units
	/// below this point and tweens it back here.
	/// </summary>
	Vector3 yumyumOriginPos;

	void Awake() {
		yumyumOriginPos = yumyum.localPosition;
		CheckInspectorMemebr();
	}

	#region IHandlerBase

	public void DoDataExchange() {}

	/// <summary>
	/// param must be an object[] with index 0 score, 1 best score, 2 new-best bool, 3 end type as
	/// int and 4 gained gems. Both UpdateData and coShowCountAnimation cast it this way.
	/// </summary>
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("score");
		UpdateData(param);
		UpdatePresentButtonState();
		AlignUI();
		StartCoroutine(coMakeADInterstitialTime());
		StartCoroutine(coShowFeedbackButton());
		StartCoroutine(coShowCountAnimation(param));

		// The result is applied with SetLocalPositionY, which sets yumyum's parent local Y to
		// minus half the banner height rather than shifting it by that amount.
		if(PriveLio.Store.UncleBill.IsRich) {
			UpdateUIPosByBannerHieght();
		}

		// Logs the appearance event only when the button is shown for the free-present case and
		// the gift is currently receivable.
		if(NeedFreePresent() && ( BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.CAN_RECIEVE ) )
		{
			DWATTHelper.logEvent("FreeGiftButtonForRequest", "APPEARED", "1");
		}
	}

	public void OnLeavePopup() {}

	#endregion

	void OnApplicationPause(bool pause) {
		if(true == pause)
		{
		}
		else
		{
			// On resume the remaining gift time may have run out while paused, so the button state
			// is read again.
			UpdatePresentButtonState();
		}		
	}

	void OnClickRetry() {
		BMSoundHelper.Play("button");
		// The string is the popup's result, letting the caller tell retry from home.
		Scene.ClosePopup("RETRY");
	}

	void OnClickShare() {
		BMSoundHelper.Play("button");
		// The capture camera is enabled only for the duration of the capture and is turned off
		// again after the share call.
		renderTextureCamera.gameObject.SetActive( true );

		Texture2D tex = renderTextureCamera.BuildTexture2D();
		if( null == tex ) {
			Debug.Log( "Fail to Build Texture2D" );
		}
		PriveLio.BMTool.ConvertToNonTransparent(tex);

		System.String title = "Block Jam!";
		System.String store = System.String.Empty;
		if(PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore) {
			store = "https://play.google.com/store/apps/details?id=com.privelio.blockjam";
		}
		else {
			store = "amzn://apps/android?p=com.privelio.blockjam";
		}

		// Recovers the number by stripping the "Best  " prefix written in UpdateData, so "Best
		// 12,345" becomes "12,345". The two strings must stay in sync.
		string score = highScoreLabel.text.Replace("Best  ", System.String.Empty);
		string message = string.Format("Let’s play this awesome game! My best record is {0} points. Can you beat it? #BlockJam {1}", score, store);
		NativeInterface.ShowShare( title, message, tex );

		renderTextureCamera.gameObject.SetActive( false );
	}

	void OnClickHome() {
		BMSoundHelper.Play("button");
		Scene.ClosePopup("HOME");
	}

	void OnClickLeaderboard()
	{
		BMSoundHelper.Play("button");
		
		Scene.ShowPopup("WeeklyTournamentPopup");
	}

	void OnClickPresent() {
		BMSoundHelper.Play("button");
		if(BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.CAN_RECIEVE)
		{
			DWATTHelper.logEvent("FreeGiftButtonForRequest", "CLICKED", "1");
		}
		// The close callback refreshes the present button, because a gift may have been received
		// in that popup.
		Scene.ShowPopup("PresentPopup", null, 
		                (param) => {
							UpdatePresentButtonState();
						});
	}

	void OnClickSendFeedback() {
		PriveLio.NativeInterface.SendFeedback("feedback@puzzle-studio.example");
		BMSoundHelper.Play("button");
	}

	void OnClickRate() {
		BMSoundHelper.Play("button");
		PriveLio.Store.UncleBill.OpenStore();
	}

	void UpdateData(object _param) {
		Debugger.Assert(_param != null, "UpdateData : parameter _param is null");
		object[] param = (object[])_param;

		// "N0" adds group separators and no decimals, so 12345 shows as "12,345" (the separator
		// depends on the culture).
		highScoreLabel.text = string.Format("Best  {0}", ((int)param[1]).ToString("N0"));
		bool isNewHighScore = (bool)param[2];
		BlockJam.ENDGAME_TYPE type = (BlockJam.ENDGAME_TYPE)(int)param[3];
		gainedGemBalloon.SetData((int)param[4]);

		// forNoNewHighScore is indexed by forNewHighScore's length, so it must be at least as
		// long. The same holds for titleIconBomb against titleIconYumyum below.
		for(int i = 0; i < forNewHighScore.Length; i++) {
			forNewHighScore[i].SetActive(isNewHighScore);
			forNoNewHighScore[i].SetActive(!isNewHighScore);
		}

		// Only the DEFAULT end type counts as running out of moves; every other type shows the
		// bomb icons and title.
		bool popupByMoveCountZero = type == BlockJam.ENDGAME_TYPE.DEFAULT;
		for(int i = 0; i < titleIconYumyum.Length; i++) {
			titleIconYumyum[i].SetActive(popupByMoveCountZero);
			titleIconBomb[i].SetActive(!popupByMoveCountZero);
		}
		titleLabel.text = popupByMoveCountZero ? "OUT OF MOVES!" : "Bomb Explodes!";

		// Starts the total from the wallet count minus the gems just gained, clamped at 0, so the
		// later count-up ends at the wallet count. For example, a wallet of 150 with 20 gained
		// shows 130 and then counts to 150.
		int totalGem = Mathf.Max(0, PriveLio.Wallet.GetItemCount("gem") - (int)param[4]);
		totalGemCountLabel.text.text = totalGem.ToString("N0");

		if(isNewHighScore) {
			BMSoundHelper.Play("confetti");
		}
	}

	void AlignUI() {
		float width = Scene.GetBound(highScoreLabel.gameObject).extents.x;
		// extents.x is half the label's bounds width, so the parent is moved left by half the
		// label width.
		highScoreLabel.transform.parent.localPosition = Vector3.left * width;
	}

	// 레디카운트 종료를 기다렸다가 잠시 후 광고를 띄우자
	IEnumerator coMakeADInterstitialTime() {
		// The timeline is: retry hidden for 1.4 s, then shown and shaken, then the ad at about 1.9
		// s after entry.
		retryButton.SetActive(false);
		yield return new WaitForSeconds(COUNT_ANIMATION_SEC);

		retryButton.SetActive(true);
		AnimateRetryButton();

		yield return new WaitForSeconds(INTERSTITIAL_DELAY);
		PriveLio.Context.BADManager.ShowAd("YTIME", true);
	}

	void AnimateRetryButton() {
		retryButton.transform.localRotation = Quaternion.identity;

		// The sequence is keyed by the retry transform's instance ID. It tilts 5 degrees about z
		// over 0.3 s, then springs elastically back to identity over 0.5 s.
		Sequence shaker = new Sequence(new SequenceParms().IntId(retryButton.transform.GetInstanceID()));

		TweenParms parms = new TweenParms()
			.Prop("localRotation", Vector3.forward * 5f)
				.Ease(EaseType.EaseOutQuad);
		shaker.Append(HOTween.To(retryButton.transform, 0.3f, parms));

		parms = new TweenParms()
			.Prop("localRotation", Quaternion.identity)
				.Ease(EaseType.EaseOutElastic);
		shaker.Append(HOTween.To(retryButton.transform, 0.5f, parms));

		shaker.Play();
	}

	IEnumerator coShowFeedbackButton() {
		/* select feedback button */
		int rand = UnityEngine.Random.Range(0, feedbackButtons.Length);
		for(int i = 0; i < feedbackButtons.Length; i++) {
			feedbackButtons[i].SetActive(rand == i);
		}

		Vector3 pos = yumyumOriginPos;
		pos.y -= 2f;
		yumyum.localPosition = pos;
		// yumyum waits 0.7 s below its origin, then rises elastically over 1 s.
		yield return new WaitForSeconds(0.7f);
		TweenParms parms = new TweenParms()
			.Prop("localPosition", yumyumOriginPos)
				.Ease(EaseType.EaseOutElastic, 1f, 0.6f);
		HOTween.To(yumyum, 1f, parms);
	}

	IEnumerator coShowCountAnimation(object _param) {
		object[] param = (object[])_param;
		currentScoreLabel.text = "0";
		CountAnimation ca = currentScoreLabel.GetComponent<CountAnimation>();
		ca.Reset();
		// Waits until the score has counted from 0 to param[0]; only then does the gem balloon
		// animate.
		yield return StartCoroutine(ca.Do((int)param[0], COUNT_ANIMATION_SEC, true).WaitForCompletion());

		// sais something like a plus
		gainedGemBalloon.transform.localPosition = new Vector3(2.9f, 2.5f, -2f);
		Sequence seq = new Sequence(new SequenceParms().IntId(transform.GetInstanceID()));
		TweenParms parms = new TweenParms()
			.Prop("localPosition", new Vector3(2.9f, 3.1f, -2f))
				.Ease(EaseType.EaseOutQuad);
		seq.Append(HOTween.To(gainedGemBalloon.transform, 0.2f, parms));
		parms = new TweenParms()
			.Prop("localPosition", new Vector3(2.9f, 2.5f, -2f))
				.Ease(EaseType.EaseOutBounce);
		seq.Append(HOTween.To(gainedGemBalloon.transform, 0.4f, parms));
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
		int gainedGem = (int)param[4];
		// With no gems gained, the label keeps the value set in UpdateData, which then already
		// equals the wallet count.
		if(gainedGem > 0) {
			BMSoundHelper.Play("gem_count");
			totalGemCountLabel.Do(PriveLio.Wallet.GetItemCount("gem"), 0.4f);
		}
	}

	void UpdatePresentButtonState()
	{
		CheckCanAppearPresentButton();

		BJConst.FREEGIFT_STATE type = BJHelper.GetCurrentPresentState();
		if(type == BJConst.FREEGIFT_STATE.PREPARING)
		{
			presentButton.transform.Find("Preparing").gameObject.SetActive(true);
			presentButton.transform.Find("Normal").gameObject.SetActive(false);	
			
			// Coroutines started by name can only be stopped by name. Stopping first keeps a
			// single countdown running when this method is called again.
			StopCoroutine("coUpdateTimeLeft");
			StartCoroutine("coUpdateTimeLeft");				
		}
		else
		{ 
			presentButton.transform.Find("Preparing").gameObject.SetActive(false);
			presentButton.transform.Find("Normal").gameObject.SetActive(true);
		}
	}

	IEnumerator coUpdateTimeLeft()
	{
		// The remaining time is read once and then decremented locally by one second per tick
		// rather than read again.
		System.TimeSpan timeSpan = BJHelper.GetCurrentPresentRemainTime();

		do
		{
			// Each component is clamped at 0 and padded to two digits, so 1 h 5 m 9 s shows
			// "01:05:09". Days are not included in Hours.
			System.String timeStr = string.Format("{0:00}:{1:00}:{2:00}", 
			                       Mathf.Max(0, timeSpan.Hours), 
			                       Mathf.Max(0, timeSpan.Minutes), 
			                       Mathf.Max(0, timeSpan.Seconds));
			presentTimeLabel.text = timeStr;
		yield return new WaitForSeconds(1f);
			timeSpan = timeSpan.Subtract(System.TimeSpan.FromSeconds(1));

			// When the local count reaches zero, the button state is read again, which switches it
			// back to Normal once the gift is no longer preparing.
			if(timeSpan.TotalSeconds <= 0)
			{
				UpdatePresentButtonState();
			}
		}while(timeSpan.TotalSeconds > 0);
	}

	void UpdateUIPosByBannerHieght() {
		float offsetWorldY = GetBannerHeightInWorld(gameObject, 0f);
		if(offsetWorldY > 0f) {
			yumyum.parent.SetLocalPositionY(-(offsetWorldY / 2f));
		}
	}

	/// <summary>
	/// _offsetMilli is converted from millimetres to world length and added to the banner's pixel
	/// height converted to world units. This file passes 0.
	/// </summary>
	float GetBannerHeightInWorld(GameObject go, float _offsetMilli) {
		Debugger.Assert(go != null, "GetBannerHeightInWorld : parameter go is null");

		Camera componentCam = Scene.FindCameraForObject(go);
		// When no camera is found it returns 0, so UpdateUIPosByBannerHieght leaves the layout
		// unchanged.
		if(componentCam == null) {
			Debug.Log("camera not found. use mainCamera");
			componentCam = Camera.main;
			Debugger.Assert(componentCam != null, "mainCamera is null");
			return 0f;
		}

		float offsetMilli = BMTool.ConvertMillimeterToWorldLength(componentCam, _offsetMilli);
		int bannerHeightInPixelRetina = AdManager.GetBannerHeightInPixel();
		float bannerHeightInWorld = BMTool.ConvertPixelToWorldLength(componentCam, bannerHeightInPixelRetina) + offsetMilli;

		return bannerHeightInWorld;
	}

	void CheckCanAppearPresentButton()
	{
		bool isCurrentFreeGiftExist = 
			BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.PREPARING 
				|| BJHelper.GetCurrentPresentState() == BJConst.FREEGIFT_STATE.CAN_RECIEVE;
		// Visible when a free present is needed or a gift is preparing or receivable; otherwise
		// hidden.
		presentButton.SetActive(  (NeedFreePresent()) || (isCurrentFreeGiftExist));
	}
	
	bool NeedFreePresent()
	{
		bool isYumyumEnoughExist = PriveLio.Wallet.GetItemCount("yumyum") >= 3;		
		bool isFinishedAtTutorial = PlayerPrefs.HasKey("FINISH_TUTORIAL_YUMYUM");
		// True only when the wallet holds fewer than 3 yumyum and the tutorial-finished key
		// exists.
		return (!isYumyumEnoughExist && isFinishedAtTutorial);
	}

	void OnEscape() {
		// Escape closes the popup without a result string and goes straight to MainScene.
		Scene.ClosePopup();
		Scene.ChangeTo("MainScene");
	}

	void CheckInspectorMemebr() {
		// Runs from Awake, asserting every inspector reference that the handlers above
		// dereference.
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(currentScoreLabel != null, "Inspector member currentScoreLabel is null");
		Debugger.Assert(highScoreLabel != null, "Inspector member highScoreLabel is null");
		Debugger.Assert(titleLabel != null, "Inspector member titleLabel is null");
		Debugger.Assert(forNewHighScore != null, "Inspector member forNewHighScore is null");
		Debugger.Assert(forNoNewHighScore != null, "Inspector member forNoNewHighScore is null");
		Debugger.Assert(titleIconYumyum != null, "Inspector member titleIconYumyum is null");
		Debugger.Assert(titleIconBomb != null, "Inspector member titleIconBomb is null");
		Debugger.Assert(feedbackButtons != null, "Inspector member feedbackButtons is null");
		Debugger.Assert(retryButton != null, "Inspector member retryButton is null");
		Debugger.Assert(yumyum != null, "Inspector member yumyum is null");
		Debugger.Assert(presentButton != null, "Inspector member presentButton is null");
		Debugger.Assert(presentTimeLabel != null, "Inspector member presentButton is null");
		Debugger.Assert(renderTextureCamera != null, "Inspector member renderTextureCamera is null");
	}
}
