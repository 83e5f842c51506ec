using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bubble board as GameplayController drives it. Boards are components, found on the board
/// prefab with GetComponent&lt;IBubbleBoard&gt;().
/// </summary>
public abstract class IBubbleBoard : MonoBehaviour
{
	public abstract bool isDoneLoading();
	public abstract void isNeedUpdateBoard(bool checkNeed);
	public abstract void isNeedUpdateDrop(bool checkNeed);
	public abstract MapData getMapData();
	public abstract List<Bubble> getBubbleList();
	public abstract float ReduceY();
	public abstract void DelayMoving(float delay);
	public abstract void IncreaseBubbleType();
	public abstract float LowestBubbleY();
	public abstract void DropAllBubble();
	public abstract void AddFlyingBubble(Bubble root);
	public abstract int Moves();
	public abstract void InitBubbleBoard();
	public abstract int GetRandomColor();
	public abstract bool MeetAnyBubble(Vector3 pos, bool transparentCheck = false, Bubble root = null);
	public abstract void RemoveBubble(Bubble b);

	/// <summary>
	/// Takes row y as the board's lowest and places the board so that this row sits at
	/// GameplayController.botLimit.
	/// </summary>
	public virtual void LowestY(float y)
	{
		float boardY = GameplayController.botLimit - y * (Bubble.BUBBLE_RADIUS + this.ReduceY()) * GameplayController.scaleRate;
		this.transform.position = new Vector3(this.transform.position.x, boardY, this.transform.position.z);
	}

	/// <summary>
	/// Hides the bubbles that lie above the top of the play area and shows the others.
	/// </summary>
	public virtual void HiddenBubble()
	{
		foreach (Bubble b in this.getBubbleList())
		{
			b.gameObject.SetActive(b.transform.position.y < GameplayController.topWall);
		}
	}
}
