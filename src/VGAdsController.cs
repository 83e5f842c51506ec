using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class VGAdsController : MonoBehaviour
{
    private const string HOME_SCENE = "HomeScene";

    public GameObject SmartMoreApp;

    // Daha Fazla Oyun Butonu (SmartMoreApp.apps.count > 0) için aktif işlemi
    public GameObject more;

    /// <summary>
    /// Static, so it survives scene reloads: the panel opens automatically at most once per app
    /// run, not on every return to the home scene.
    /// </summary>
    public static bool isFirstTime = true;
    void Start()
    {
        //-----------------------------------------------------
        // Home sahnesine dönüldüğünde smartmoreapp count sıfır değilse
        // daha fazla oyun butonu aktif oluyor,
        // count boş ise daha fazla oyun butonu inaktif hale geliyor
        //-----------------------------------------------------
        // Create Debug to SmartMoreApps count
        Debug.Log(VGLib.vgLib.smartMoreApps.Count);
        if (SceneManager.GetActiveScene().name.Equals(HOME_SCENE))
        {
            more.SetActive(VGLib.vgLib.smartMoreApps.Count > 0 ? true : false);

            if (isFirstTime && VGLib.vgLib.smartMoreApps.Count > 0)
            {
                isFirstTime = false;
                ShowSmartMoreApps();
            }
            // Runs on every home-scene start, whether or not any promoted games exist.
            VGLib.vgLib.HideBanner();
        }
    }

    public void ShowSmartMoreApps()
    {
        SmartMoreApp.SetActive(true);
        AudioController.SetGlobalVolume(0f);
    }
    public void HideSmartMoreApps()
    {
        SmartMoreApp.SetActive(false);
        // Sets full volume, not whatever level was set before the panel opened.
        AudioController.SetGlobalVolume(1f);
    }
}
