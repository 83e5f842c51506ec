/*
 * Maps a numeric bubble id to the prefab to spawn for it, through a scene-wide singleton that is
 * set in Awake and cleared in OnDestroy. Callers use the static getPrefabs, which returns null
 * while no manager is alive. Colored ids are shifted by a color rotation chosen once in Awake, so
 * the same id can map to a different prefab from one scene load to the next. The class also
 * exposes sprite arrays, pooled lists and score prefabs for other code to read.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubblePrefabManager : MonoBehaviour
{
		public GameObject[] NormalBubblePrefabs;
		public GameObject[] DragonBubblePrefabs;
		public GameObject BubblePrefabs;
		public GameObject RockBubblePrefabs;
		public GameObject IceBubblePrefabs;
		public GameObject BreakBubblePrefabs;
		public GameObject[] MagicBubblePrefabs;
		public GameObject RainbowBubblePrefabs;
		public GameObject BombBubblePrefabs;
		public GameObject DirectionBubblePrefabs;
		public GameObject SkillGreenBubblePrefabs;
		public GameObject LightDropPrefabs;
		public List<GameObject> LightDropList = new List<GameObject> ();
		public GameObject PencilBubblePrefabs;
		public Sprite[] MagicLight;
		public Sprite[] SkillOn;
		public Sprite[] SkillOff;
		
		public GameObject[] BubblePowerPrefabs;
		public GameObject[] LabelScore;
		public GameObject ScoreText;
		public List<GameObject> ScoreList = new List<GameObject> ();
		public List<GameObject> ScoreListDrop = new List<GameObject> ();
		public static BubblePrefabManager _instance;
		/// <summary>
		/// Offset from 0 to 9, because the int overload of Random.Range excludes its upper bound.
		/// It is added to colored ids before they are taken modulo 6.
		/// </summary>
		public int colorWarp;
		
		public GameObject EffBreakBubblePrefabs;
		public List<GameObject> EffBreakBubbleList = new List<GameObject> ();
		
		void Awake ()
		{
				_instance = this;
				this.colorWarp = Random.Range (0, 10);
		}
	
		void OnDestroy ()
		{
				_instance = null;
		}

		GameObject GetBubbleWithID (int id, int arg)
		{
				GameObject res = null;
				switch (id) {
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
						// Example: id 3 with colorWarp 7 gives (3 + 7) % 6 = 4.
						// NormalBubblePrefabs therefore needs six entries.
						int p = (id + this.colorWarp) % 6;
						res = this.NormalBubblePrefabs [p];
						break;
				case (int)BUBBLE_TYPE.TRANS:
						res = this.BubblePrefabs;
						break;
				case (int)BUBBLE_TYPE.ANIMAL:
						if (GlobalData.gameMode == GlobalData.GameMode.BONUS_MODE && arg == 1) {
								// Random.Range(3, 7) picks an index from 3 to 6 and
								// Random.Range(0, 3) picks one from 0 to 2. The bonus variant
								// draws only from the upper four entries.
								res = this.DragonBubblePrefabs [Random.Range (3, 7)];
						} else {
								res = this.DragonBubblePrefabs [Random.Range (0, 3)];
						}
						break;
				case (int)BUBBLE_TYPE.ROCK:
						res = this.RockBubblePrefabs;
						break;
				case (int)BUBBLE_TYPE.ICE:
						res = this.IceBubblePrefabs;
						break;
				case (int)BUBBLE_TYPE.BREAK:
						res = this.BreakBubblePrefabs;
						break;
				case 54:
				case 55:
				case 56:
				case 57:
				case 58:
				case 59:
						// Because 54 % 6 = 0, id 54 lands on the same index as id 6, id 55 on the
						// same as id 1, and so on. Each magic id gets the same rotated slot as the
						// normal id congruent to it mod 6.
						int k = (id + this.colorWarp) % 6;
						res = this.MagicBubblePrefabs [k];
						break;
				case (int)BUBBLE_TYPE.TRANSPARENT:
						res = this.RainbowBubblePrefabs;
						break;
				case 61:
						res = this.DirectionBubblePrefabs;
						break;
				case (int)BUBBLE_TYPE.FIRE_BOMB:
						res = this.BombBubblePrefabs;
						break;
				case 63:
						res = this.PencilBubblePrefabs;
						break;
				case (int)BUBBLE_TYPE.LIGHT_BOMB:
						res = this.SkillGreenBubblePrefabs;
						break;		
				default:
						int w = (id + this.colorWarp) % 6;
						res = this.NormalBubblePrefabs [w];
						break;
				}
				return res;
		}

		public static GameObject getPrefabs (int id, int arg1)
		{
				if (BubblePrefabManager._instance != null) {
						return BubblePrefabManager._instance.GetBubbleWithID (id, arg1);
				}
				return null;
		}


}
