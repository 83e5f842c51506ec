/*
 * Plain per-game state holder for shot counts, targets, item uses and scores, plus shared
 * coin-reward and string constants. It is not a MonoBehaviour, and each construction overwrites
 * the static currentInstance, so other code reaches the most recently created GameManager.
 */
using UnityEngine;

public class GameManager
{
		public static GameManager currentInstance = null;
		public const int SCORE_EACH_LEVEL = 40000;
		public const int FREECOIN_RATING = 100;
	    public const int FREECOIN_WATCH_VIDEO = 100;
		public const string GETFREECOIN_CATELORY = "Get Free Coins";
		public const string FULLSCREEN_CATELORY = "Fullscreen";
		public const string SHOP_CATELORY = "Shop";
		public const string KEY_INSTALL = "Install";

		public int RemainBubbleShoot;
		public int DragonTarget;
		public int CurrentDragon;
		public int Skill;
		public int ComboCount;
		public int EatRainbow ;
		public int EatExtend ;
		public int EatPencil;
		public int EatBomb;
		public int CurrentScore;
		public int HighScore;
		public int ScoreInOneShoot;
		public int ScoreTargetEndless;
		public int ScoreTargetLast;
		public static bool isVidFree = false;
		public static int inMap;
		public GameManager ()
		{
				currentInstance = this;
		}	
}
