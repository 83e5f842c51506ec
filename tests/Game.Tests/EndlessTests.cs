using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests : Play
{
	[Fact]
	public void StartLoadsTenRowsAndOpensPlay()
	{
		Start("GameScene", "ENDLESS_MODE");
		PlayOpen();
		Assert.Equal(100, Board.Count);
		Assert.Equal(10, Board.Select(b => b._positionY).Distinct().Count());
		Assert.Equal("l 1", TextOf("Level"));
		Assert.True(Shown("Notice"));
		NoErrors();
	}
}
