/*
 * Shows how many "yumyum" items the player holds in a speech bubble, and lets the player spend
 * one. Wallet holds the item count, and the instant save data holds how many may still be used in
 * this game. While enabled, the component listens to Wallet.itemChangedCallback so that any change
 * to the item shows the bubble and the collider and redraws the count.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class Yumyum : MonoBehaviour {

		public	TextMesh itemCountLabel;
		public	GameObject ballon;
		public	tk2dSlicedSprite ballonBg;

		/// <summary>
		/// Looks up the BoxCollider on this object on every call, so the object must carry one.
		/// </summary>
		public			void		ActiveCollider( bool active ){
				BoxCollider boxCollider = transform.GetComponent<BoxCollider>();
				boxCollider.enabled = active;
		}
		
		public			void		ActiveBallon( bool active ){
				ballon.SetActive(active);
		}


		private	void Awake() {
				Debugger.Assert(itemCountLabel != null);
				Debugger.Assert(ballon != null);
				Debugger.Assert(ballonBg != null);
		}

		private				void				OnEnable(){
				Wallet.itemChangedCallback += OnItemChangedCallback;
		}

		private				void				OnDisable(){
				Wallet.itemChangedCallback -= OnItemChangedCallback;
		}


		/// <summary>
		/// The bubble and its collider appear once the player owns a yumyum or the tutorial key
		/// exists, whatever the key's value.
		/// </summary>
		private				void				Start(){
				bool isFinishTutorial	= PlayerPrefs.HasKey("FINISH_TUTORIAL_YUMYUM");
				UpdateItemCountBubble();

				bool result	= Wallet.GetItemCount("yumyum")>0 || isFinishTutorial;
				ActiveBallon(result);
				ActiveCollider(result);
		}
		
		/// <summary>
		/// Any yumyum change turns the bubble on, even one that drops the count to 0, which then
		/// shows "+".
		/// </summary>
		private				void				OnItemChangedCallback(InventoryItem item, int count){
				if (item.name == "yumyum"){
						ActiveBallon(true);
						ActiveCollider(true);
						UpdateItemCountBubble();
				}
		}
		
		public				bool				UseItem(){
				if (Wallet.GetItemCount("yumyum") <= 0){
						return false;
				}

				if (DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount <= 0){
						CancelInvoke();
						itemCountLabel.anchor = TextAnchor.MiddleRight;
						itemCountLabel.transform.localPosition = new Vector3(0.4f, -0.1f, -0.1f);
						ballonBg.dimensions = new Vector2(150f, 60f);
						itemCountLabel.text = "I'm Full";
						Invoke("UpdateItemCountBubble", 1f);
						return false;
				}

				Wallet.Use("yumyum", 1);
				Wallet.Save();
				DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount -= 1;
				SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
				UpdateItemCountBubble();
				CheckYumyumAchievement();
				return true;
		}
		
		public				void				UpdateItemCountBubble(){
				if (ballon.activeSelf ==false){
						return;
				}

				string on		= "bg_count_item";
				string off	= "bg_count_item_off";

				int		yumyumCount			= Wallet.GetItemCount("yumyum");
				int		useableYumyumCount		= DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount;

				itemCountLabel.anchor = TextAnchor.MiddleCenter;
				itemCountLabel.transform.localPosition = new Vector3(0f, -0.1f, -0.1f);
				ballonBg.dimensions = new Vector2(61f, 60f);
				ballonBg.spriteName =  useableYumyumCount > 0 ? on : off; 
				itemCountLabel.text = yumyumCount <= 0 ? "+" : yumyumCount.ToString();
		}
		
		/// <summary>
		/// The counter is kept across games and reports only at exactly 3 and exactly 10 uses.
		/// </summary>
		private				void				CheckYumyumAchievement(){
				int count = PlayerPrefs.GetInt("ACHIEVEMENT_USED_YUMYUM_COUNT", 0);
				count += 1;
				PlayerPrefs.SetInt("ACHIEVEMENT_USED_YUMYUM_COUNT", count);
				
				if( count==3 ){
						SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.yummy", null);
						
				}else if( count==10 ){
						SocialInfoReporter.ReportProgress(100f, "com.privelio.blockjam.achievement.bigeater", null);
				}
		}

		
}
