
/// <summary>
/// Classic board: the endless board's rules on a level from the level data. Row 0 is the top row
/// and the anchor; the rows below it are -1, -2 and so on. No rows are added and the board does
/// not sink: it follows its lowest row. Rescuing every dragon wins; running out of shots loses.
/// </summary>
public class BubbleBoardClassic : BubbleBoardEndless
{
	public override void InitBubbleBoard()
	{
		base.InitBubbleBoard();
		this.mapData = this.MapData.LoadClassicMapData()[GlobalData.currentLevel - 1];
		this._currentRowCount = 1;
		int dragons = 0;
		foreach (int[] row in this.mapData)
		{
			dragons += System.Array.FindAll(row, id => id == (int)BUBBLE_TYPE.ANIMAL).Length;
		}
		GameManager.currentInstance.DragonTarget = dragons;
	}

	protected override void UpdateLoading()
	{
		int[] row = this.mapData[this.currentLoadState];
		for (int x = 0; x < row.Length; x++)
		{
			if (row[x] != 0)
			{
				this.CreateBubbleAt(x, -this.currentLoadState, row[x]);
			}
		}
		this.currentLoadState++;
		this.isDidFinishLoading = this.currentLoadState >= this.mapData.Count;
	}

	/// <summary>A classic level has only its own rows.</summary>
	protected override void CreateBubbleRow()
	{
	}

	protected override void UpdateMovingStory()
	{
		this.UpdateMoving();
		this.HiddenBubble();
	}

	public override void UpdateWinLose()
	{
		if (GameManager.currentInstance.CurrentDragon >= GameManager.currentInstance.DragonTarget)
		{
			this._gameplayController.Win();
		}
		else if (GameManager.currentInstance.RemainBubbleShoot == 0 && !this._gameplayController.ChanceToWin())
		{
			this._gameplayController.Lose();
		}
	}
}
