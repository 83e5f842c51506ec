/*
 * Exercises endless mode from its opening through one round. It covers the start building a
 * ten-row board, a shot snapping to the grid, matching and dropping, bounces off the walls, swaps,
 * and shots cancelled by the release point. It also covers the board sinking and growing rows
 * above, a loss after lingering on the warning line, and a win that raises the next level's target
 * and bubble types.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests : Play
{
	[Fact]
	public void StartLoadsTenRowsAndOpensPlay()
	{
		Start("GameScene", "ENDLESS_MODE");
		Until(() => Shown("End"));
		PlayOpen();
		Assert.False(Shown("Began"));
		Assert.True(Scene.FlashLight[8].activeSelf);
		Assert.Equal(100, Board.Count);
		Assert.Equal(10, Board.Select(b => b._positionY).Distinct().Count());
		Assert.Equal("l 1", TextOf("Level"));
		Assert.True(Shown("Notice"));
		NoErrors();
	}

	[Fact]
	public void ShotSnapsToGridMatchesThreeAndDropsWhatHangsFree()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		// Row 1 keeps (1,1) to (4,1) in the shot's colour; (3,0) hangs from (2,1) and (3,1) alone.
		Carve(b => b._positionY >= 2 || b._positionY == 1 && b._positionX >= 1 && b._positionX <= 4 || b._positionY == 0 && b._positionX == 3,
			b => b._positionY == 1 ? Loaded.ID : b._positionY == 0 ? Loaded.ID % 6 + 1 : (Loaded.ID + 1) % 6 + 1);
		// Kept because Loaded moves on after the shot. With a loaded ID of 5, row 1 is 5, (3,0) is
		// 6 and rows 2 and up are 1, so only row 1 matches the shot.
		var shot = Loaded;
		var hanging = Cell(3, 0);
		// Aims half a unit to the right of (4,1), so the shot settles in the free cell (5,1).
		ShootAt(Cell(4, 1).transform.position + new Vector3(0.5f, 0, 0));
		Do("wait 2.5");
		Assert.Equal((5, 1), (shot._positionX, shot._positionY));
		// In board space, (5,1) lies 5.5 radii across and one radius plus ReduceY up.
		Assert.Equal(5.5f * Bubble.BUBBLE_RADIUS, shot.transform.localPosition.x, 3);
		Assert.Equal(Bubble.BUBBLE_RADIUS + Game._board.ReduceY(), shot.transform.localPosition.y, 3);
		Assert.Null(Cell(3, 1));
		Assert.DoesNotContain(hanging, Board);
		// Five matched bubbles at 60 each plus the dropped (3,0) at 120 gives 300 + 120 = 420.
		Assert.Equal(5 * 60 + 120, GameManager.currentInstance.CurrentScore);
		Assert.True(Heard("fatastic"));
		Assert.Null(Find("Fantastic(Clone)"));
		Assert.True(Game.imaSkillOn.fillAmount > 0);
		NoErrors();
	}
}

public class EndlessRoundTests : Play
{
	[Fact]
	public void ShotBouncesOffTheSideWall()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		var shot = Loaded;
		// Aims far to the left, so the first leg of the flight runs leftward into the wall.
		ShootAt(new Vector3(-2.6f, -1.8f, 0));
		Assert.True(shot.velocity.x < 0);
		// Waits up to 1.5 seconds for the horizontal velocity to flip sign.
		for (int i = 0; i < 30 && shot.velocity.x < 0; i++) Do("wait 0.05");
		Assert.True(shot.velocity.x > 0);
		Assert.True(shot.transform.position.x >= GameplayController.leftWall);
	}

	[Fact]
	public void SwapAreaExchangesLoadedAndWaiting()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		var loaded = Loaded;
		// A tap at this spot hits the swap area.
		Do("tap -1.3 -3.6", "wait 0.5");
		Assert.NotSame(loaded, Loaded);
		Assert.Equal(Game.LoadedPosition.position, Loaded.transform.position);
		Assert.Equal(Game.WaitingPosition.position, loaded.transform.position);
	}

	[Fact]
	public void TouchReleasedOutsideTheAimAreaCancelsTheShot()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		EngineHost.Touch(new Vector2(0, 3), TouchPhase.Began);
		Do("wait 0.05");
		// A release at this point, outside the aim area, must fire nothing; a press and release at
		// the same point in the aim area then fires one shot.
		EngineHost.Touch(new Vector2(2, -3.9f), TouchPhase.Ended);
		Do("wait 0.5");
		Assert.Empty(Game._flyingBubble);
		Assert.NotNull(Loaded);
		EngineHost.Touch(new Vector2(0, 3), TouchPhase.Began);
		Do("wait 0.05");
		EngineHost.Touch(new Vector2(0, 3), TouchPhase.Ended);
		Do("wait 0.05");
		Assert.Single(Game._flyingBubble);
	}

	[Fact]
	public void SinksAndAddsRowsAboveAsItGoes()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		float y = Game._board.transform.position.y;
		Do("wait 10");
		Assert.True(Game._board.transform.position.y < y);
		Assert.Contains(Board, b => b._positionY >= 10);
	}

	[Fact]
	public void FourSecondsOnTheWarningLineLose()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		var board = Game._board.transform;
		// Parks the board 0.3 above the alert line: 3.5 seconds there is not enough to lose, but
		// 6.5 seconds is.
		board.position = new Vector3(board.position.x, Game.AlertLine.transform.position.y + 0.3f, board.position.z);
		Do("wait 3.5");
		Assert.False(Game.GameEnded);
		Assert.True(Heard("warning"));
		Assert.Equal("DogSad", Game.DragonPosition.GetComponent<Animator>().lastPlayed);
		Do("wait 3");
		Assert.True(Game.GameEnded);
		Assert.True(Shown("PlayOnCoins"));
		Assert.False(Shown("PlayOn"));
	}

	[Fact]
	public void ReachingTheScoreTargetWinsCoinsHighScoreAndNextLevel()
	{
		Start("GameScene", "ENDLESS_MODE", 3, ("Money", 1000));
		PlayOpen();
		// One point under SCORE_EACH_LEVEL keeps the game going; the exact value ends it.
		GameManager.currentInstance.CurrentScore = GameManager.SCORE_EACH_LEVEL - 1;
		Do("wait 0.5");
		Assert.False(Game.GameEnded);
		GameManager.currentInstance.CurrentScore = GameManager.SCORE_EACH_LEVEL;
		Do("wait 2");
		Assert.True(Shown("WinPopup"));
		Assert.Equal(1100, PlayerPrefs.GetInt("Money"));
		Assert.Equal(40000, PlayerPrefs.GetInt("ENDLESS_MODE"));
		Do("click Next", "wait 4");
		Assert.False(Game.GameEnded);
		Assert.Equal("l 4", TextOf("Level"));
		Assert.Equal(80000, GameManager.currentInstance.ScoreTargetEndless);
		Assert.Equal(4, ((BubbleBoardEndless)Game._board).bubbleTypes);
		NoErrors();
	}
}
