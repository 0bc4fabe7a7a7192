/*
 * Runs the weekly tournament popup, which fetches this week's rankings and last week's winners
 * from a server and shows them per game mode. Entering the popup sets a display ID, shows the
 * connecting view and starts coUpdateWeeklyTournamentData. That coroutine parses the JSON and
 * starts the countdown coroutine, which sets serverDate. It then fills the ranking cards and
 * podiums for each mode and chooses between the winners view and the ranking board. Pooled cards
 * are returned before each reload, tab handlers only toggle which mode's area is visible, and the
 * countdown reloads everything when it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;
using PriveLio;

public class WeeklyTournamentPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    [SerializeField] private Camera cam;                        // Handler
    [SerializeField] private GameObject curtain;                // Handler
    public RenderTextureCamera renderTextureCamera;             // (Common) for Share
    public TextMesh[] timeLeftLabels;                           // D, H, M, C
    public tk2dSprite gameCenterIcon;                           // OrigGameCenterIcon
    public tk2dUIScrollableArea[] rankingScrollArea;            // (RankingBoard) RankingScrollArea
    public UserRankingCard[] myScoreCards;                      // (RankingBoard) MyRankingCardsHolder
    public GameObject[] podiums;                                // (Winner) Podiums
    public TMFace[] face;                                       // (View) TMFace
    public GameObject[] emptyRankingNotice;                     // (RankingBoard) NoScoreCenterText
    public GameObject[] emptyMyScoreUI;                         // (RankingBoard) MyRankingCardsHolder
    public GameObject[] views;                                  // Views
    public WinnerOnPodium[] classicWinners;                     // (Winner) ClassicHolder
    public WinnerOnPodium[] bombWinners;                        // (Winner) BombHolder
    public WinnerOnPodium[] plusWinners;                        // (Winner) PlusHolder
    public tk2dUIToggleButton[] winnerTabs;                     // (Winner) Menu
    public tk2dUIToggleButton[] rankingTabs;                    // (RankingBoard) Menu 
    public Transform[] winnerMyRanking;                         // (Winner) Podiums idx(0)Classic, (1)Bomb, (2)Plus

    /// <summary>
    /// Set only inside coUpdateTimeLeftFromServerTime. The winner-visibility check and the WINNIER
    /// view read it to build the week's base date.
    /// </summary>
    private DateTime serverDate;                                // from server (utc)
    /// <summary>
    /// Pooled cards in the scroll list that belong to this device's player. They are re-coloured on
    /// every tab change and cleared before each reload.
    /// </summary>
    private List<UserRankingCard> myrankingCardsInTop25 = new List<UserRankingCard>();   // UserScore is ranked 1~25
    /// <summary>
    /// Filled in Start in classic, bomb, plus order, so (int)mode indexes it directly in
    /// UpdateLastWeekWinner.
    /// </summary>
    private List<WinnerOnPodium[]> modeWinners = new List<WinnerOnPodium[]>();           // classic, bomb, plus(igrnore case)
    /// <summary>
    /// One flag per mode, true when this device's player appears in last week's results. It is
    /// reallocated on each successful fetch, so stale flags never survive a reload.
    /// </summary>
    private bool[] haveAttendedTournaments = new bool[(int)BJConst.GAME_MODE.COUNT];

    /// <summary>
    /// Card i sits at y = -(i * 1.7) - 1. For example, i = 2 gives -4.4, and the scroll length is
    /// count * 1.7.
    /// </summary>
    private const float CARD_GAP = 1.7f;  // vertical gap between user score cards in ranking board
    private const int RETRY_COUNT = 500;
    private const float MAX_CONNECTION_WAITING_SEC = 15f;

    private const string MSG_FAIL_SEVER = "OUCH!\nSome error occurred during server connection.";
    private const string MSG_FAIL_INTERNET = "Please check your network connection\nand try again.";
    private const string DID_SEE_LASTWEEK_WINNERS_KEY = "DID_SEE_LASTWEEK_WINNERS";

    /// <summary>
    /// Asserts run in Awake so a missing inspector reference is reported before Start or any popup
    /// entry uses it.
    /// </summary>
    void Awake() {
        CheckInspectorMemebr();
    }

    void Start() {
        gameCenterIcon.spriteName = "icon_gamecenter_google";

        modeWinners.Add(classicWinners);
        modeWinners.Add(bombWinners);
        modeWinners.Add(plusWinners);
    }

    public void DoDataExchange () {
    }


    /// <summary>
    /// SetPlayerId runs first, so an ID exists before the empty-score card reads PLAYER_ID.
    /// </summary>
    public void OnEnterPopup(object param) {
        SetPlayerId();
        UpdateRankingBoardUI();
    }

    /// <summary>
    /// The string overload only stops coroutines started by name, which is why the countdown is
    /// started with StartCoroutine("coUpdateTimeLeftFromServerTime", ...).
    /// </summary>
    public void OnLeavePopup() {
        StopCoroutine("coUpdateTimeLeftFromServerTime");
    }

    private void OnClickClose() {
        BMSoundHelper.Play("button");
        Scene.ClosePopup();
    }

    private void OnClickGameCenter() {
        BMSoundHelper.Play("button");
        
        // If already authenticated, the leaderboard syncs and opens at once. Otherwise input is
        // blocked behind a loading message until the authentication callback unblocks it.
        if (PriveLio.Context.SocialPlatformBase.Authenticated) {
            SocialInfoReporter.SyncLeaderBoard();
            PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else {
            Scene.BlockWithMsg("Loading", Scene.PopupCamera);
            PriveLio.Context.SocialPlatformBase.Authenticate((success) => {
                Scene.UnBlock(Scene.PopupCamera);
                if (success) {
                    SocialInfoReporter.SyncLeaderBoard();
                    PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();

                    PriveLio.Context.SocialPlatformBase.Authenticate(null);
                }
                else {
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }

    private void OnClickEditPlayerName() {
        BMSoundHelper.Play("button");
        // The board is rebuilt only when the name popup reports "Saved". Any other result,
        // including null, leaves the current view as it is.
        Scene.ShowPopup("EditPlayerNamePopup", null, (param) => {
            if (string.Equals("Saved", (string)param)) {
                SetPlayerId();
                UpdateRankingBoardUI();
            }
        });
    }

    private void OnClickShare() {
        
        BMSoundHelper.Play("button");
        
        // The render-texture camera is active only while the screenshot texture is built. It is
        // switched off again at the end of the method.
        renderTextureCamera.gameObject.SetActive(true);
        
        Texture2D t = renderTextureCamera.BuildTexture2D();

        if (null == t)
            UnityEngine.Debug.Log("Fail to Build Texture2D");

        PriveLio.BMTool.ConvertToNonTransparent(t);
        
        string title = "Block Jam!";
        var appURL = string.Empty;
        // The store link in the message depends on the store type. Any store type other than
        // GoogleStore gets the second link.
        if (PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore) 
            appURL = "https://play.google.com/store/apps/details?id=com.privelio.blockjam";
        else 
            appURL = "amzn://apps/android?p=com.privelio.blockjam";

        string message = string.Format("Join the weekly tournament! #BlockJam {0}", appURL);
        
        PriveLio.NativeInterface.ShowShare(title, message, t, null);
        
        renderTextureCamera.gameObject.SetActive(false);
    }

    private void OnClickTryAgain() {
        BMSoundHelper.Play("button");
        UpdateRankingBoardUI();
    }

    private void OnClickRankingBoardClassicTab() {
        BMSoundHelper.Play("button");
        UpdateRankingUIWhenChangedMode(BJConst.GAME_MODE.CLASSIC);
    }

    private void OnClickRankinBoardBombTab() {
        BMSoundHelper.Play("button");
        UpdateRankingUIWhenChangedMode(BJConst.GAME_MODE.BOMB);
    }

    private void OnClickRankinBoardPlusTab() {
        BMSoundHelper.Play("button");
        UpdateRankingUIWhenChangedMode(BJConst.GAME_MODE.PLUS);
    }

    private void OnClickWinnerClassicTab() {
        BMSoundHelper.Play("button");
        UpdateWinnerUIWhenChangedMode(BJConst.GAME_MODE.CLASSIC);
    }

    private void OnClickWinnerBombTab() {
        BMSoundHelper.Play("button");
        UpdateWinnerUIWhenChangedMode(BJConst.GAME_MODE.BOMB);
    }

    private void OnClickWinnerPlusTab() {
        BMSoundHelper.Play("button");
        UpdateWinnerUIWhenChangedMode(BJConst.GAME_MODE.PLUS);
    }

    private void OnClickViewWinnerOK() {
        BMSoundHelper.Play("button");
        ChangeViewByIndex(VIEW.RANKING_BOARD);
    }

    /// <summary>
    /// 전주 우승자 혹은 이번주 랭킹 보드 뷰 세팅
    /// <list type="DISCONNECTED">
    /// <listheader>연결 실패 원인 </listheader>
    /// <item>서버 접속 에러</item>
    /// <item>인터넷 연결 실패</item>
    /// </list>
    /// </summary>
    private void UpdateRankingBoardUI() {
        // The connecting view goes up first, so a failure below replaces it with the fail view and
        // the connecting face animation stops.
        ChangeViewByIndex(VIEW.CONNECTING);

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ChangeViewByIndex(VIEW.FAIL_TO_CONNECT, MSG_FAIL_INTERNET);
            return;
        }

        // Cards from the previous load go back to the pool before new ones are drawn. Otherwise
        // the scroll lists would show old and new rows together.
        AbandonAllCards();
        myrankingCardsInTop25.Clear();

        // The coroutine runs synchronously up to its first yield (waiting on the request). So the
        // tab update below runs before any response arrives, while myrankingCardsInTop25 is empty.
        StartCoroutine(coUpdateWeeklyTournamentData());

        UpdateRankingUIWhenChangedMode(BJHelper.CurrentMode);
    }

    /// <summary>
    /// Fallback "my score" row for a mode. It shows the PLAYER_ID name and no server data, used
    /// when the mode has no results or the player is not among them.
    /// </summary>
    private void SetEmptyPlayerData(BJConst.GAME_MODE mode) {
        tk2dTextMesh t = emptyMyScoreUI[(int)mode].transform.Find("userNameLabel").GetComponent<tk2dTextMesh>();
        t.text = PlayerPrefs.GetString("PLAYER_ID");
        t.Commit();

        emptyMyScoreUI[(int)mode].SetActive(true);
    }

    #region Coroutines
    
    IEnumerator coUpdateWeeklyTournamentData() {
        var www = BJTournament.GetWWW();

        float time = Time.realtimeSinceStartup;
        Debug.Log("coUpdateWeeklyTournamentData Begin");
        // Waits for the request to finish. The elapsed real time is logged with either the ERROR
        // or SUCCESS outcome.
        yield return www;
        time = Time.realtimeSinceStartup - time;

        if (www.error != null) {
            Debug.LogError("coUpdateWeeklyTournamentData : " + www.error);

            DWATTHelper.logEvent("WeeklyTournament_Test_Sec", "ERROR", time.ToString());

            ChangeViewByIndex(VIEW.FAIL_TO_CONNECT, MSG_FAIL_SEVER);
            yield break;
        } 
        else {
            DWATTHelper.logEvent("WeeklyTournament_Test_Sec", "SUCCESS", time.ToString());
        }

        // Reset before parsing, so modes whose last-week list is missing count as not attended.
        haveAttendedTournaments = new bool[(int)BJConst.GAME_MODE.COUNT];

        Hashtable data = MiniJSON.jsonDecode(www.text) as Hashtable;
        if (data == null) {
            ChangeViewByIndex(VIEW.FAIL_TO_CONNECT, MSG_FAIL_SEVER);
            yield break;
        }

        #region ServerTime
        string timeStr = (string)data["time"];
        // StartCoroutine runs the countdown up to its first yield at once. That sets serverDate
        // before it is read further down in this method.
        StartCoroutine("coUpdateTimeLeftFromServerTime", timeStr);
        #endregion

        #region ThisWeek (LeaderBoard)
        ArrayList classicThisWeek = data["blockjam_weekly_classic_this"] as ArrayList;
        UpdateUserRankings(BJConst.GAME_MODE.CLASSIC, classicThisWeek);

        ArrayList bombThisWeek = data["blockjam_weekly_bomb_this"] as ArrayList;
        UpdateUserRankings(BJConst.GAME_MODE.BOMB, bombThisWeek);

        ArrayList plusThisWeek = data["blockjam_weekly_plus_this"] as ArrayList;
        UpdateUserRankings(BJConst.GAME_MODE.PLUS, plusThisWeek);
        #endregion

        #region LastWeek (WinnersPodium)
        ArrayList classicLastWeek = data["blockjam_weekly_classic_last"] as ArrayList;
        UpdateLastWeekWinner(BJConst.GAME_MODE.CLASSIC, classicLastWeek);

        ArrayList bombLastWeek = data["blockjam_weekly_bomb_last"] as ArrayList;
        UpdateLastWeekWinner(BJConst.GAME_MODE.BOMB, bombLastWeek);

        ArrayList plusLastWeek = data["blockjam_weekly_plus_last"] as ArrayList;
        UpdateLastWeekWinner(BJConst.GAME_MODE.PLUS, plusLastWeek);
        #endregion

        #region IsWinnerVisible
        string savedLastWeekBaseDateStr = PlayerPrefs.GetString(DID_SEE_LASTWEEK_WINNERS_KEY);
        // Both sides use the yyMMdd form of the current week's base date. The stored value is
        // written by ChangeViewByIndex when the winners view is shown.
        string thisWeekBaseDateStr = BJTournament.GetBaseDateOfWeek(serverDate).ToString("yyMMdd");

        bool didSeeLastWeekWinner = string.Equals(thisWeekBaseDateStr, savedLastWeekBaseDateStr);
        bool haveAttended = false;
        for (int i=0; i < haveAttendedTournaments.Length; ++i) {
            if (haveAttendedTournaments[i]) {
                haveAttended = true;
                break;
            }
        }
        // The winners view appears once per week, and only if the player ranked in last week's
        // results for at least one mode. Otherwise the ranking board is shown.
        if (!didSeeLastWeekWinner && haveAttended) {
            ChangeViewByIndex(VIEW.WINNIER);
        }
        else {
            ChangeViewByIndex(VIEW.RANKING_BOARD);
        }
        #endregion
    }

    /// <summary>
    /// Builds one mode's ranking board from the server list. A null list shows the empty notice and
    /// the fallback row. Otherwise the player's own entry fills the fixed "my score" card, and
    /// entries go into pooled cards in the scroll container.
    /// </summary>
    void UpdateUserRankings(BJConst.GAME_MODE mode, ArrayList results) {
        emptyMyScoreUI[(int)mode].SetActive(false);
        emptyRankingNotice[(int)mode].SetActive(results == null);

        if (results == null) {
            print("___ [NOW] No ranking data : " + mode.ToString());
            SetEmptyPlayerData(mode);
        }
        else {
            #region Register My ScoreCard
            bool isMyScoreCardRegister = false;
            for (int i = 0; i < results.Count; ++i) {
                Dictionary<string, object> card = HashtableToDictionary<string, object>((Hashtable)results[i]);
                // Players are matched by device identifier, not by PLAYER_ID. If several entries
                // match, the last one sets the card.
                if (card["playerid"].ToString() == SystemInfo.deviceUniqueIdentifier) {
                    UserRankingCard myCard = myScoreCards[(int)mode];
                    myCard.SetDataForMyCard(card);

                    isMyScoreCardRegister = true;
                }
            }
            #endregion

            #region Register ScoreCards in Scroll
            tk2dUIScrollableArea scrollCell = rankingScrollArea[(int)mode];
            Transform container = scrollCell.transform.Find("Container");

            for (int i = 0; i < results.Count; ++i) {
                Dictionary<string, object> card = HashtableToDictionary<string, object>((Hashtable)results[i]);
                bool isMyScoreCard = (card["playerid"].ToString() == SystemInfo.deviceUniqueIdentifier);

                // A matching entry in the final position is not added to the scroll list. It still
                // appears in the fixed "my score" card set above.
                if (i == results.Count - 1 && isMyScoreCard) {
                    break;
                } 
                else {
                    var userRankCardItem = BMPool.GetItem<UserRankingCard>("UserRankingCard", container);
                    
                    #region MyCard Highlight with Color 
                    if (isMyScoreCard) {
                        myrankingCardsInTop25.Add(userRankCardItem);
                        userRankCardItem.SetYellowTextColor();
                    }
                    #endregion

                    userRankCardItem.SetData(card);
                    // Position uses the entry index i, so index 0 sits at y = -1 directly under
                    // the container's origin.
                    userRankCardItem.transform.localPosition = new Vector3(0f, i * -CARD_GAP - 1f, 0f);
                }
            }
            #endregion 

            #region Register empty score card if my score was not registered
            if (!isMyScoreCardRegister) {
                SetEmptyPlayerData(mode);
            }
            #endregion 

            #region Update Scroll Height
            // One row is subtracted when the player was found. For example, 26 results including
            // the player give 25 * 1.7 = 42.5.
            int numOfUsers = isMyScoreCardRegister ? results.Count-1 : results.Count;
            scrollCell.ContentLength = numOfUsers * CARD_GAP;
            #endregion
        }
    }

    /// <summary>
    /// Fills last week's podium for a mode and shows the player's own rank label when the player is
    /// in the results. It also records attendance for the once-a-week winners check.
    /// </summary>
    void UpdateLastWeekWinner(BJConst.GAME_MODE mode, ArrayList results) {
        winnerMyRanking[(int)mode].gameObject.SetActive(false);

        if (results == null) {
            print("___ [Last] No ranking data : " + mode.ToString());
        } 
        else {
            var winners = modeWinners[(int)mode];
            int max = winners.Length;
            // Slots fill in result order and stop at whichever is smaller: winners.Length or
            // results.Count - 1. For example, 4 results and 3 slots fill slots 0 to 2, while 2
            // results fill only slot 0.
            for (int i = 0; i < results.Count-1; ++i) {
                if (i >= max) break;
                Dictionary<string, object> card = HashtableToDictionary<string, object>((Hashtable)results[i]);
                winners[i].SetData(card);
            }

            Dictionary<string, object> myScoreCard = null;
            foreach (var r in results) {
                var card = HashtableToDictionary<string, object>((Hashtable)r);
                if (card["playerid"].ToString() == SystemInfo.deviceUniqueIdentifier) {
                    myScoreCard = HashtableToDictionary<string, object>((Hashtable)r);
                }
            }
            if (myScoreCard != null) {
                winnerMyRanking[(int)mode].gameObject.SetActive(true);

                tk2dTextMesh rankingLabel = winnerMyRanking[(int)mode].Find("rankingLabel").GetComponent<tk2dTextMesh>();
                // "rank" is converted to int and formatted with N0, so rank 1234 shows as "#1,234"
                // under a culture that uses comma grouping.
                rankingLabel.text = string.Format("#{0}", Convert.ToInt32(myScoreCard["rank"]).ToString("N0"));
                rankingLabel.Commit();
            }

            haveAttendedTournaments[(int)mode] = (myScoreCard == null) ? false : true;
        }
    }

    /// <summary>
    /// Parses the server timestamp, for example "20240101120000" in yyyyMMddHHmmss form, into
    /// serverDate. It computes the time left until the week's end from it and redraws days, hours,
    /// minutes and seconds each second.
    /// </summary>
    IEnumerator coUpdateTimeLeftFromServerTime(string dateString) {
        var formatString = "yyyyMMddHHmmss";
        serverDate = DateTime.ParseExact(dateString, formatString, null);
        // The remaining time is computed once and then counted down locally. Each loop pass
        // subtracts one second after waiting one second.
        var ts = BJTournament.GetEndDateOfWeek(serverDate) - serverDate;
        while (true) {
            timeLeftLabels[0].text = ts.Days.ToString();
            timeLeftLabels[1].text = ts.Hours.ToString();
            timeLeftLabels[2].text = ts.Minutes.ToString();
            timeLeftLabels[3].text = ts.Seconds.ToString();

            yield return new WaitForSeconds(1f);
            ts = ts.Subtract(TimeSpan.FromSeconds(1));
            // At zero or below, the whole board reloads, which starts a fresh countdown from the
            // new server time.
            if (ts.TotalSeconds <= 0) {
                UpdateRankingBoardUI();
                yield break;
            }
        }
    }
    #endregion

    enum VIEW { CONNECTING = 0, FAIL_TO_CONNECT, RANKING_BOARD, WINNIER }
    /// <summary>
    /// Views are indexed by the VIEW value, so views must be ordered CONNECTING, FAIL_TO_CONNECT,
    /// RANKING_BOARD, WINNIER. The face array is indexed the same way.
    /// </summary>
    void ChangeViewByIndex(VIEW index, string description = "") {
        for (int i = 0; i < views.Length; ++i) {
            views[i].SetActive(index == (VIEW)i);
        }

        // 타이머는 다른 페이지에서 숨김
        timeLeftLabels[0].transform.parent.parent.parent.gameObject.SetActive(index == VIEW.RANKING_BOARD);

        // 기타 컴포넌트 설정
        switch (index) {
            case VIEW.CONNECTING:
                face[(int)VIEW.CONNECTING].AnimateConnecting();
                break;

            // The fail view's "Desc" child shows the message passed in, either the server or the
            // network text.
            case VIEW.FAIL_TO_CONNECT:
                face[(int)VIEW.FAIL_TO_CONNECT].AnimateSplitGeh();
                tk2dTextMesh t = views[(int)index].transform.Find("Desc").GetComponent<tk2dTextMesh>();
                t.text = description;
                t.Commit();
                break;

            // Showing the winners view stores this week's base date under
            // DID_SEE_LASTWEEK_WINNERS_KEY. The check in coUpdateWeeklyTournamentData then skips
            // this view until the week changes.
            case VIEW.WINNIER:
                BMSoundHelper.Play("confetti");
                UpdateWinnerUIWhenChangedMode(BJHelper.CurrentMode);
                string baseDateOfLastWeek = BJTournament.GetBaseDateOfWeek(serverDate).ToString("yyMMdd");
                PlayerPrefs.SetString(DID_SEE_LASTWEEK_WINNERS_KEY, baseDateOfLastWeek);
                PlayerPrefs.Save();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Turns on only the tab and scroll area whose index equals the mode. It re-applies the
    /// player's highlight and restarts the medal particle sequence.
    /// </summary>
    void UpdateRankingUIWhenChangedMode(BJConst.GAME_MODE _mode) {
        for (int i = 0; i < (int)BJConst.GAME_MODE.COUNT; ++i) {
            rankingTabs[i].IsOn = (int)_mode == i;
            rankingScrollArea[i].gameObject.SetActive((int)_mode == i);
        }
        
        foreach (var card in myrankingCardsInTop25) {
            card.SetYellowTextColor();
        }

        // Each call starts a new sequence over every in-use card, whatever its mode.
        StartCoroutine(coPlayHighScoreCardParticle());
    }

    /// <summary>
    /// Like the ranking tabs, only the podium and tab at the mode's index stay active.
    /// </summary>
    void UpdateWinnerUIWhenChangedMode(BJConst.GAME_MODE _mode) {
        for (int i = 0; i < (int)BJConst.GAME_MODE.COUNT; ++i) {
            winnerTabs[i].IsOn = (int)_mode == i;
            podiums[i].SetActive((int)_mode == i);
        }
    }

    /// <summary>
    /// Copies a Hashtable into a typed dictionary by casting each key and value. An entry whose key
    /// or value is not of K or V throws InvalidCastException.
    /// </summary>
    private Dictionary <K, V> HashtableToDictionary<K, V> (Hashtable table) {
        Debugger.Assert(!(table == null), "HashtableToDictionary : parameter table is null");

        Dictionary<K, V> result = new Dictionary<K, V>();

        foreach (DictionaryEntry de in table) {
            result.Add((K)de.Key, (V)de.Value);
        }

        return result;
    }

    /// <summary>
    /// If no PLAYER_ID is stored, the lookup returns the device identifier. That equality triggers
    /// a new random name made of "ID" followed by 8 digits, such as "ID40718263", which is saved at
    /// once.
    /// </summary>
    private void SetPlayerId() {
        string defaultID = SystemInfo.deviceUniqueIdentifier;
        string myID = PlayerPrefs.GetString("PLAYER_ID", defaultID);
        string tempPlayerID = "ID";
        string letteres = "0123456789";
        if (myID.Equals(defaultID)) {
            for (int i = 0; i < 8; ++i) {
                tempPlayerID += letteres[UnityEngine.Random.Range(0, letteres.Length)];
            }
            PlayerPrefs.SetString("PLAYER_ID", tempPlayerID);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Every in-use card under the "UserRankingCard" key is returned to the pool, across all modes.
    /// </summary>
    private void AbandonAllCards()
    {
        var items = BMPool.GetUsingItems("UserRankingCard");
        for (int i=0; i<items.Count; ++i)
            BMPool.Abandon(items[i]);
    }

    /// <summary>
    /// Particles play one card at a time, 0.8 seconds apart. With 25 cards, the last starts 24 *
    /// 0.8 = 19.2 seconds after the first.
    /// </summary>
    private IEnumerator coPlayHighScoreCardParticle() {
        var list = BMPool.GetUsingItems<UserRankingCard>();
        foreach (var go in list) {
            go.GetComponent<UserRankingCard>().PlayMedalPartcle();
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// The back/escape key closes the popup the same way as the close button, without the button
    /// sound.
    /// </summary>
    private void OnEscape() {
        Scene.ClosePopup();
    }

    /// <summary>
    /// Asserts only that each inspector array or reference is non-null. It does not check array
    /// lengths against the number of modes.
    /// </summary>
    private void CheckInspectorMemebr () {
        Debugger.Assert(cam != null, "Inspector member cam is null");
        Debugger.Assert(curtain != null, "Inspector member curtain is null");
        Debugger.Assert(renderTextureCamera != null, "Inspector member renderTextureCamera is null");
        Debugger.Assert(timeLeftLabels != null, "Inspector member timeLeftLabels is null");
        Debugger.Assert(gameCenterIcon != null, "Inspector member gameCenterIcon is null");
        Debugger.Assert(rankingScrollArea != null, "Inspector member rankingScrollArea is null");
        Debugger.Assert(myScoreCards != null, "Inspector member myScoreCards is null");
        Debugger.Assert(podiums != null, "Inspector member podiums is null");
        Debugger.Assert(emptyRankingNotice != null, "Inspector member emptyRankingNotice is null");
        Debugger.Assert(emptyMyScoreUI != null, "Inspector member emptyMyScoreUI is null");
        Debugger.Assert(views != null, "Inspector member views is null");
        Debugger.Assert(bombWinners != null, "Inspector member bombWinners is null");
        Debugger.Assert(classicWinners != null, "Inspector member classicWinners is null");
        Debugger.Assert(plusWinners != null, "Inspector member plusWinners is null");
        Debugger.Assert(winnerTabs != null, "Inspector member winnerTabs is null");
        Debugger.Assert(rankingTabs != null, "Inspector member rankingTabs is null");
        Debugger.Assert(winnerMyRanking != null, "Inspector member winnerMyRanking is null");
    }
}
