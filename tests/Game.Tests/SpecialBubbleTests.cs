/*
 * Checks each special bubble's effect when a shot hits a lone special at (4,0) on a board built by
 * BoardWith. The egg takes the shot's colour and fills its empty neighbours, the magic bubble
 * recolours its row, and an animal lets the shot pass, leaves the board and counts toward the
 * dragons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialBubbleTests : Play
{
	int shotColour, otherColour;

	/// <summary>Rows 1 and up in a colour the shot does not have; row 0 only the special at (4,0).</summary>
	void BoardWith(int special)
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		shotColour = Loaded.ID;
		// For a shot ID from 1 to 6 this is the next ID, with 6 wrapping to 1, so the rows above
		// never match the shot.
		otherColour = shotColour % 6 + 1;
		Carve(b => b._positionY >= 1 || b._positionX == 4, b => b._positionY == 0 ? special : otherColour);
	}

	[Fact]
	public void EggTakesTheShotsColourAndFillsItsEmptyNeighbours()
	{
		BoardWith(53);
		ShootAt(Cell(4, 0).transform.position + new Vector3(0.5f, 0, 0));
		Do("wait 1.5");
		Assert.Equal(shotColour, Cell(4, 0).ID);
		Assert.Equal(shotColour, Cell(3, 0).ID);
		Assert.NotNull(Cell(3, -1));
		Assert.True(Heard("egg"));
	}

	[Fact]
	public void MagicRecoloursItsRow()
	{
		BoardWith(55);
		ShootAt(Cell(4, 0).transform.position + new Vector3(0.5f, 0, 0));
		Do("wait 1.5");
		Assert.All(Board.Where(b => b._positionY == 0), b => Assert.Equal(1, b.ID));
	}

	[Fact]
	public void ShotPassesThroughAnimalsAndCountsThem()
	{
		BoardWith(50);
		var animal = Cell(4, 0);
		ShootAt(animal.transform.position);
		Do("wait 1.5");
		Assert.DoesNotContain(animal, Board);
		Assert.Equal(1, GameManager.currentInstance.CurrentDragon);
		Assert.Equal("1", Game.txtTarget.text);
		Assert.True(Heard("throught", 2));
	}
}
