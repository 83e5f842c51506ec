/*
 * Drives the game scene's menus and flow: it shows and hides the pause, lose, play-on, rate,
 * invite and video popups, and reloads or changes scenes for restart, home and next level. It also
 * lets a player continue a lost game by paying 2000 Money or by watching a Vungle video. It
 * publishes itself through the static instance in Start and keeps its Vungle handlers registered
 * until OnDestroy. State is shared through static GlobalData fields (mode, level, video and loss
 * counts) and through PlayerPrefs keys. Popups close by playing PopupOut on a child and then
 * waiting 0.72 seconds in a coroutine before being deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


public class GameSceneController : MonoBehaviour 
{	
	public GameplayController gamePlayController;
	public static GameSceneController instance = null;
	public GameObject WinPopup, LosePopup, PausePopup, BonusPopup, PlayOnPopup,RatePopup, InvitePopup, VideoPopup;
	public Text txt_WScore, txt_WHiScore, txt_Money;
	public Image ima_Star1, ima_Star2, ima_Star3, Outof, OutofItem, OutofNum;
	public Sprite ima_RetryOff, OutofMoves, ima_StepItem, ima_StepNum;
	public Text txt_Rainbow, txt_Extend, txt_Pencil, txt_Bomb;
	public Button btn_Replay1, btn_Replay2, btn_PlayOn, btn_PlayOnEndless;
	public GameObject Cost_Continue, WarningAlert, Spr_Bubble, bg;

	public Sprite[] bgArr;

	public Button BTN_Facebook, BTN_Twitter, BTN_Invite;
	public GameObject BlueLight, GreenLight, RedLight, YellowLight, LightHole, SkillLight, LightBubble;
	public Sprite[] arrLightBubble;
	public GameObject[] FlashLight;
	public Sprite[] fallLight;

    public GameObject Began,Next,End;

    void Start()
	{
		CartController.cartController.ShopPanel.SetActive (false);
		// bgArr needs at least three sprites; the integer Random.Range returns 0, 1 or 2.
		bg.GetComponent<SpriteRenderer>().sprite = bgArr[UnityEngine.Random.Range(0,3)];
		// instance stays null until this Start runs, and OnDestroy does not clear it.
		instance = this;
		// Removing each handler before adding it keeps this object's handler from being registered
		// twice.
		Vungle.onAdStartedEvent -= adStarted;
		Vungle.onAdStartedEvent += adStarted;
		Vungle.onAdViewedEvent -= videoViewed;
		Vungle.onAdViewedEvent += videoViewed;
		Vungle.onAdFinishedEvent -= adFinished;
		Vungle.onAdFinishedEvent += adFinished;
		StartCoroutine (StartGame ());
	} 

	void OnDestroy() {
		Vungle.onAdStartedEvent -= adStarted;
		Vungle.onAdViewedEvent -= videoViewed;
		Vungle.onAdFinishedEvent -= adFinished;
	}

	IEnumerator StartGame()
	{
		// Even a zero wait defers gamePlayController.StartGame out of this Start call to a later
		// frame.
		yield return new WaitForSeconds (0f);
		gamePlayController.StartGame ();
	}

	public void Restart()
	{
		SoundController.sound.Click();
		// Endless mode restarts from level 1 with the video count reset; other modes replay
		// GlobalData.currentLevel unchanged.
		if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
			GlobalData.gameMode = GlobalData.GameMode.ENDLESS_MODE;
			GlobalData.currentLevel = 1;	
			GlobalData.VideoCount = 0;
		}
		Application.LoadLevel ("GameScene");
	}

	public void RestartWin()
	{
		SoundController.sound.Click();
		if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
			GlobalData.gameMode = GlobalData.GameMode.ENDLESS_MODE;
			GlobalData.currentLevel = 1;
			GlobalData.VideoCount = 0;
		} 
		else {
			// Outside endless mode the level steps back by one before the reload, e.g. 5 becomes
			// 4.
			GlobalData.currentLevel--;
		}
		Application.LoadLevel ("GameScene");
	}

	public void Pause()
	{
		SoundController.sound.Click();
		gamePlayController.GamePaused = true;
		gamePlayController.txtBubble.gameObject.SetActive (false);
		gamePlayController.Notice.SetActive (false);
		instance.PausePopup.SetActive (true);
	}

	public void Resume()
	{
		SoundController.sound.Click();
		gamePlayController.GamePaused = false;
		// txtBubble is shown again only outside endless mode, while Pause hides it in every mode.
		if (GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE) {
			gamePlayController.txtBubble.gameObject.SetActive (true);
		}
		gamePlayController.Notice.SetActive (true);
		instance.PausePopup.SetActive (false);
	}
		
	public void Home()
	{
		SoundController.sound.Click();
		// Classic mode returns to SelectLevel with StartPointIndex -1; any other mode loads
		// HomeScene and clears VideoCount.
		if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE) {
			Application.LoadLevel ("SelectLevel");
			CreateButton.StartPointIndex = -1;
		} 
		else {
			Application.LoadLevel ("HomeScene");
			GlobalData.VideoCount = 0;
		}
	}

    public void Home1()
    {
        SoundController.sound.Click();
        Application.LoadLevel("HomeScene");
    }

	public void HomeBonus()
	{
        SoundController.sound.Click();
        Application.LoadLevel("SelectLevel");
		// Unlike Home, level selection opens with the current level as StartPointIndex.
		CreateButton.StartPointIndex = GlobalData.currentLevel;
    }

	public void NextLevel()
	{
		SoundController.sound.Click();
		if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE) {
			Application.LoadLevel ("SelectLevel");
		} 
		else {
			// Endless mode stays in this scene and advances in a coroutine instead of loading
			// another scene.
			StartCoroutine (NextLevelEndless ());
		}
	}

	IEnumerator NextLevelEndless()
	{
		GlobalData.currentLevel++;
		GameplayController.Instance.txtLevel.text = "l " + GlobalData.GetCurrentLevel ().ToString ();
		GameplayController.Instance.txtHiScore.text = PlayerPrefs.GetInt ("Money", 0).ToString ("n0");
		instance.txt_Money.text = "0";
		// Each level's target is the last target plus SCORE_EACH_LEVEL.
		GameManager.currentInstance.ScoreTargetEndless = GameManager.currentInstance.ScoreTargetLast + GameManager.SCORE_EACH_LEVEL;
		WinPopup.SetActive (false);
		LosePopup.SetActive (false);
		gamePlayController._flyingBubble.Clear ();
		// Bubble types grow on every fourth level: 4, 8, 12 and so on.
		if (GlobalData.currentLevel > 1 && GlobalData.currentLevel % 4 == 0) {
			gamePlayController._board.IncreaseBubbleType ();
		}
		GameManager.currentInstance.Skill = UnityEngine.Random.Range (0, 3);
		gamePlayController.InitSkill (GameManager.currentInstance.Skill);
        instance.End.SetActive(false);
        instance.Next.transform.GetChild(0).gameObject.SetActive(false);
        instance.Next.SetActive(false);
        // Began, Next and End are all hidden first so that each is activated afresh in the
        // sequence below.
        instance.Began.SetActive(false);
        gamePlayController.imaSkillOn.fillAmount = 0;
        // Began appears after 0.1 s, Next 0.65 s later, End 1.75 s after that, and the banner 0.7
        // s later. The gameplay flags and the raycasts on the pause and skill buttons are restored
        // only after this roughly 3.2 s sequence.
        yield return new WaitForSeconds(0.1f);
        instance.Began.SetActive(true);
		yield return new WaitForSeconds (0.65f);
        instance.Next.SetActive(true);
        yield return new WaitForSeconds (1.75f);
        instance.End.SetActive(true);
		yield return new WaitForSeconds (0.7f);
		VGLib.vgLib.ShowBanner();
		GameplayController.Instance._canPower = true;
		GameplayController.Instance.GameEnded = false;
		GameplayController.Instance.needUpdateHUD = true;
		GameplayController.Instance.showed = false;
		GameplayController.Instance._arrowUpgrade = false;
		SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		SupportBubbleController.supportButton.btn_Skill.GetComponent<CanvasGroup> ().blocksRaycasts = true;
    }

	public void ClosePlayOn()
	{
		SoundController.sound.Click();
		PlayOnPopup.transform.GetChild (0).GetComponent<Animation> ().Play("PopupOut");
		VGLib.vgLib.HideBanner ();
		StartCoroutine (WaitClosePlayOn ());
	}
	/// <summary>
	/// Passing true for check skips the 0.72 s wait that lets PopupOut finish.
	/// </summary>
	public IEnumerator WaitClosePlayOn(bool check = false)
	{
		if(!check)
		{
			yield return new WaitForSeconds(0.72f);
		}
		PlayOnPopup.SetActive (false);
		GlobalData.LoseCount++;
		if (VGLib.vgLib.IsInternetConnection () && GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
			// The rate popup is offered on every second loss until RATE is set; e.g. LoseCount
			// going from 1 to 2 shows it and resets the count to 0. All other cases show an
			// interstitial.
			if (PlayerPrefs.GetInt ("RATE", 0) == 0 && GlobalData.LoseCount % 2 == 0) {
				instance.ShowRatePopup ();
				GlobalData.LoseCount = 0;
				yield return new WaitForSeconds (0.1f);
				CartController.cartController.ShopPanel.SetActive (false);
				// Polls every 0.1 s and resumes only once the rate popup has been deactivated, as
				// WaitNotnow does.
				while (instance.RatePopup.activeSelf) {
					yield return new WaitForSeconds (0.1f);
				}
			}
			else{
				VGLib.vgLib.ShowInterstitial();
			} 
		}
		else {
			VGLib.vgLib.ShowInterstitial();                     
		}							
		yield return new WaitForSeconds (0.1f);
		VGLib.vgLib.HideBanner ();
		CartController.cartController.ShopPanel.SetActive (false);
		LosePopup.SetActive (true);
		gamePlayController.txt_levelPopLose.text = "l " + GlobalData.GetCurrentLevel ().ToString ();
		SoundController.sound.MenuPop ();
		if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
			// The high score is stored under the game mode's enum name and is replaced only by a
			// greater CurrentScore, in endless mode only.
			int highscore = PlayerPrefs.GetInt (GlobalData.gameMode + string.Empty, 0);
			if (highscore < GameManager.currentInstance.CurrentScore) {
				highscore = GameManager.currentInstance.CurrentScore;
				PlayerPrefs.SetInt (GlobalData.gameMode + string.Empty, highscore);
			}
		}   
	}

	public void ShowRate()
	{
		VGLib.vgLib.Rate ();
		VGLib.vgLib.SendEvent ("Game Play Rating", "Click", "Rating");
		// Setting RATE to 1 stops WaitClosePlayOn from offering the rate popup again.
		PlayerPrefs.SetInt ("RATE", 1);
		NotNow ();
	}

	public void NotNow()
	{
		RatePopup.transform.GetChild (0).GetComponent<Animation> ().Play("PopupOut");
		StartCoroutine (WaitNotnow ());
        // Resumes the music that ShowRatePopup paused.
        MusicController.music.audioSource.Play();
    }

	IEnumerator WaitNotnow()
	{
		yield return new WaitForSeconds (0.72f);
		// In endless mode, closing the rate popup also brings up the lose popup and saves the high
		// score; in every mode RatePopup is then deactivated.
		if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
			VGLib.vgLib.HideBanner ();
			CartController.cartController.ShopPanel.SetActive (false);
			instance.LosePopup.SetActive (true);
			GameplayController.Instance.txt_levelPopLose.text = "l " + GlobalData.GetCurrentLevel ().ToString ();
			SoundController.sound.MenuPop ();
			if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE) {
				int highscore = PlayerPrefs.GetInt (GlobalData.gameMode + string.Empty, 0);
				if (highscore < GameManager.currentInstance.CurrentScore) {
					highscore = GameManager.currentInstance.CurrentScore;
					PlayerPrefs.SetInt (GlobalData.gameMode + string.Empty, highscore);
				}
			}
			RatePopup.SetActive (false);
		} else {
			RatePopup.SetActive (false);
		}
	}

	public void ShowRatePopup()
	{
		RatePopup.SetActive (true);
		MusicController.music.audioSource.Pause ();
    }

	public void ShowInviteFriend()
	{
		// The lose popup animates out before the invite popup replaces it; HideInviteFriend does
		// the reverse.
		LosePopup.transform.GetChild (0).GetComponent<Animation> ().Play ("PopupOut");
		StartCoroutine (WaitShowInviteFriend ());
	}

	IEnumerator WaitShowInviteFriend()
	{
		yield return new WaitForSeconds (0.72f);
		LosePopup.SetActive (false);
		InvitePopup.SetActive (true);
	}

	public void HideInviteFriend()
	{
		InvitePopup.GetComponent<Animation> ().Play("PopupOut");
		StartCoroutine (WaitHideInviteFriend ());
	}

	IEnumerator WaitHideInviteFriend()
	{
		yield return new WaitForSeconds (0.72f);
		LosePopup.SetActive (true);
		InvitePopup.SetActive (false);
    }


    public void PlayVideoAd()
    {
		Vungle.playAd (false, string.Empty);
		// isVideo is the flag that videoViewed checks before continuing the game.
		gamePlayController.isVideo = true;
		VideoPopup.SetActive (false);
	} 

	void adStarted() {
		// Counts every started Vungle ad, whatever started it.
		GlobalData.VideoCount++;
	}
	void adFinished() {
	}

	public void PlayOnEndlessVideo()
	{
		// Continues through gamePlayController.playOnStory and re-enables the notice and the pause
		// button; VideoCount also rises here.
		StartCoroutine (gamePlayController.playOnStory ());
		gamePlayController.Notice.SetActive (true);
		SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		gamePlayController.showed = false;
		GlobalData.VideoCount++;
	}

	void videoViewed (double timeWatched, double timeDuration) {
		// Only a video started from the lose offer (PlayVideoAd) continues the game.
		if (timeWatched == timeDuration && gamePlayController.isVideo && !GameManager.isVidFree) {
			PlayOnEndlessVideo ();
		}
	}

	public void PlayOnEndless()
	{
		int cash = PlayerPrefs.GetInt ("Money", 0);
		// Continuing costs 2000 Money: e.g. 2500 leaves 500, and exactly 2000 leaves 0. With less,
		// the popup animates out and the not-enough popup follows 0.72 s later.
		if(cash >= 2000)
		{
			PlayerPrefs.SetInt("Money",cash - 2000);
			gamePlayController.txtHiScore.text = PlayerPrefs.GetInt("Money",0).ToString("n0");
			StartCoroutine (gamePlayController.playOnStory ());
			gamePlayController.Notice.SetActive (true);
			SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
			gamePlayController.showed = false;
			instance.PlayOnPopup.SetActive (false);
		}
		else{
			PlayOnPopup.transform.GetChild (0).GetComponent<Animation> ().Play("PopupOut");
			StartCoroutine(WaitPopupOnEndless());
		}
	}

	private IEnumerator WaitPopupOnEndless()
	{
		yield return new WaitForSeconds (0.72f);
		PlayOnPopup.SetActive(false);
		CartController.cartController.ShowNotEnoughPopup ();
	}
}
