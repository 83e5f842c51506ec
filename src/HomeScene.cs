/*
 * Home screen behaviour. On Start it hides the banner through VGLib. Each frame it maps the Escape
 * key to closing the topmost open popup, or quitting the app when none is open. ShowRate opens the
 * rating flow and logs a click event.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeScene : MonoBehaviour {

    private Sprite sprite;
    /// <summary>
    /// Static, so its value carries across scene loads; nothing in this class reads or writes it.
    /// </summary>
    static public bool EnterFirstTime = true;
    public Button RateBTN;
    public Button MoreAppBTN;
    public Button GetFreeBTN;
    public Button ShopBTN;
    public Text money;
    public Text num_rain;
    public Text num_ext;
    public Text num_penc;
    public Text num_boom;
    public Text moneyGetFree;

    public VGAdsController vgAdsController;
    // Use this for initialization
    void Start () {  
       
        SetQuality();
        VGLib.vgLib.HideBanner();
        

    }    
    void SetQuality() {
        
    }
	
    // Update is called once per frame
    void Update () {

        // Escape closes one layer per press, checked in this order: the more-apps panel, the shop,
        // the not-enough-money popup, then the free-coin popup. The app quits only if none of
        // these is open or no CartController exists.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (vgAdsController.SmartMoreApp.activeSelf)
            {
                vgAdsController.HideSmartMoreApps();
            }
            else
                if (CartController.cartController != null)
                {

                    if (CartController.cartController.ShopShop.activeSelf)
                    {


                        CartController.cartController.CloseShop();

                    }
                    else
                        if (CartController.cartController.NotEnoughPopup.activeSelf)
                        {

                            CartController.cartController.ClosePopupNEMoney();

                        }
                        else
                            if (CartController.cartController.GetFreeCoinPopup.activeSelf)
                            {

                                CartController.cartController.CloseGetFree();

                            }
                            else
                            {
                                Application.Quit();
                            }
                        }
                        else
                        {
                        Application.Quit();
                        }
                    }
                }
          

    public void ShowRate()
    {
        VGLib.vgLib.Rate();
        VGLib.vgLib.SendEvent("Home Rating", "Click", "Rating");
    }

    public void SendFeedback()
    {
        

    }
   
    
}
