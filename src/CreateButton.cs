using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level list of SelectLevel: a button per classic level, open once unlocked, with its stars.
/// </summary>
public class CreateButton : MonoBehaviour
{
	const int COLUMNS = 4;
	const float CELL = 1.5f;

	public static CreateButton createButton;
	/// <summary>The level the list opens at (the last one won or left), -1 for the top.</summary>
	public static int StartPointIndex = -1;

	/// <summary>Overlay shown behind the get-free-coins popup.</summary>
	public GameObject ColPop;
	public Text Money;
	/// <summary>A level button: child 0 its number, 1 its lock, 2 to 4 its stars.</summary>
	public GameObject LevelButtonPrefab;
	public RectTransform ListParent;

	void Awake()
	{
		createButton = this;
	}

	void Start()
	{
		this.Money.text = PlayerPrefs.GetInt("Money", 0).ToString("n0");
		int levels = new MapData().LoadClassicMapData().Count;
		for (int level = 1; level <= levels; level++)
		{
			GameObject button = Instantiate(this.LevelButtonPrefab);
			button.name = "Level" + level;
			button.transform.SetParent(this.ListParent, false);
			button.transform.localPosition = new Vector3((level - 1) % COLUMNS * CELL, -((level - 1) / COLUMNS) * CELL, 0f);
			button.transform.GetChild(0).GetComponent<Text>().text = level.ToString();
			bool open = level == 1 || PlayerPrefs.GetInt(GlobalData.GameMode.CLASSIC_MODE + "Level-" + level, 0) == 1;
			button.GetComponent<Button>().interactable = open;
			button.transform.GetChild(1).gameObject.SetActive(!open);
			int stars = PlayerPrefs.GetInt(GlobalData.GameMode.CLASSIC_MODE + "Star-" + level, 0);
			for (int s = 0; s < 3; s++)
			{
				button.transform.GetChild(2 + s).gameObject.SetActive(s < stars);
			}
			int chosen = level;
			button.GetComponent<Button>().onClick.AddListener(() => this.PlayLevel(chosen));
		}
		if (StartPointIndex > 0)
		{
			this.ListParent.anchoredPosition = new Vector2(this.ListParent.anchoredPosition.x, (StartPointIndex - 1) / COLUMNS * CELL);
		}
	}

	public void PlayLevel(int level)
	{
		GlobalData.gameMode = GlobalData.GameMode.CLASSIC_MODE;
		GlobalData.currentLevel = level;
		Application.LoadLevel("GameScene");
	}
}
