/*
 * Fills a scroll list with one InstallAppItem per VGLib.vgLib.InstallApp entry that offers coins
 * and whose "Install" plus installUrl key in PlayerPrefs is still 0. It builds the list on the
 * first OnEnable, then moves it to y -500.
 */
using UnityEngine;
using UnityEngine.UI;



public class InstallAppController : MonoBehaviour {
	public GameObject ItemPrefab;
	public Transform ListParent;
	private GameObject ItemTmp;
	private InstallAppItem ScriptTmp;
	private bool isLoaded;

	void OnEnable () {
		// Keeps items from being added again when the object is re-enabled.
		if (!isLoaded) {
			AppItemToList ();
		}
	}

	private void AppItemToList () {
		for (int i = 0; i < VGLib.vgLib.InstallApp.Count; i++) {
			if (PlayerPrefs.GetInt ("Install" + VGLib.vgLib.InstallApp [i].installUrl, 0) == 0 && VGLib.vgLib.InstallApp [i].coin > 0) {
				ItemTmp = Instantiate (ItemPrefab);
				ItemTmp.transform.SetParent (ListParent.transform, false);
				ScriptTmp = ItemTmp.GetComponent<InstallAppItem> ();
				ScriptTmp.iteminfo = VGLib.vgLib.InstallApp [i];
				ScriptTmp.SetInfo ();
			}
			isLoaded = true;

		}
		RectTransform parentScroll = ListParent.GetComponent<RectTransform> ();

		parentScroll.anchoredPosition = new Vector2(parentScroll.anchoredPosition.x, -500);
	}
}
