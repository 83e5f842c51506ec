using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game support buttons, the power stock they spend and the support shop popup.
/// </summary>
public class SupportBubbleController : MonoBehaviour
{
	public static SupportBubbleController supportButton;

	public Button btn_Pause;
	public Button btn_Skill;
	public Button btn_Skip;
	public Button btn_Boom;
	public Button btn_Rainbow;
	public Button btn_ExtendArrow;

	public int NumberRainbow;
	public int NumberExtend;
	public int NumberPencil;
	public int NumberBomb;
	public int NumberPlayOn;

	public Text text1, text2, text3, text4, text5;
	public GameObject plus1, plus2, plus3, plus4, plus5;

	/// <summary>The support shop popup, showing itemBubble[indexItem] in itemBuy.</summary>
	public GameObject Shop;
	public Image itemBuy;
	public Sprite[] itemBubble;
	public int indexItem;

	/// <summary>Awake runs before any Start, so the stock is loaded before GameplayController.StartGame.</summary>
	void Awake()
	{
		supportButton = this;
		this.NumberRainbow = PlayerPrefs.GetInt("NumberRainbow", 0);
		this.NumberExtend = PlayerPrefs.GetInt("NumberExtend", 0);
		this.NumberPencil = PlayerPrefs.GetInt("NumberPencil", 0);
		this.NumberBomb = PlayerPrefs.GetInt("NumberBomb", 0);
		this.NumberPlayOn = PlayerPrefs.GetInt("NumberPlayOn", 0);
	}

	/// <summary>Hides the support shop; toLoseFlow then goes on as closing the play-on popup does.</summary>
	public void CloseShop(bool toLoseFlow)
	{
		this.Shop.SetActive(false);
		if (toLoseFlow)
		{
			GameSceneController.instance.ClosePlayOn();
		}
	}

	/// <summary>The Skip button: GameplayController ends the board's opening scroll at once.</summary>
	public void Skip()
	{
		GameplayController.Instance.runNextPhase = true;
	}
}
