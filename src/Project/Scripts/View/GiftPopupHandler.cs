/*
 * Grants a promotion gift. OnEnterPopup takes a PromotionPlanner.Plan as its parameter and asserts
 * that it lists items. Claiming adds every reward of each listed shop item to the wallet, marks
 * the plan in PlayerPrefs and passes null to Scene.ClosePopup.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;
using PriveLio.Diagnostics;

public class GiftPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    [SerializeField]Camera cam = null;
    [SerializeField]GameObject curtain = null;    

    PromotionPlanner.Plan plan;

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
        plan = (PromotionPlanner.Plan)param;
        Debugger.Assert(plan.items.Length > 0);
        BMSoundHelper.Play("confetti", false, 1.0f);
    }
    
    public void OnLeavePopup()
    {
    }
    #endregion

    void OnClickClaim() {
        Debugger.Assert(plan != null, "OnClickClaim : PromotionPlanner plan is null");
        BMSoundHelper.Play("button", false, 1.0f);
        DeliverGift();
        Scene.ClosePopup(null);
    }

    public void DeliverGift()
    {
        // Each plan entry names a shop item. An unknown ID trips the assertion and is then
        // skipped, so the other items are still delivered.
        foreach (var item in plan.items)
        {
            var shopItem = Context.UncleBill.GetShopItemByID(item.item);
            Debugger.Assert(shopItem != null);
            if (shopItem == null) continue;
            foreach (var reward in shopItem.rewards)
            {
                Wallet.Gain(reward.itemId, reward.count, null);
            }

    	}
                      
        // Stores 1 under "PromotionPlanner." plus the plan name. A plan named Welcome, for
        // example, is marked as PromotionPlanner.Welcome.
        PlayerPrefs.SetInt("PromotionPlanner." + plan.name, 1);
    }

    void CheckInspectorMemebr()
    {
        PriveLio.Diagnostics.Debugger.Assert(cam != null, "Inspector member cam is null");
        PriveLio.Diagnostics.Debugger.Assert(curtain != null, "Inspector member curtain is null");
    }
}
