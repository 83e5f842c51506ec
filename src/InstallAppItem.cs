/*
 * Shows one app offer: SetInfo fills the texts from iteminfo, takes the icon from the shared VGLib
 * sprite cache or downloads it with LoadImage, and enables the button only while no install flag
 * is stored. InstallNow opens the link, stores that flag and credits the coins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class InstallAppItem : MonoBehaviour  {

	public InstallItem iteminfo;
	public Image icon;
	public Text description;
	public Text coin;
	public Text appname;
	public GameObject Loading;
	public Button GetButton;
	/// <summary>
	/// Set once SetInfo starts a download, so OnEnable can restart it, because disabling the object
	/// stops its coroutines.
	/// </summary>
	private bool isLoaded = false;
	private WWW www;
	void OnEnable(){
		if (isLoaded) {
			if (VGLib.vgLib.IconInstallAppList [iteminfo.id] == null) {
				StopCoroutine ("LoadImage");
				StartCoroutine (LoadImage());
			}
		}
	}
	public void SetInfo()
	{
		appname.text = iteminfo.name;
		description.text = iteminfo.description;
		coin.text = iteminfo.coin.ToString();
		if (VGLib.vgLib.IconInstallAppList [iteminfo.id] == null) {
			StopCoroutine ("LoadImage");
			StartCoroutine (LoadImage());
			isLoaded = true;
		} else {
			icon.sprite = VGLib.vgLib.IconInstallAppList[iteminfo.id];
			Destroy (Loading);
		}
		GetButton.interactable = false;
		// The key is "Install" plus the URL, so offers sharing a URL share a flag; a missing key
		// reads 0.
		if (PlayerPrefs.GetInt ("Install" + iteminfo.installUrl, 0) == 0) {
			GetButton.interactable = true;
		}
	}
	IEnumerator LoadImage()
	{
		string URL = iteminfo.iconUrl;
		// Gives up when the last dot sits before index 3, including URLs with no dot (-1).
		if (URL.LastIndexOf ('.') < 3) {
			yield break;
		}
		www = new WWW(URL);
		yield return www;
		if (www.error == null)
		{
			Texture2D texture = new Texture2D(1,1,TextureFormat.RGBA32,false);
			texture.LoadImage(www.bytes);
			yield return new WaitForSeconds(0.5f);
			icon.sprite = Sprite.Create (texture,new Rect(0, 0, texture.width, texture.height),new Vector2(0.5f,0.5f));
			VGLib.vgLib.IconInstallAppList[iteminfo.id] = icon.sprite;
			Destroy (Loading);
		}
		www.Dispose();
	}
	public void InstallNow()
	{
		Application.OpenURL (iteminfo.installUrl);
		// This is the flag SetInfo checks, so the button stays disabled on later visits.
		PlayerPrefs.SetInt ("Install" + iteminfo.installUrl, 1);
		GetButton.interactable = false;
		CartController.cartController.AddCoin (iteminfo.coin);
	}
}
