/*
 * Checks that animation clips and their events show up in game state: the intro's dragon clip and
 * flash lights, the touch clip on a bubble a shot brushes past, score and break effects coming
 * back inactive to the prefab pools, and the star effect once the level's score target is reached.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AnimationEventTests : Play
{
	[Fact]
	public void ClipEventsPoolHideDestroyMoveAndChoose()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		Assert.Equal("DogNormal", Game.DragonPosition.GetComponent<Animator>().lastPlayed);
		Assert.False(Scene.FlashLight[7].activeSelf);
		Assert.True(Scene.FlashLight[8].activeSelf);

		int colour = Loaded.ID;
		// Keeps rows 1 and up plus (3..5,0). (4,0) and (5,0) take the loaded ID and every other
		// kept bubble takes the next ID, so the shot aimed between (3,0) and (4,0) only brushes
		// (3,0).
		Carve(b => b._positionY >= 1 || b._positionX >= 3 && b._positionX <= 5, b => b._positionY == 0 && b._positionX > 3 ? colour : colour % 6 + 1);
		var touched = Cell(3, 0).ShowingPart.GetComponent<Animator>();
		ShootAt((Cell(3, 0).transform.position + Cell(4, 0).transform.position) / 2 + new Vector3(0, -0.4f, 0));
		Do("wait 0.6");
		Assert.Equal("TouchBubble", touched.lastPlayed);
		Assert.False(touched.enabled);
		Do("wait 2");
		var pools = BubblePrefabManager._instance;
		Assert.Equal(3, pools.ScoreList.Count);
		Assert.All(pools.ScoreList, t => Assert.False(t.activeSelf));
		Assert.Equal(3, pools.EffBreakBubbleList.Count);

		GameManager.currentInstance.CurrentScore = GameManager.SCORE_EACH_LEVEL;
		Do("wait 2");
		var stars = Find("CoinEffect").transform;
		Assert.True(stars.gameObject.activeInHierarchy);
		Assert.NotEqual(Vector3.zero, stars.GetChild(1).localPosition);
	}
}
