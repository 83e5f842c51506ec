/*
 * Runs the coin shop and free-coin offers: item counts and the coin balance live in PlayerPrefs,
 * which each purchase and reward reads and writes at once, while the on-screen numbers catch up
 * through count-up or count-down coroutines. Awake publishes the instance in the static
 * cartController field. Start loads the stored counts, sets up the reward buttons and subscribes
 * to the Vungle ad events that OnDestroy removes. Popups close by playing a PopupOut animation and
 * then switching objects in a delayed coroutine, with the scene index and checkOpenFree choosing
 * which panel comes back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CartController : MonoBehaviour {
	private const int RAIN_COST = 1000;
	private const int EXTEND_COST = 1000;
	private const int PENCIL_COST = 1000;
	private const int BOOM_COST = 1000;
	/// <summary>
	/// Static handle set in Awake; each instance that wakes overwrites it, so the last one wins.
	/// </summary>
	public static CartController cartController;
	/// <summary>
	/// Cached item counts; Start and Shop reload them from PlayerPrefs, and BuyItem increments one
	/// before writing it back.
	/// </summary>
	private int _numRain;
	private int _numExtend;
	private int _numPencil;
	private int _numBoom;
	/// <summary>
	/// Balance read just before each purchase and used as the starting point of the count-down
	/// animation, not as the stored balance.
	/// </summary>
	private int _money;
	public Button rateApp;
	public Button watchVideo;
	public Button installApp;
	public Button rateAppBig;
	public Button watchVideoBig;
	public Button installAppBig;
	public GameObject ShopPanel;
	public GameObject PopUp;
	public GameObject GetFreeCoinPopup;
	public GameObject NotEnoughPopup;
	public GameObject ShopShop;
	public Text money_txt;
	public Text num_rain;
	public Text num_ext;
	public Text num_penc;
	public Text num_boom;
	public Text moneyGetFree;
	public Text[] AmountItem;
	public Text[] coinNumbers;
	private int boomCount;
	private int rocketCount;
	private int hammerCount;
	private int spiralCount;
	/// <summary>
	/// True when the free-coin popup was opened directly through ShowFreeCoin(true);
	/// WaitCloseGetFree then hides the whole shop instead of returning to the item panel.
	/// </summary>
	private bool checkOpenFree;
	/// <summary>
	/// Set by videoViewed on a full view, then consumed and cleared by adFinished.
	/// </summary>
	private bool isAddCoin;
	/// <summary>
	/// Handles of the running balance animations, kept so a new purchase or reward stops the old
	/// one before both write the same text.
	/// </summary>
	private Coroutine coinCountDown;
	private Coroutine coinCountUp;

	public CartController ()
	{
	}

	private void Awake() {
		cartController = this;
	}

	private void Start() {
		_numRain = PlayerPrefs.GetInt ("NumberRainbow", 0);
		_numExtend = PlayerPrefs.GetInt ("NumberExtend", 0);
		_numPencil = PlayerPrefs.GetInt ("NumberPencil", 0);
		_numBoom = PlayerPrefs.GetInt ("NumberBomb", 0);
		_money = PlayerPrefs.GetInt ("Money", 0);
		SetEnableButton ();
		// Each handler is removed before it is added, so running Start again cannot register it
		// twice; removing a handler that is not attached has no effect.
		Vungle.onCachedAdAvailableEvent -= onCachedAdAvailable;
		Vungle.onCachedAdAvailableEvent += onCachedAdAvailable;
		Vungle.onAdStartedEvent -= adStarted;
		Vungle.onAdStartedEvent += adStarted;
		Vungle.onAdViewedEvent -= videoViewed;
		Vungle.onAdViewedEvent += videoViewed;
		Vungle.onAdFinishedEvent -= adFinished;
		Vungle.onAdFinishedEvent += adFinished;
		// The labels come from reward info, so VGLib.vgLib.rewardInfo must be loaded before Start
		// runs; child 0 of each button and child 2 of its parent hold the texts.
		rateApp.transform.GetChild (0).GetComponent<Text> ().text = VGLib.vgLib.rewardInfo.rate_reward.coin.ToString ();
		rateApp.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Rate app 5 star to get " + VGLib.vgLib.rewardInfo.rate_reward.coin.ToString () + " coins";
		watchVideo.transform.GetChild (0).GetComponent<Text> ().text = VGLib.vgLib.rewardInfo.video_reward.coin.ToString ();
		watchVideo.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Watch video to get " + VGLib.vgLib.rewardInfo.video_reward.coin.ToString () + " coins";
	}

	private void SetEnableButton() {
		// The video button stays visible whenever a reward is set, but it can only be clicked
		// while an ad is ready; onCachedAdAvailable turns it back on later.
		if (Vungle.isAdvertAvailable ()) {
			watchVideoBig.interactable = true;
		} else {
			watchVideoBig.interactable = false;
		}
		if (VGLib.vgLib.rewardInfo.video_reward.coin > 0) {
			watchVideoBig.gameObject.SetActive (true);
		} else {
			watchVideoBig.gameObject.SetActive (false);
		}
		// Once GetRewardRateApp stores RATE = 1, the rate button is hidden the next time this
		// runs.
		if (PlayerPrefs.GetInt ("RATE", 0) == 0 && VGLib.vgLib.rewardInfo.rate_reward.coin > 0) {
			rateAppBig.gameObject.SetActive (true);
			rateAppBig.interactable = true;
		} else {
			rateAppBig.gameObject.SetActive (false);
		}
	}

	public void PlayVideo() {
		Vungle.playAd (false, string.Empty);
		// isVidFree marks that the ad came from the free-coin offer; adFinished checks it and then
		// clears it.
		GameManager.isVidFree = true;
	}

	public void videoViewed( double timeWatched, double totalDuration )
	{
		//Add Coin
		if( timeWatched == totalDuration )
			isAddCoin = true;
	}

	public void onCachedAdAvailable()
	{
		watchVideoBig.interactable = true;
	}

	public void adStarted()
	{

	}

	/// <summary>Only a video started from the free-coins offer (PlayVideo) pays, once fully viewed.</summary>
	public void adFinished()
	{
		if (isAddCoin && GameManager.isVidFree)
			AddCoin (VGLib.vgLib.rewardInfo.video_reward.coin);
		// Both flags reset after every finished ad, paid or not, so the next ad starts with both
		// cleared.
		isAddCoin = false;
		GameManager.isVidFree = false;
	}

	private void OnDestroy() {
		// Removes the handlers added in Start so the static events stop calling into this
		// destroyed object.
		Vungle.onCachedAdAvailableEvent -= onCachedAdAvailable;
		Vungle.onAdStartedEvent -= adStarted;
		Vungle.onAdViewedEvent -= videoViewed;
		Vungle.onAdFinishedEvent -= adFinished;
	}

	public void Shop() {
		// Counts are read again from PlayerPrefs, so the panel shows the stored values rather than
		// those cached in Start.
		_numRain = PlayerPrefs.GetInt ("NumberRainbow", 0);
		_numExtend = PlayerPrefs.GetInt ("NumberExtend", 0);
		_numPencil = PlayerPrefs.GetInt ("NumberPencil", 0);
		_numBoom = PlayerPrefs.GetInt ("NumberBomb", 0);
		VGLib.vgLib.LogScreen("Shop");
		ShopPanel.SetActive (true);
		ShopPanel.transform.GetChild (0).gameObject.SetActive (true);
		money_txt.text = PlayerPrefs.GetInt ("Money", 0).ToString ("n0");
		num_rain.text = _numRain.ToString ();
		num_ext.text = _numExtend.ToString ();
		num_penc.text = _numPencil.ToString ();
		num_boom.text = _numBoom.ToString ();
	}

	/// <summary>
	/// Checks the stored balance, not _money; an equal amount is enough, e.g. 1000 coins buys a
	/// 1000-cost item.
	/// </summary>
	private bool isNotEnoughMoney(int cost) {
		int money = PlayerPrefs.GetInt ("Money", 0);
		if (money < cost) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Waits 0.74 s after BuyItem starts the PopupOut animation, then swaps the item panel for the
	/// not-enough popup.
	/// </summary>
	private IEnumerator ShowPopupNEMoney() {

		yield return new WaitForSeconds (0.74f);
		NotEnoughPopup.SetActive (true);
		ShopPanel.transform.GetChild (0).gameObject.SetActive (false);

	}

	/// <summary>
	/// Animates money_txt down from start to start - coins in steps of coins / 10 (at least 1),
	/// 0.05 s apart, clamping the last step. Example: coins 1000 and start 2500 give step 100 and
	/// show 2400, 2300 ... 1500 over ten ticks. The caller has already saved the lower balance, so
	/// this only changes the text. With coins of 0 the loop does not run.
	/// </summary>
	public IEnumerator IEMinusCoin ( int coins, int start ) {
		int shown = start;
		int step = coins / 10;
		if(step == 0)
		{
			step = 1;
		}
		int money = start - coins;
		while(shown > money)
		{
			shown -= step;
			if(shown < money)
			{
				shown = money;
			}
			money_txt.text = shown.ToString ("n0");
			yield return new WaitForSeconds(0.05f);
		}
		yield return null;
	}


	public void BuyItem(int num) {

		// Cases 0 to 3 buy rainbow, extend, pencil and bomb. On a shortfall the item panel
		// animates out and the not-enough popup follows. On success the count is incremented and
		// saved, the reduced balance is saved, and the count-down restarts from the old balance.
		// Any other num buys nothing but still reaches the sync below.
		switch (num) {
		case 0:
			//rainbow
			if (isNotEnoughMoney (RAIN_COST)) {
				ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
				StartCoroutine (ShowPopupNEMoney ());
			} else {
				// Pre-increment saves the new count, e.g. 2 owned becomes 3 in both _numRain and
				// NumberRainbow.
				PlayerPrefs.SetInt ("NumberRainbow", ++_numRain);
				num_rain.text = _numRain.ToString ();
				_money = PlayerPrefs.GetInt ("Money", 0);
				PlayerPrefs.SetInt ("Money", _money - RAIN_COST);
				if (coinCountDown != null) StopCoroutine (coinCountDown);
				coinCountDown = StartCoroutine (IEMinusCoin (RAIN_COST, _money));
				VGLib.vgLib.SendEvent ("Buy item rainbow bubble", "Buy Item", "Shop");
			}
			break;
		case 1:
			//extend
			if (isNotEnoughMoney (EXTEND_COST)) {
				ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
				StartCoroutine (ShowPopupNEMoney ());
			} else {
				PlayerPrefs.SetInt ("NumberExtend", ++_numExtend);
				num_ext.text = _numExtend.ToString ();
				_money = PlayerPrefs.GetInt ("Money", 0);
				PlayerPrefs.SetInt ("Money", _money - EXTEND_COST); 
				if (coinCountDown != null) StopCoroutine (coinCountDown);
				coinCountDown = StartCoroutine (IEMinusCoin (EXTEND_COST, _money));
				VGLib.vgLib.SendEvent ("Buy item extend bubble", "Buy Item", "Shop");
			}
			break;
		case 2:
			//pencil
			if (isNotEnoughMoney (PENCIL_COST)) {
				ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
				StartCoroutine (ShowPopupNEMoney ());
			} else {
				PlayerPrefs.SetInt ("NumberPencil", ++_numPencil);
				num_penc.text = _numPencil.ToString ();
				_money = PlayerPrefs.GetInt ("Money", 0);
				PlayerPrefs.SetInt ("Money", _money - PENCIL_COST);
				if (coinCountDown != null) StopCoroutine (coinCountDown);
				coinCountDown = StartCoroutine (IEMinusCoin (PENCIL_COST, _money));
				VGLib.vgLib.SendEvent ("Buy item pencil", "Buy Item", "Shop");
			}
			break;
		case 3:
			//boom
			if (isNotEnoughMoney (BOOM_COST)) {
				ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
				StartCoroutine (ShowPopupNEMoney ());
			} else {
				PlayerPrefs.SetInt ("NumberBomb", ++_numBoom);
				num_boom.text = _numBoom.ToString ();
				_money = PlayerPrefs.GetInt ("Money", 0);
				PlayerPrefs.SetInt ("Money", _money - BOOM_COST);
				if (coinCountDown != null) StopCoroutine (coinCountDown);
				coinCountDown = StartCoroutine (IEMinusCoin (BOOM_COST, _money));
				VGLib.vgLib.SendEvent ("Buy item boom bubble", "Buy Item", "Shop");
			}
			break;
		}
		// In scene index 3 the gameplay coin text and support counters are copied from PlayerPrefs
		// at once, because the count-down only updates the shop text.
		if (Application.loadedLevel == 3) {
			GameplayController.Instance.txtHiScore.text = PlayerPrefs.GetInt ("Money", 0).ToString ();
			//Load Number Support
			SupportBubbleController.supportButton.NumberRainbow = PlayerPrefs.GetInt ("NumberRainbow", 0);
			SupportBubbleController.supportButton.NumberExtend = PlayerPrefs.GetInt ("NumberExtend", 0);
			SupportBubbleController.supportButton.NumberPencil = PlayerPrefs.GetInt ("NumberPencil", 0);
			SupportBubbleController.supportButton.NumberBomb = PlayerPrefs.GetInt ("NumberBomb", 0);
			GameplayController.Instance.NumberOfPower ();
		}
	}
		
	public void CloseShop() {
		checkOpenFree = false;
		ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
		StartCoroutine (waitCloseShop ());
	}

	/// <summary>
	/// Runs after CloseShop starts PopupOut; after 0.72 s it hides the panel and, in scene 3,
	/// unpauses the game only if it was paused for shopping.
	/// </summary>
	private IEnumerator waitCloseShop() {
		yield return new WaitForSeconds (0.72f);
		ShopPanel.transform.GetChild (0).gameObject.SetActive (false);
		ShopPanel.SetActive (false);
		if (Application.loadedLevel == 3 && GameplayController.Instance.isShoping) {
			GameplayController.Instance.isShoping = false;
			GameplayController.Instance.GamePaused = false;
		}
	}
		
	public void ClosePopupNEMoney() {
		NotEnoughPopup.GetComponent<Animation> ().Play ("PopupOut");
		StartCoroutine (waitCloseNEMoney ());
	}

	/// <summary>
	/// Picks where to return after the not-enough popup: outside scene 3 the item panel comes back;
	/// in scene 3 after the game has ended, play goes on through WaitClosePlayOn; during play, the
	/// item panel returns only if the player was shopping.
	/// </summary>
	private IEnumerator waitCloseNEMoney() {
		yield return new WaitForSeconds (0.72f);
		if (Application.loadedLevel != 3) {
			ShopPanel.transform.GetChild (0).gameObject.SetActive (true);
			NotEnoughPopup.SetActive (false);
		} else {
			if (GameplayController.Instance.GameEnded) {
				NotEnoughPopup.SetActive (false);
				StartCoroutine (GameSceneController.instance.WaitClosePlayOn (true));
			} else {
				if (GameplayController.Instance.isShoping) {
					ShopPanel.transform.GetChild (0).gameObject.SetActive (true);
					NotEnoughPopup.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// With Open true the free-coin popup opens directly over the shop panel and checkOpenFree
	/// remembers this. With Open false the call comes from the shop or the not-enough popup:
	/// whichever is visible animates out, then WaitShowFreeCoin swaps it for the free-coin popup.
	/// </summary>
	public void ShowFreeCoin ( bool Open = false ) 
	{
		VGLib.vgLib.LogScreen("Get Free Coins Screen");
		if (Open) 
		{
			checkOpenFree = true;
			ShopPanel.SetActive (true);
			GetFreeCoinPopup.SetActive (true);
			if (Application.loadedLevel == 2) {
				CreateButton.createButton.ColPop.SetActive (true);
			}
		} 
		else 
		{
			checkOpenFree = false;
			if (NotEnoughPopup.activeSelf) {
				NotEnoughPopup.GetComponent<Animation> ().Play ("PopupOut");
			} else {
				ShopPanel.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
			}
			StartCoroutine (WaitShowFreeCoin ());
		}
		moneyGetFree.text = PlayerPrefs.GetInt ("Money", 0).ToString ("n0");

	}

	private IEnumerator WaitShowFreeCoin() {
		yield return new WaitForSeconds (0.72f);
		ShopPanel.transform.GetChild (0).gameObject.SetActive (false);
		NotEnoughPopup.SetActive (false);
		GetFreeCoinPopup.SetActive (true);
	}

	public void CloseGetFree () 
	{
		GetFreeCoinPopup.GetComponent<Animation> ().Play ("PopupOut");
		StartCoroutine (WaitCloseGetFree ());
	}

	/// <summary>
	/// Outside scene 3, checkOpenFree picks the return path: a direct open closes the whole shop,
	/// otherwise the item panel comes back with refreshed numbers. In scene 3 after the game has
	/// ended, the balance decides: at least 2000 coins in ENDLESS_MODE reopens the play-on popup in
	/// its endless form, at least 1800 in DURATION_MODE reopens the support shop, and anything else
	/// goes through WaitClosePlayOn. E.g. 1900 coins in ENDLESS_MODE goes to WaitClosePlayOn.
	/// </summary>
	private IEnumerator WaitCloseGetFree () {
		yield return new WaitForSeconds (0.7f);
		if (Application.loadedLevel != 3) {
			if (checkOpenFree) {
				ShopPanel.SetActive (false);
				if (Application.loadedLevel == 2) {
					CreateButton.createButton.ColPop.SetActive (false);
				}
			} else {
				ShopPanel.transform.GetChild (0).gameObject.SetActive (true);
				money_txt.text = PlayerPrefs.GetInt ("Money", 0).ToString ("n0");
				num_rain.text = _numRain.ToString ();
				num_ext.text = _numExtend.ToString ();
				num_penc.text = _numPencil.ToString ();
				num_boom.text = _numBoom.ToString ();
			}
			NotEnoughPopup.SetActive (false);
			GetFreeCoinPopup.SetActive (false);
		} else if (Application.loadedLevel == 3) {
			GetFreeCoinPopup.SetActive (false);
			if (GameplayController.Instance.GameEnded) {
				int money = PlayerPrefs.GetInt ("Money", 0);
				if (money >= 2000 && GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
					GameSceneController.instance.PlayOnPopup.SetActive (true);
					GameSceneController.instance.Outof.sprite = GameSceneController.instance.OutofMoves;
					GameSceneController.instance.Outof.SetNativeSize ();
					GameSceneController.instance.OutofItem.gameObject.SetActive (false);
					GameSceneController.instance.Cost_Continue.SetActive (true);
					GameSceneController.instance.btn_PlayOn.gameObject.SetActive (false);
					GameSceneController.instance.btn_PlayOnEndless.gameObject.SetActive (true);
					ShopPanel.SetActive (false);
				} else {
					if (money >= 1800 && GlobalData.gameMode == GlobalData.GameMode.DURATION_MODE) {
						SupportBubbleController.supportButton.Shop.SetActive (true);
						ShopPanel.SetActive (false);
					} else {
						StartCoroutine (GameSceneController.instance.WaitClosePlayOn (true));
					}
				}
			} else {
				if (GameplayController.Instance.isShoping) {
					ShopPanel.transform.GetChild (0).gameObject.SetActive (true);
					money_txt.text = PlayerPrefs.GetInt ("Money", 0).ToString ("n0");
					num_rain.text = _numRain.ToString ();
					num_ext.text = _numExtend.ToString ();
					num_penc.text = _numPencil.ToString ();
					num_boom.text = _numBoom.ToString ();
				}
			}
		}
	}

	public void ShowNotEnoughPopup()
	{
		ShopPanel.SetActive (true);
		NotEnoughPopup.SetActive (true);
	}

	/// <summary>
	/// Saves the new balance first, then animates from the old one. If a second reward arrives
	/// mid-animation, the first run stops and the new run starts from the stored balance, so the
	/// text jumps to it before counting up.
	/// </summary>
	public void AddCoin ( int coin ) {

		int balance = PlayerPrefs.GetInt ("Money", 0);
		PlayerPrefs.SetInt ("Money", balance + coin);
		if (coinCountUp != null) StopCoroutine (coinCountUp);
		coinCountUp = StartCoroutine (IEIncCoins (coin, balance));
	}

	/// <summary>
	/// Uses the same stepping as IEMinusCoin but counts upward, writing to moneyGetFree and,
	/// depending on the scene, to the gameplay or menu coin text. Example: coins 25 and start 100
	/// give step 2 and show 102 ... 124, then 126 clamped to 125, thirteen ticks in all.
	/// </summary>
	private IEnumerator IEIncCoins ( int coins, int start ) {

		int shown = start;
		int step = coins / 10;
		if(step == 0)
		{
			step = 1;
		}
		int money = start + coins;
		while(shown < money)
		{
			shown += step;
			if(shown > money)
			{
				shown = money;
			}
			moneyGetFree.text = shown.ToString ("n0");
			if (Application.loadedLevel == 3) {
				GameplayController.Instance.txtHiScore.text = shown.ToString ("n0");
			} else if (Application.loadedLevel == 2) {
				CreateButton.createButton.Money.text = shown.ToString ("n0");
			}
			yield return new WaitForSeconds (0.05f);
		}
	}

	public void GetRewardRateApp()
	{
		// Offline nothing happens; online the coins are granted and RATE is stored as soon as the
		// URL is opened.
		if (IsInternetConnection ()) {
			Application.OpenURL (VGLib.vgLib.rewardInfo.rate_reward.url);
			AddCoin (VGLib.vgLib.rewardInfo.rate_reward.coin);
			PlayerPrefs.SetInt ("RATE", 1);
			rateAppBig.interactable = false;
		}
	}

	/// <summary>
	/// True only for carrier-data or local-area reachability; NotReachable gives false.
	/// </summary>
	public static bool IsInternetConnection()
	{
		bool result = false;
		if ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) ||
			(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork))
		{
			result = true;
		}
		return result;
	}
}
