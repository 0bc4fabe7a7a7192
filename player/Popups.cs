using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every popup the game shows, with its buttons and the children its handler finds by name.
/// </summary>
public static partial class Prefabs
{
	static GameObject[] Views(GameObject root, string holder, params string[][] buttonsPerView)
	{
		GameObject parent = Child(root, holder);
		var views = new GameObject[buttonsPerView.Length];
		for (int i = 0; i < views.Length; i++)
		{
			views[i] = Child(parent, holder + i);
			foreach (string method in buttonsPerView[i]) Button(views[i], method);
		}
		return views;
	}

	static GameObject TutorialPopup()
	{
		GameObject root = Root("TutorialPopup");
		TutorialPopupHandler h = Popup<TutorialPopupHandler>(root);
		Button(root, "OnClickClose", null, 7.5f, 17.3f, 4f);
		GameObject[] pages = Views(root, "pages", new[] { "OnClickNextPage" }, new string[0], new string[0], new[] { "OnClickPlay" });
		Label(pages[0], "text", 0, 10, "Drag blocks onto the board. Fill rows and columns!");
		Label(pages[1], "text", 0, 10, "Choose your theme");
		foreach (string theme in new[] { "White", "Black" })
		{
			GameObject b = Button(pages[1], "OnClickTheme");
			b.name = theme;
		}
		Label(pages[3], "text", 0, 10, "You are ready. Let's play!");

		GameObject missionHolder = Child(pages[2], "missions");
		string[] texts = { "Fill the row!", "Great!", "Fill the column!", "Great!" };
		var missions = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			missions[i] = Child(missionHolder, "mission" + i);
			GameObject slide = Child(missions[i], "SlideObjects");
			var objects = new List<Transform> { Label(slide, "text", 0, 14, texts[i]).transform };
			if (i == 0) objects.Add(Label(slide, "score", 0, 13, "Nice move!").transform);
			SlideObejctsInOrder slider = slide.AddComponent<SlideObejctsInOrder>();
			slider.objects = objects.ToArray();
			slider.animationDistance = 40f;
			if (i % 2 == 0)
			{
				GameObject finger = Child(missions[i], "finger", 0, 0, -5);
				finger.AddComponent<tk2dSprite>();
				finger.AddComponent<FingerAnimation>().index = i / 2;
			}
		}
		h.pages = pages;
		h.missions = missions;
		h.blockJam = BuildBlockJam(pages[2], root, new BJUndo[0], true);
		return root;
	}

	/** a popup of one text and its buttons */
	static GameObject Simple<T>(string name, string text, params string[] buttons) where T : MonoBehaviour
	{
		GameObject root = Root(name);
		Popup<T>(root);
		Label(root, "text", 0, 4, text);
		foreach (string m in buttons) Button(root, m);
		return root;
	}

	/** a text on each view */
	static GameObject[] Captions(GameObject[] views, params string[] texts)
	{
		for (int i = 0; i < texts.Length; i++) Label(views[i], "text", 0, 4, texts[i]);
		return views;
	}

	static GameObject AboutPopup()
	{
		return Simple<AboutPopupHandler>("AboutPopup", "Block Jam", "OnClickTutorials", "OnClickRate", "OnClickSendFeedBack", "OnClickClose");
	}

	static GameObject ConfirmPopup()
	{
		GameObject root = Root("ConfirmPopup");
		ConfirmPopupHandler h = Popup<ConfirmPopupHandler>(root,
			"titleLabel", Label(root, "titleLabel", 0, 4), "descriptionLabel", Label(root, "descriptionLabel", 0, 2));
		h.buttonMode = Views(root, "buttonMode", new[] { "OnClickOk", "OnClickClose" }, new[] { "OnClickOk", "OnClickClose" });
		return root;
	}

	static GameObject EditPlayerNamePopup()
	{
		GameObject root = Root("EditPlayerNamePopup");
		EditPlayerNamePopupHandler h = Popup<EditPlayerNamePopupHandler>(root);
		GameObject body = Button(root, "OnClickContentBody", null, 0, 4, 12, 4);
		h.contentBody = body.transform;
		h.nickNameText = Label(body, "nickNameText", 0, 0.5f);
		h.btnSavePossible = Button(root, "OnClickSavePossible");
		h.btnSaveImpossible = Button(root, "OnClickSaveImpossible");
		h.btnSaveImpossible.SetActive(false);
		foreach (string m in new[] { "OnClickEditName", "OnClickDelete", "OnClickClose", "OnClicCloseArea" }) Button(root, m);
		return root;
	}

	static GameObject FanLetterPopup()
	{
		GameObject root = Root("FanLetterPopup");
		FanLetterPopupHandler h = Popup<FanLetterPopupHandler>(root);
		h.steps = Captions(Views(root, "steps", new[] { "SendFeedBack" }, new string[0]), "Send us a fan letter and get 3 Yum Yums!", "Thank you! 3 Yum Yums for you.");
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject GiftPopup()
	{
		return Simple<GiftPopupHandler>("GiftPopup", "A gift for you!", "OnClickClaim");
	}

	static GameObject HavingFunPopup()
	{
		return Simple<HavingFunPopupHandler>("HavingFunPopup", "Having fun? Rate Block Jam!", "OnClickRate", "OnClickClose");
	}

	static GameObject LockedPopup()
	{
		GameObject root = Root("LockedPopup");
		LockedPopupHandler h = Popup<LockedPopupHandler>(root);
		h.modes = Captions(Views(root, "modes", new string[0], new string[0]), "Score 10,000 in Classic to unlock Bomb", "Play 20 games to unlock Plus");
		h.plusModeCounterLabel = Label(h.modes[1], "plusModeCounterLabel", 0, 0);
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject ModeTutorialPopup()
	{
		GameObject root = Root("ModeTutorialPopup");
		ModeTutorialPopupHandler h = Popup<ModeTutorialPopupHandler>(root);
		h.modes = Captions(Views(root, "modes", new string[0], new string[0]), "Clear a bomb's line before it reaches 0!", "Plus mode: new shapes!");
		h.bomb = AutoFill(Child(h.modes[0], "bomb", 0, 1).AddComponent<Bomb>());
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject PresentPopup()
	{
		GameObject root = Root("PresentPopup");
		PresentPopupHandler h = Popup<PresentPopupHandler>(root);
		h.views = Views(root, "views", new[] { "OnClickRequest" }, new[] { "OnClickOkFromPrepareing" }, new[] { "OnClickOpen" },
			new[] { "OnClickClose" }, new[] { "OnClickOkFromCannot" });
		string[] texts = { "Request a free gift", "Your gift is on its way", "Your gift is here!", "You got a Yum Yum!", "You got a Yum Yum! Come back when you have less than 3." };
		for (int i = 0; i < texts.Length; i++) Label(h.views[i], "text", 0, 8, texts[i]);
		h.timeLeftLabels = new TextMesh[4];
		for (int i = 0; i < 4; i++) h.timeLeftLabels[i] = Label(h.views[1], "timeLeft" + "DHMS"[i], -4.5f + i * 3, 5);
		h.giftBoxForOpen = Child(h.views[2], "giftBoxForOpen").transform;
		h.toggleNotification = Toggle<tk2dUIToggleButton>(h.views[1], "UpdateStateNotification", root);
		return root;
	}

	static GameObject ResultPopup()
	{
		GameObject root = Root("ResultPopup");
		ResultPopupHandler h = Popup<ResultPopupHandler>(root);
		h.titleLabel = Label(root, "titleLabel", 0, 12);
		h.currentScoreLabel = Label(root, "currentScoreLabel", 0, 9, "0");
		h.currentScoreLabel.gameObject.AddComponent<CountAnimation>().text = h.currentScoreLabel;
		h.highScoreLabel = Label(Child(root, "best", 0, 7.5f), "highScoreLabel", 0, 0);
		h.forNewHighScore = new[] { Label(root, "newHighScore", 0, 10.5f, "NEW HIGH SCORE!").gameObject };
		h.retryButton = Button(root, "OnClickRetry");
		h.feedbackButtons = new[] { Button(root, "OnClickRate"), Button(root, "OnClickSendFeedback") };
		foreach (string m in new[] { "OnClickHome", "OnClickShare", "OnClickLeaderboard" }) Button(root, m);
		h.presentButton = Button(root, "OnClickPresent");
		Child(h.presentButton, "Preparing");
		Child(h.presentButton, "Normal");
		h.presentTimeLabel = Label(h.presentButton.transform.Find("Preparing").gameObject, "presentTimeLabel", 0, 0.8f);
		GameObject gems = Child(root, "gems", 0, 4);
		Label(gems, "caption", -3, 0, "Gems");
		h.totalGemCountLabel = gems.AddComponent<CountAnimation>();
		h.totalGemCountLabel.text = Label(gems, "totalGemCountLabel", 0, 0);
		h.gainedGemBalloon = Child(root, "gainedGemBalloon", 2.9f, 2.5f).AddComponent<GainedGemBalloon>();
		h.gainedGemBalloon.label = Label(h.gainedGemBalloon.gameObject, "label", 0, 0);
		h.yumyum = Child(Child(root, "bottom"), "yumyum").transform;
		AutoFill(h);
		return root;
	}

	static GameObject StoreItemInfoPopup()
	{
		GameObject root = Root("StoreItemInfoPopup");
		StoreItemInfoPopupHandler h = Popup<StoreItemInfoPopupHandler>(root);
		h.items = Captions(Views(root, "items", new string[0], new string[0]), "Yum Yum eats a block you can't place.", "Undo takes back your last move.");
		h.closeAreaCollider = Button(root, "OnClickClose", null, 0, 0, 20, 36).GetComponent<BoxCollider>();
		h.closeAreaCollider.transform.localPosition = new Vector3(0, 0, 5);
		h.closeButtonCollider = Button(root, "OnClickClose").GetComponent<BoxCollider>();
		return root;
	}

	static GameObject StorePopup()
	{
		GameObject root = Root("StorePopup");
		StorePopupHandler h = Popup<StorePopupHandler>(root);
		GameObject gems = Child(root, "gems", 0, 12);
		Label(gems, "caption", -3, 0, "Gems");
		h.totalGemCountLabel = gems.AddComponent<CountAnimation>();
		h.totalGemCountLabel.text = Label(gems, "totalGemCountLabel", 0, 0);
		h.tabs = new[] { Toggle<tk2dUIToggleButton>(root, "OnClickItemTab", root), Toggle<tk2dUIToggleButton>(root, "OnClickGemTab", root) };
		h.tabContents = Views(root, "tabContents",
			new[] { "OnClickShowYumYumInfo", "OnClickShowUndoInfo" },
			new[] { "OnClickBuyGem900", "OnClickBuyGem4950", "OnClickBuyGem10800", "OnClickRestore" });
		int[][] packs = { new[] { 3, 100 }, new[] { 10, 300 } };
		foreach (ItemInfo.TYPE type in new[] { ItemInfo.TYPE.YUMYUM, ItemInfo.TYPE.UNDO })
		{
			foreach (int[] pack in packs)
			{
				ItemInfo info = Button(h.tabContents[0], type == ItemInfo.TYPE.YUMYUM ? "OnClickBuyYumYum" : "OnClickBuyUndo").AddComponent<ItemInfo>();
				info.itemType = type;
				info.reward = pack[0];
				info.price = pack[1];
			}
		}
		h.notPurchasedGroup = Child(h.tabContents[1], "notPurchasedGroup");
		Button(h.notPurchasedGroup, "OnClickBuyRemoveAds");
		h.purchasedGroup = Child(h.tabContents[1], "purchasedGroup");
		Label(h.purchasedGroup, "text", 0, 6, "Ads removed");
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject UnlockModePopup()
	{
		GameObject root = Root("UnlockModePopup");
		UnlockModePopupHandler h = Popup<UnlockModePopupHandler>(root);
		h.modes = Captions(Views(root, "modes", new string[0], new string[0]), "Bomb mode unlocked!", "Plus mode unlocked!");
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject UpdateNoticePopup()
	{
		return Simple<UpdateNoticePopupHandler>("UpdateNoticePopup", "New: Undo! Take back up to 3 moves a game.", "OnClickClose");
	}

	static GameObject WarningPopup()
	{
		GameObject root = Root("WarningPopup");
		Popup<WarningPopupHandler>(root, "description", Label(root, "description", 0, 4));
		Button(root, "OnClickOk");
		Button(root, "OnClickClose");
		return root;
	}

	static GameObject WeeklyTournamentPopup()
	{
		GameObject root = Root("WeeklyTournamentPopup");
		WeeklyTournamentPopupHandler h = Popup<WeeklyTournamentPopupHandler>(root);
		h.views = Views(root, "views", new string[0], new[] { "OnClickTryAgain" }, new[] { "OnClickEditPlayerName", "OnClickShare" }, new[] { "OnClickViewWinnerOK" });
		Label(h.views[0], "text", 0, 12, "Connecting...");
		h.views[1].AddComponent<tk2dTextMesh>();
		Child(h.views[1], "Desc", 0, 10).AddComponent<tk2dTextMesh>();
		GameObject labels = Child(Child(Child(h.views[2], "timer", 0, 15), "left"), "labels");
		h.timeLeftLabels = new TextMesh[4];
		for (int i = 0; i < 4; i++) h.timeLeftLabels[i] = Label(Child(labels, "DHMS".Substring(i, 1), -4.5f + i * 3, 0), "value", 0, 0);
		h.rankingScrollArea = new tk2dUIScrollableArea[3];
		h.emptyMyScoreUI = new GameObject[3];
		h.winnerMyRanking = new Transform[3];
		h.myScoreCards = new UserRankingCard[3];
		h.podiums = new GameObject[3];
		h.emptyRankingNotice = new GameObject[3];
		string[] winnerFields = { "classicWinners", "bombWinners", "plusWinners" };
		for (int m = 0; m < 3; m++)
		{
			GameObject area = Child(h.views[2], "ranking" + m, 0, 12);
			Child(area, "Container");
			h.rankingScrollArea[m] = area.AddComponent<tk2dUIScrollableArea>();
			h.emptyRankingNotice[m] = Child(area, "NoScoreCenterText");
			Label(h.emptyRankingNotice[m], "text", 0, -6, "No scores yet this week");
			h.emptyMyScoreUI[m] = Child(area, "emptyMyScoreUI", 0, -17);
			Child(h.emptyMyScoreUI[m], "userNameLabel").AddComponent<tk2dTextMesh>();
			h.myScoreCards[m] = AutoFill(Child(area, "myScoreCard", 0, -17).AddComponent<UserRankingCard>());
			h.podiums[m] = Child(h.views[3], "podium" + m);
			h.winnerMyRanking[m] = Child(h.podiums[m], "winnerMyRanking").transform;
			Child(h.winnerMyRanking[m].gameObject, "rankingLabel").AddComponent<tk2dTextMesh>();
			var winners = new WinnerOnPodium[3];
			for (int i = 0; i < 3; i++)
			{
				winners[i] = AutoFill(Child(h.podiums[m], "winner" + i, 0, 8 - i * 3).AddComponent<WinnerOnPodium>());
				winners[i].scoreLabel.transform.localPosition = new Vector3(0, -1.15f, 0);
			}
			Set(h, winnerFields[m], winners);
		}
		h.rankingTabs = new[] { "OnClickRankingBoardClassicTab", "OnClickRankinBoardBombTab", "OnClickRankinBoardPlusTab" }
			.Select(m => Toggle<tk2dUIToggleButton>(h.views[2], m, root));
		h.winnerTabs = new[] { "OnClickWinnerClassicTab", "OnClickWinnerBombTab", "OnClickWinnerPlusTab" }
			.Select(m => Toggle<tk2dUIToggleButton>(h.views[3], m, root));
		h.gameCenterIcon = Button(root, "OnClickGameCenter").AddComponent<tk2dSprite>();
		Button(root, "OnClickClose");
		AutoFill(h);
		return root;
	}

	static T[] Select<T>(this string[] methods, System.Func<string, T> make) { return System.Array.ConvertAll(methods, m => make(m)); }
}
