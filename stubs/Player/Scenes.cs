// The player's scenes: Unity's scene files are not rebuilt here, so each scene's objects, children,
// colliders, animation clips and named buttons are made in code, the way the scripts reach them.
// Art is a blank placeholder: a Sprite or object with a name. Tests build their scenes with this too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
	/// <summary>The popups and panels of the scene now built, for the screen to list.</summary>
	public static readonly List<GameObject> Panels = new List<GameObject>();

	/// <summary>Where the board's bubble grid starts: ten cells a row, centred between the walls.</summary>
	const float BoardLeft = -2.375f;

	public static void Install()
	{
		EngineHost.SceneBuilder = Build;
	}

	static void Build(string scene)
	{
		Panels.Clear();
		Camera();
		var canvas = Obj("Canvas");
		Music(scene);
		Obj("Sound").AddComponent<SoundController>();
		switch (scene)
		{
			case "HomeScene": Home(canvas.transform); break;
			case "SelectLevel": SelectLevel(canvas.transform); break;
			case "GameScene": Game(canvas.transform); break;
			// An unknown scene name throws here, unlike Unity, where loading a scene that is not
			// in the build logs an error and loads nothing.
			default: throw new ArgumentException("no scene named " + scene);
		}
	}

	// ---- building blocks ----

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		if (!active) go.SetActive(false);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

	static Sprite Art(string name) => new Sprite { name = name };

	static Sprite[] Arts(string prefix, int count) => Enumerable.Range(0, count).Select(i => Art(prefix + i)).ToArray();

	static AnimationClip Clip(string name, float length, params (float, string)[] events) => new AnimationClip(name, length, events);

	static T Animate<T>(GameObject go, string defaultClip, params AnimationClip[] clips) where T : Animated
	{
		var a = go.GetComponent<T>() ?? go.AddComponent<T>();
		a.clips.AddRange(clips);
		a.defaultClip = defaultClip;
		if (go.GetComponent<DisableAnimation>() == null) go.AddComponent<DisableAnimation>();
		return a;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		var t = Add<Text>(Obj(name, parent));
		t.text = text;
		return t;
	}

	static Image Picture(string name, Transform parent, bool active = true)
	{
		var i = Add<Image>(Obj(name, parent, 0, 0, active));
		i.sprite = Art(name);
		return i;
	}

	/// <summary>A button wired to a handler, as its OnClick list in a scene would be.</summary>
	static Button Btn(string name, Transform parent, Object target, string method, object arg = null, bool canvasGroup = false, bool active = true)
	{
		var go = Obj(name, parent, 0, 0, active);
		var b = Add<Button>(go);
		if (target != null) b.onClick.persistentCalls.Add(new PersistentCall { target = target, methodName = method, argument = arg });
		if (canvasGroup) Add<CanvasGroup>(go);
		return b;
	}

	/// <summary>A popup: child 0 is its panel, which plays "PopupOut" as the popup closes.</summary>
	static GameObject Popup(string name, Transform parent)
	{
		var popup = Panel(name, parent);
		Animate<Animation>(Obj(name + "Panel", popup.transform), null, Clip("PopupOut", 0.7f));
		return popup;
	}

	static GameObject Panel(string name, Transform parent)
	{
		var go = Obj(name, parent, 0, 0, false);
		Panels.Add(go);
		return go;
	}

	/// <summary>A tutorial panel: child 0 its content, child 1 plays "HelpOut".</summary>
	static GameObject HelpPanel(string name, Transform parent)
	{
		var panel = Panel(name, parent);
		Obj(name + "Content", panel.transform, 0, 0, false);
		Animate<Animation>(Obj(name + "Frame", panel.transform), null, Clip("HelpOut", 0.7f));
		return panel;
	}

	static BoxCollider2D Area(string name, Transform parent, float x, float y, float w, float h)
	{
		var c = Add<BoxCollider2D>(Obj(name, parent, x, y));
		c.size = new Vector2(w, h);
		return c;
	}

	static void Camera()
	{
		var cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 2.2f, -10);
		Add<Camera>(cam);
	}

	static void Music(string scene)
	{
		var source = Add<AudioSource>(Obj("Music"));
		source.clip = new AudioClip { name = scene + "Music" };
		source.gameObject.AddComponent<MusicController>().audioSource = source;
	}

	// ---- the shop and free-coins popups, the same in every scene ----

	static CartController Shop(Transform canvas)
	{
		var cart = Add<CartController>(Obj("Cart", canvas));
		cart.ShopPanel = Obj("ShopPanel", canvas, 0, 0, false);
		var shop = Panel("Shop", cart.ShopPanel.transform);
		Animate<Animation>(shop, null, Clip("PopupOut", 0.7f));
		cart.ShopShop = shop;
		cart.money_txt = Label("ShopCoins", shop.transform);
		cart.num_rain = Label("RainbowStock", shop.transform);
		cart.num_ext = Label("ExtendStock", shop.transform);
		cart.num_penc = Label("PencilStock", shop.transform);
		cart.num_boom = Label("BombStock", shop.transform);
		string[] items = { "BuyRainbow", "BuyExtend", "BuyPencil", "BuyBomb" };
		for (int i = 0; i < items.Length; i++) Btn(items[i], shop.transform, cart, "BuyItem", i);
		Btn("ShopFreeCoins", shop.transform, cart, "ShowFreeCoin", false);
		Btn("ShopClose", shop.transform, cart, "CloseShop");

		cart.NotEnoughPopup = Panel("NotEnough", cart.ShopPanel.transform);
		Animate<Animation>(cart.NotEnoughPopup, null, Clip("PopupOut", 0.7f));
		Btn("NotEnoughClose", cart.NotEnoughPopup.transform, cart, "ClosePopupNEMoney");
		Btn("NotEnoughFreeCoins", cart.NotEnoughPopup.transform, cart, "ShowFreeCoin", false);

		var free = cart.GetFreeCoinPopup = Panel("GetFreeCoins", cart.ShopPanel.transform);
		Animate<Animation>(free, null, Clip("PopupOut", 0.7f));
		cart.moneyGetFree = Label("FreeCoins", free.transform);
		cart.rateAppBig = OfferRow("RateApp", free.transform, cart, "GetRewardRateApp", out cart.rateApp);
		cart.watchVideoBig = OfferRow("WatchVideo", free.transform, cart, "PlayVideo", out cart.watchVideo);
		var install = Add<InstallAppController>(Obj("InstallList", free.transform));
		install.ListParent = new GameObject("InstallItems", typeof(RectTransform)).transform;
		install.ListParent.SetParent(install.transform, false);
		install.ItemPrefab = EngineHost.Asset(InstallItemPrefab);
		Btn("GetFreeClose", free.transform, cart, "CloseGetFree");
		return cart;
	}

	/// <summary>An offer row: the row is the button; child 2 says the offer, child 3 (a label
	/// taking no clicks) shows its coins.</summary>
	static Button OfferRow(string name, Transform parent, CartController cart, string method, out Button coinButton)
	{
		var row = Btn(name, parent, cart, method);
		Picture(name + "Icon", row.transform);
		Label(name + "Title", row.transform, name);
		Label(name + "Info", row.transform);
		coinButton = Btn(name + "Coin", row.transform, null, null);
		coinButton.interactable = false;
		Label(name + "CoinText", coinButton.transform);
		return row;
	}

	static GameObject InstallItemPrefab()
	{
		var item = new GameObject("InstallItem");
		var script = item.AddComponent<InstallAppItem>();
		script.icon = Picture("Icon", item.transform);
		script.appname = Label("AppName", item.transform);
		script.description = Label("Description", item.transform);
		script.coin = Label("Coin", item.transform);
		script.Loading = Obj("Loading", item.transform);
		script.GetButton = Btn("Install", item.transform, script, "InstallNow");
		return item;
	}

	// ---- HomeScene ----

	static void Home(Transform canvas)
	{
		var cart = Shop(canvas);
		var home = Add<HomeScene>(Obj("HomeScene", canvas));
		var ads = home.vgAdsController = Add<VGAdsController>(Obj("VGAds", canvas));
		ads.SmartMoreApp = Panel("MoreGames", canvas);
		Btn("MoreGamesClose", ads.SmartMoreApp.transform, ads, "HideSmartMoreApps");
		home.MoreAppBTN = Btn("MoreGamesButton", canvas, ads, "ShowSmartMoreApps");
		ads.more = home.MoreAppBTN.gameObject;
		home.RateBTN = Btn("Rate", canvas, home, "ShowRate");
		home.ShopBTN = Btn("ShopButton", canvas, cart, "Shop");
		home.GetFreeBTN = Btn("GetFreeCoinsButton", canvas, cart, "ShowFreeCoin", true);
	}

	// ---- SelectLevel ----

	static void SelectLevel(Transform canvas)
	{
		var cart = Shop(canvas);
		var list = Add<CreateButton>(Obj("LevelList", canvas));
		list.ColPop = Panel("ColPop", canvas);
		list.Money = Label("Coins", canvas);
		list.ListParent = (RectTransform)new GameObject("Levels", typeof(RectTransform)).transform;
		list.ListParent.SetParent(canvas, false);
		list.LevelButtonPrefab = EngineHost.Asset(() =>
		{
			var button = new GameObject("LevelButton");
			button.AddComponent<Button>();
			Label("Number", button.transform);
			Obj("Lock", button.transform);
			for (int s = 1; s <= 3; s++) Obj("Star" + s, button.transform);
			return button;
		});
		Btn("ShopButton", canvas, cart, "Shop");
		Btn("GetFreeCoinsButton", canvas, cart, "ShowFreeCoin", true);
	}

	// ---- GameScene ----

	static void Game(Transform canvas)
	{
		var cart = Shop(canvas);
		var prefabs = Add<BubblePrefabManager>(Obj("BubblePrefabManager"));
		BubbleLooks(prefabs);

		var world = Obj("World").transform;
		var gameScene = Add<GameSceneController>(Obj("GameSceneController"));
		var gameplay = gameScene.gamePlayController = Add<GameplayController>(Obj("GameplayController"));
		gameScene.bg = Obj("Background", world);
		Add<SpriteRenderer>(gameScene.bg);
		gameScene.bgArr = Arts("Background", 3);

		var holder = EngineHost.Asset(() =>
		{
			var b = new GameObject("Bubble");
			b.AddComponent<Bubble>();
			b.AddComponent<MovingQueue>();
			return b;
		});
		gameplay.BubbleHolderPrefabs = holder;
		gameplay.ModeEndlessPrefabs = EngineHost.Asset(() => Board<BubbleBoardEndless>("EndlessBoard", holder));
		gameplay.ModeClassicPrefabs = EngineHost.Asset(() => Board<BubbleBoardClassic>("ClassicBoard", holder));
		gameplay.BoardAttachPoint = Obj("BoardAttachPoint", world).transform;
		gameplay.LoadedPosition = Obj("LoadedPosition", world, 0, -3.3f).transform;
		gameplay.WaitingPosition = Obj("WaitingPosition", world, -1.3f, -3.6f).transform;
		gameplay.touchableCol = Area("AimArea", world, 0, 3.3f, 5.4f, 11f);
		gameplay.swapBubbleCol = Area("SwapArea", world, -1.3f, -3.6f, 1f, 0.9f);
		gameplay.pencilCol = Area("PencilButton", world, 1.6f, -3.7f, 0.8f, 0.8f);
		gameplay._flyingSpeed = 50;
		gameplay.AlertLine = Obj("AlertLine", world, 0, -2.3f, false);
		gameplay.House = Obj("House", world, 0, 0, false);
		gameplay.ArrowMove = Obj("ArrowMove", world, 0, 0, false);
		gameplay.CanMove = Obj("CanMove", world, 0, -4.5f);
		Add<MovingQueue>(gameplay.CanMove);

		var arrow = gameplay._shootArrow = Add<ArrowController>(Obj("Arrow", world, 0, -3.3f, false));
		arrow.Highlight = Obj("Dots", arrow.transform);
		arrow.DotPrefab = EngineHost.Asset(() => { var d = new GameObject("Dot"); d.AddComponent<SpriteRenderer>(); return d; });
		arrow.DotColors = Arts("Dot", 7);

		var dogHolder = Obj("DogHolder", world, 1.9f, -3.4f);
		Add<MovingQueue>(dogHolder);
		gameplay.DragonPosition = Obj("Dog", dogHolder.transform);
		Animate<Animator>(gameplay.DragonPosition, "DogIn",
			Clip("DogIn", 1f, (1f, "AnimationDog")), Clip("DogNormal", 1f), Clip("DogSad", 1f), Clip("DogOut", 1f));
		gameplay.DogWin = Obj("DogWin", world, 0, 0, false);

		gameplay.txtBubble = Add<TextMesh>(Obj("BubblesLeft", world, 0.6f, -3.9f));
		gameplay.txtTarget = Add<TextMesh>(Obj("Dragons", world, 2.4f, -3.9f));
		gameplay.txtCurScore = Label("Score", canvas);
		gameplay.txtHiScore = Label("Coins", canvas);
		gameplay.txtLevel = Label("Level", canvas);
		gameplay.Notice = Panel("Notice", canvas);
		gameplay.imaSkillOff = Picture("SkillOff", canvas);
		gameplay.imaSkillOn = Picture("SkillOn", canvas);
		gameplay.imaSkillOn.fillAmount = 0;
		gameplay.imaFinger = Obj("Finger", canvas, 0, 0, false);

		Popups(gameScene, gameplay, canvas);
		Lights(gameScene, world);
		Support(gameplay, gameScene, canvas);
		Tutorials(canvas);
	}

	static GameObject Board<T>(string name, GameObject holder) where T : BubbleBoardEndless
	{
		var board = new GameObject(name);
		board.AddComponent<T>().BubblePrefabs = holder;
		board.AddComponent<MovingQueue>();
		new GameObject("Bubbles").transform.SetParent(board.transform, false);
		board.transform.GetChild(0).localPosition = new Vector3(BoardLeft, 0, 0);
		return board;
	}

	/// <summary>The looks BubblePrefabManager hands out: a sprite, an Animator with the clips the
	/// board plays, and six parts the scripts switch (4 the touch flash, 5 the pencil mark; 0 and 1
	/// the egg's and magic bubbles' glows).</summary>
	static void BubbleLooks(BubblePrefabManager prefabs)
	{
		EngineHost.Asset(() =>
		{
			GameObject Look(string name, string tag = "Untagged")
			{
				var look = new GameObject(name) { tag = tag };
				look.AddComponent<SpriteRenderer>().sprite = Art(name);
				Animate<Animator>(look, null, Clip("TouchBubble", 0.3f, (0.3f, "DisableAnimator")),
					Clip("BreakBubbleAni", 0.4f, (0.4f, "DisableAnimator")), Clip("BubbleAppear", 0.3f, (0.3f, "DisableAnimator")));
				for (int i = 0; i < 6; i++) Obj(name + "Part" + i, look.transform, 0, 0, false);
				Animate<Animation>(look.transform.GetChild(4).gameObject, "Flash", Clip("Flash", 0.3f, (0.3f, "ActiveObject")));
				return look;
			}
			prefabs.NormalBubblePrefabs = Enumerable.Range(0, 6).Select(i => Look("Colour" + i)).ToArray();
			prefabs.DragonBubblePrefabs = new[] { "SGreen", "SBlue", "SPink", "Rainbow", "Extend", "Pencil", "Bomb" }.Select(t => Look("Dragon" + t, t)).ToArray();
			prefabs.BubblePrefabs = Look("Trans");
			prefabs.RockBubblePrefabs = Look("Rock");
			prefabs.IceBubblePrefabs = Look("Ice");
			prefabs.BreakBubblePrefabs = Look("Egg");
			prefabs.MagicBubblePrefabs = Enumerable.Range(0, 6).Select(i => Look("Magic" + i)).ToArray();
			prefabs.RainbowBubblePrefabs = Look("Rainbow");
			prefabs.BombBubblePrefabs = Look("FireBomb");
			prefabs.DirectionBubblePrefabs = Look("Direction");
			prefabs.SkillGreenBubblePrefabs = Look("LightBomb");
			var pencil = prefabs.PencilBubblePrefabs = new GameObject("Pencil");
			pencil.AddComponent<SpriteRenderer>();
			Animate<Animation>(pencil, null, Clip("PencilBubble", 0.6f, (0.6f, "DestroyBubble")), Clip("PencilOpacity", 1.65f, (1.65f, "DestroyBubble")));
			prefabs.LabelScore = new[] { "Nice", "Fantastic", "Excellent", "Wonderful" }.Select(n =>
			{
				var label = new GameObject(n);
				Animate<Animation>(label, "Label", Clip("Label", 1f, (1f, "DestroyBubble")));
				return label;
			}).ToArray();
			var score = prefabs.ScoreText = new GameObject("ScoreText");
			score.AddComponent<TextMesh>();
			Animate<Animation>(score, null, Clip("ScoreKill", 0.8f, (0.8f, "DisableScoreText")), Clip("ScoreDrop", 0.8f, (0.8f, "DisableScoreTextDrop")));
			var effect = prefabs.EffBreakBubblePrefabs = new GameObject("BreakEffect");
			Animate<Animation>(effect, "Break", Clip("Break", 0.5f, (0.5f, "DisableEffBreakBubble")));
			return 0;
		});
		prefabs.MagicLight = Arts("MagicLight", 6);
		prefabs.SkillOn = Arts("SkillOn", 3);
		prefabs.SkillOff = Arts("SkillOff", 3);
	}

	static void Popups(GameSceneController scene, GameplayController gameplay, Transform canvas)
	{
		scene.WinPopup = Popup("WinPopup", canvas);
		var win = scene.WinPopup.transform.GetChild(0);
		var coins = Obj("CoinEffect", win, 0, 0, false);
		Obj("Coin", coins.transform);
		Add<MovingQueue>(Obj("StarA", coins.transform));
		Add<MovingQueue>(Obj("StarB", coins.transform));
		Animate<Animation>(coins, "Stars", Clip("Stars", 1.25f, (0f, "MoveStarRand")));
		gameplay.txt_levelPopWin = Label("WinLevel", win);
		scene.txt_WScore = Label("WinScore", win);
		scene.txt_WHiScore = Label("WinBest", win);
		scene.txt_Money = Label("WinCoins", win);
		scene.ima_Star1 = Picture("Star1", win, false);
		scene.ima_Star2 = Picture("Star2", win, false);
		scene.ima_Star3 = Picture("Star3", win, false);
		Btn("Next", win, scene, "NextLevel");
		Btn("WinReplay", win, scene, "RestartWin");
		Btn("WinHome", win, scene, "Home1");
		Btn("WinLevels", win, scene, "HomeBonus");

		scene.LosePopup = Popup("LosePopup", canvas);
		var lose = scene.LosePopup.transform.GetChild(0);
		gameplay.txt_levelPopLose = Label("LoseLevel", lose);
		Btn("LoseRestart", lose, scene, "Restart");
		Btn("LoseHome", lose, scene, "Home");
		Btn("Invite", lose, scene, "ShowInviteFriend");

		scene.PausePopup = Popup("PausePopup", canvas);
		var pause = scene.PausePopup.transform.GetChild(0);
		Btn("Resume", pause, scene, "Resume");
		Btn("PauseRestart", pause, scene, "Restart");
		Btn("PauseHome", pause, scene, "Home");

		scene.PlayOnPopup = Popup("PlayOnPopup", canvas);
		var playOn = scene.PlayOnPopup.transform.GetChild(0);
		scene.Outof = Picture("OutOf", playOn);
		scene.OutofItem = Picture("OutOfItem", playOn);
		scene.OutofMoves = Art("OutOfMoves");
		scene.Cost_Continue = Label("ContinueCost", playOn, "2,000").gameObject;
		scene.Cost_Continue.SetActive(false);
		scene.btn_PlayOn = Btn("PlayOn", playOn, gameplay, "Power", 5);
		scene.btn_PlayOnEndless = Btn("PlayOnCoins", playOn, scene, "PlayOnEndless", null, false, false);
		Btn("PlayOnClose", playOn, scene, "ClosePlayOn");

		scene.RatePopup = Popup("RatePopup", canvas);
		Btn("RateNow", scene.RatePopup.transform.GetChild(0), scene, "ShowRate");
		Btn("NotNow", scene.RatePopup.transform.GetChild(0), scene, "NotNow");

		scene.InvitePopup = Panel("InvitePopup", canvas);
		Animate<Animation>(scene.InvitePopup, null, Clip("PopupOut", 0.7f));
		Btn("InviteClose", scene.InvitePopup.transform, scene, "HideInviteFriend");

		scene.VideoPopup = Popup("VideoPopup", canvas);
		gameplay.imgLoadVid = Picture("VideoCountdown", scene.VideoPopup.transform.GetChild(0));
		Btn("WatchVideoAd", scene.VideoPopup.transform.GetChild(0), scene, "PlayVideoAd");

		scene.WarningAlert = Panel("WarningAlert", canvas);
		Animate<Animation>(scene.WarningAlert, "Warning", Clip("Warning", 2f, (2f, "ActiveObject")));
		scene.Spr_Bubble = Obj("BubbleIcon", canvas);
	}

	static void Lights(GameSceneController scene, Transform world)
	{
		GameObject Light(string name, bool hides)
		{
			var light = Panel(name, world);
			if (hides) Animate<Animation>(light, "Glow", Clip("Glow", 1.1f, (1.1f, "ActiveObject")));
			return light;
		}
		scene.BlueLight = Light("BlueLight", true);
		scene.GreenLight = Light("GreenLight", true);
		scene.RedLight = Light("RedLight", true);
		scene.YellowLight = Light("YellowLight", true);
		scene.LightHole = Light("LightHole", true);
		scene.SkillLight = Light("SkillLight", false);
		scene.LightBubble = Light("LightBubble", false);
		Add<SpriteRenderer>(scene.LightBubble);
		scene.arrLightBubble = Arts("LightBubble", 9);
		scene.FlashLight = Enumerable.Range(0, 9).Select(i => Light("Flash" + i, false)).ToArray();
		Animate<Animation>(scene.FlashLight[7], "Flash", Clip("Flash", 0.5f, (0.5f, "ActiveObject2")));
		scene.Began = Light("Began", false);
		Animate<Animation>(scene.Began, "Began", Clip("Began", 1f, (1f, "ActiveObject")));
		scene.Next = Light("Next", false);
		Animate<Animation>(Obj("NextLevel", scene.Next.transform), "NextLevel", Clip("NextLevel", 2f, (2f, "ActiveObject1")));
		scene.End = Light("End", false);
		Animate<Animation>(scene.End, "End", Clip("End", 0.7f, (0.7f, "ActiveObject")));
	}

	static void Support(GameplayController gameplay, GameSceneController scene, Transform canvas)
	{
		var support = Add<SupportBubbleController>(Obj("Support", canvas));
		support.btn_Pause = Btn("Pause", canvas, scene, "Pause", null, true);
		support.btn_Skill = Btn("Skill", canvas, gameplay, "Power", 4, true);
		support.btn_Skip = Btn("Skip", canvas, support, "Skip", null, false, false);
		support.btn_Rainbow = Btn("Rainbow", canvas, gameplay, "Power", 0, true);
		support.btn_ExtendArrow = Btn("Extend", canvas, gameplay, "Power", 1, true);
		support.btn_Boom = Btn("Bomb", canvas, gameplay, "Power", 3, true);
		string[] items = { "Rainbow", "Extend", "Pencil", "Bomb", "PlayOn" };
		var texts = items.Select(i => Label(i + "Count", canvas)).ToArray();
		var plus = items.Select(i => Obj(i + "Plus", canvas)).ToArray();
		(support.text1, support.text2, support.text3, support.text4, support.text5) = (texts[0], texts[1], texts[2], texts[3], texts[4]);
		(support.plus1, support.plus2, support.plus3, support.plus4, support.plus5) = (plus[0], plus[1], plus[2], plus[3], plus[4]);
		support.Shop = Panel("SupportShop", canvas);
		support.itemBuy = Picture("SupportItem", support.Shop.transform);
		support.itemBubble = Arts("SupportItem", 5);
		Btn("SupportShopClose", support.Shop.transform, support, "CloseShop", true);
	}

	static void Tutorials(Transform canvas)
	{
		var help = Add<Help>(Obj("Help", canvas));
		help.Trans = Panel("Trans", canvas);
		help.HelpSwap = HelpPanel("HelpSwap", canvas);
		help.HelpWarning = HelpPanel("HelpWarning", canvas);
		help.HelpShoot = HelpPanel("HelpShoot", canvas);
		help.HelpSkill = HelpPanel("HelpSkill", canvas);
		help.HelpRule = Panel("HelpRule", canvas);
		Animate<Animation>(Obj("HelpRuleFrame", help.HelpRule.transform), null, Clip("HelpOut", 0.7f));
		help.HelpRule2 = Panel("HelpRule2", canvas);
		Animate<Animation>(Obj("HelpRule2Frame", help.HelpRule2.transform), null, Clip("HelpOut", 0.7f));
		help.HelpHand = Panel("HelpHand", canvas);
		help.ArrowItem = Panel("ArrowItem", canvas);
		help.HelpPencil = Panel("HelpPencil", canvas);
	}
}
