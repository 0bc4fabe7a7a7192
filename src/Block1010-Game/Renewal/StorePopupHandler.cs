/*
 * Runs the store popup, which has an item tab for buys paid with gems and a gem tab for real-money
 * buys. Gem buys compare the wallet with the price, shake the button if it is short, and otherwise
 * ask ConfirmPopup; a true answer deducts the price and grants the reward. Real-money buys lock
 * the screen, call AskForBuy, unlock in the callback and, on success, grant the reward and save.
 * Restore grants again each non-consumable whose reward count is zero and then sets a PlayerPrefs
 * flag.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	/// <summary>
	/// Each TAB value doubles as an index into tabs and tabContents.
	/// </summary>
	enum TAB {
		ITEM,
		GEM,
		COUNT
	}

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public GameObject purchasedGroup;	// ready to use
	public GameObject notPurchasedGroup;	// for buy
	public CountAnimation totalGemCountLabel;
	public tk2dUIToggleButton[] tabs;
	public GameObject[] tabContents;

	void Awake() {
		CheckInspectorMemebr();
	}

	#region IHandlerBase

	public void DoDataExchange() {}

	public void OnEnterPopup(object param) {
		UpdateTotalGemCountLabel();
		UpdateRemoveAdsUI();
		UpdateTabs(TAB.ITEM);
	}

	public void OnLeavePopup() {}

	#endregion

	void OnClickClose() {
		BMSoundHelper.Play("button");
		Scene.ClosePopup();
	}
	
	void OnClickBuyYumYum(tk2dUIItem item) {
		ItemInfo info = item.GetComponent<ItemInfo>();
		// The price is checked here before confirming; when gems are short, no popup opens.
		if(PriveLio.Wallet.GetItemCount("gem") < info.price) {
			BMSoundHelper.Play("geh");
			item.gameObject.Shake(1f, Vector2.right);
		}
		else {
			// ConfirmPopup gets the "STORE" tag and the ItemInfo; its callback result is cast to
			// bool, so it must return a bool.
			object[] param = new object[]{ "STORE", info };
			Scene.ShowPopup("ConfirmPopup", param,
			(p) => {
				if((bool)p) {
					ProcessConfirmPopupCallBack(info);
				}
			});
		}
	}

	void OnClickBuyUndo(tk2dUIItem item) {
		ItemInfo info = item.GetComponent<ItemInfo>();
		if(PriveLio.Wallet.GetItemCount("gem") < info.price) {
			BMSoundHelper.Play("geh");
			item.gameObject.Shake(1f, Vector2.right);
		}
		else {
			object[] param = new object[]{ "STORE", info };
			Scene.ShowPopup("ConfirmPopup", param,
			                (p) => {
				if((bool)p) {
					ProcessConfirmPopupCallBack(info);
				}
			});
		}
	}

	void OnClickBuyGem900() {
		BMSoundHelper.Play("button");
		// Each amount becomes a shop ID through BuyGem, for example "gemx900".
		BuyGem(900);
	}

	void OnClickBuyGem4950() {
		BMSoundHelper.Play("button");
		BuyGem(4950);
	}

	void OnClickBuyGem10800() {
		BMSoundHelper.Play("button");
		BuyGem(10800);
	}

	void OnClickShowYumYumInfo() {
		BMSoundHelper.Play("button");
		Scene.ShowPopup("StoreItemInfoPopup", "YUMYUM");
	}

	void OnClickShowUndoInfo() {
		BMSoundHelper.Play("button");
		Scene.ShowPopup("StoreItemInfoPopup", "UNDO");
	}

	void OnClickBuyRemoveAds() {
		BMSoundHelper.Play("button");
		// The screen stays locked until the purchase callback, which unlocks it whether or not the
		// purchase succeeded.
		Scene.LockWithMsg("Loading...");

		ShopItem shopItem = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
		PriveLio.Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, 
		                          (success) => {
			Scene.UnlockWithMsg();
			if(success) {
				PriveLio.Context.BADManager.DestroyAdManager();
				// The reward is stored under the shop item's own id, which UpdateRemoveAdsUI reads
				// back as "adfree".
				PriveLio.Wallet.Gain(shopItem.id, shopItem.rewards[0].count);
				PriveLio.Wallet.Save();
				UpdateRemoveAdsUI();
			}
		});
	}

	void OnClickRestore() {
		BMSoundHelper.Play("button");
		Scene.LockWithMsg("Loading...");

		PriveLio.Store.UncleBill.RestoreAllPurchases((string[] items) => {
			Scene.UnlockWithMsg();
			if(items != null) {
				foreach(var item in items) {
					ShopItem shopItem = PriveLio.Context.UncleBill.GetShopItemByPriceID(item);
					// Only known, non-consumable items are restored; anything else is logged and
					// skipped.
					if(shopItem != null && shopItem.consumable == false) {
						ShopItem.Package reward = shopItem.rewards[0];
						InventoryItem inventoryItem = PriveLio.Wallet.Get(reward.itemId);
						// Reward the item only if it was not already rewarded
						if(inventoryItem == null || inventoryItem.count == 0) {
							PriveLio.Wallet.Gain(shopItem);
							PriveLio.Wallet.Save();
							UpdateRemoveAdsUI();
						}
					}
					else {
						Debug.Log("UncleBill.UpdateInventory Skipping Item : " + item);
					}
				}
			}

			// The flag is set even when the restore returns null.
			PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
		});
	}

	void OnClickItemTab() {
		BMSoundHelper.Play("button");
		UpdateTabs(TAB.ITEM);
	}

	void OnClickGemTab() {
		BMSoundHelper.Play("button");
		UpdateTabs(TAB.GEM);
	}

	void BuyGem(int count) {
		Scene.LockWithMsg("Loading...");
		string shopItemID = string.Format("gemx{0}", count);
		ShopItem shopItem = PriveLio.Context.UncleBill.GetShopItemByID(shopItemID);

		PriveLio.Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, 
		                          (success) => {
			Scene.UnlockWithMsg();
			if(success) {
				PriveLio.Context.BADManager.DestroyAdManager();
				PriveLio.Wallet.Gain("gem", shopItem.rewards[0].count);
				PriveLio.Wallet.Save();
				UpdateTotalGemCountLabel();
				// After a gem purchase, and with the ad manager destroyed just before,
				// PlaySceneHandler is asked to rerun its banner layout.
				Scene.SendMessage<PlaySceneHandler>("UpdateUIPosByBannerHieght");
			}
		});
	}

	void ProcessConfirmPopupCallBack(ItemInfo info) {
		// The item type's enum name, lowercased, is the wallet id; for example, a YUMYUM type
		// becomes "yumyum".
		string countItemID = info.itemType.ToString().ToLower();

		// Gems are deducted, the reward is granted and the wallet is saved, in that order.
		PriveLio.Wallet.Use("gem", info.price);
		PriveLio.Wallet.Gain(countItemID, info.reward);
		PriveLio.Wallet.Save();
		UpdateTotalGemCountLabel();
	}

	void UpdateTotalGemCountLabel() {
		// Animates the label to the current wallet gem count over 0.3 s.
		totalGemCountLabel.Do(PriveLio.Wallet.GetItemCount("gem"), 0.3f);
	}

	void UpdateTabs(TAB tabName) {
		// tabContents must be at least as long as tabs; only the index equal to tabName is turned
		// on.
		for(int i = 0; i < tabs.Length; i++) {
			tabs[i].IsOn = (int)tabName == i;
			tabContents[i].gameObject.SetActive((int)tabName == i);
		}
	}

	void UpdateRemoveAdsUI() {
		// Any positive "adfree" count counts as purchased, switching between the two groups.
		bool savedAdRemoved = PriveLio.Wallet.GetItemCount("adfree") > 0;
		purchasedGroup.SetActive(savedAdRemoved);
		notPurchasedGroup.SetActive(!savedAdRemoved);
	}

	void OnEscape() {
		Scene.ClosePopup();
	}

	void CheckInspectorMemebr() {
		Debugger.Assert(cam != null, "Inspector member cam is null");
		Debugger.Assert(curtain != null, "Inspector member curtain is null");
		Debugger.Assert(purchasedGroup != null, "Inspector member purchasedGroup is null");
		Debugger.Assert(notPurchasedGroup != null, "Inspector member notPurchasedGroup is null");
	}
}
