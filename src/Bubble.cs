using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One bubble: on the board, loaded, waiting or in flight. Its look (ShowingPart) is child 0,
/// taken from BubblePrefabManager by ID.
/// </summary>
public class Bubble : MonoBehaviour
{
	/// <summary>Width of a grid cell; a row pitch is BUBBLE_RADIUS plus the board's reduceY.</summary>
	public const float BUBBLE_RADIUS = 0.5f;
	/// <summary>Half the size of the box in which a shot meets a board bubble.</summary>
	public const float BUBBLE_COLLIDE_RADIUS = 0.45f;
	/// <summary>Seconds between two kills, per grid step from the chain's root.</summary>
	const float KILL_RIPPLE_DELAY = 0.05f;
	/// <summary>Seconds between the sounds and scores of bubbles that drop together.</summary>
	const float DROP_SPACING = 0.05f;
	const float DROP_TIME = 0.8f;
	const float DROP_DISTANCE = 10f;
	const int KILL_SCORE = 60;
	const int DROP_SCORE = 120;
	/// <summary>Steps of one velocity a shot makes each frame: 15 x 0.02 keeps it well under a
	/// bubble's size, so the board's check once a frame cannot miss a bubble.</summary>
	const int FLY_STEPS = 15;

	/// <summary>Time left in the current run of drops; GameplayController resets dropCount when it ends.</summary>
	public static float delayDrop;
	/// <summary>How many drops the current run has spaced out so far.</summary>
	public static int dropCount;
	static float killBatchTime = -1f;

	/// <summary>Says where a position lies: 0 inside, 1 left, 2 right, 3 top, 4 bottom.</summary>
	public delegate int MotionDetectionDelegate(Vector3 position, Bubble bubble);
	public MotionDetectionDelegate MotionDelegate;

	public int ID;
	public int _positionX;
	public int _positionY;
	public List<Bubble> linkedBubble = new List<Bubble>();
	public Bubble rootDelay;
	public int dieDelayCount;
	public Bubble touchedBubble;
	public bool markedToKill;
	public bool isIceBubble;
	public bool isMoving;
	public Vector2 velocity;
	public GameObject ShowingPart;

	Coroutine moving;

	/// <summary>Puts the look of id at child 0 at once; run plays its "BubbleAppear" clip.</summary>
	public void SetBubbleColor(int id, bool run = false, int arg = 0)
	{
		this.ID = id;
		if (this.ShowingPart != null)
		{
			this.ShowingPart.transform.SetParent(null);
			Destroy(this.ShowingPart);
		}
		this.ShowingPart = Instantiate(BubblePrefabManager.getPrefabs(id, arg));
		this.ShowingPart.transform.SetParent(this.transform, false);
		this.ShowingPart.transform.SetAsFirstSibling();
		if (run)
		{
			Animator ani = this.ShowingPart.GetComponent<Animator>();
			ani.enabled = true;
			ani.Play("BubbleAppear");
		}
	}

	public IEnumerator SetColorAfterDelay(int id, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (this != null)
		{
			this.SetBubbleColor(id);
		}
	}

	/// <summary>Unlinks this bubble and its neighbours both ways; needUpdateDrop asks the board
	/// for a drop pass, since bubbles held through this one may now hang free.</summary>
	public void DisconnectBubbleEach(bool needUpdateDrop = true)
	{
		foreach (Bubble neighbor in this.linkedBubble)
		{
			if (neighbor != null)
			{
				neighbor.linkedBubble.Remove(this);
			}
		}
		this.linkedBubble.Clear();
		if (needUpdateDrop)
		{
			GameplayController.Instance._board.isNeedUpdateDrop(true);
		}
	}

	public void DisconnectBubble(bool needUpdateDrop = true)
	{
		this.DisconnectBubbleEach(needUpdateDrop);
	}

	/// <summary>Advances a shot by its velocity, bouncing off the side walls; past the top or
	/// bottom it leaves the flight.</summary>
	public void UpdateMove()
	{
		if (!this.isMoving)
		{
			return;
		}
		for (int i = 0; i < FLY_STEPS; i++)
		{
			if (!this.Step(ref this.velocity, 1f))
			{
				this.isMoving = false;
				this.StartCoroutine(this.LeaveFlight());
				return;
			}
		}
	}

	/// <summary>Moves by v * scale, turning v at a side wall; false once past the top or bottom.</summary>
	bool Step(ref Vector2 v, float scale)
	{
		Vector3 next = this.transform.position + (Vector3)(v * scale);
		int edge = this.MotionDelegate(next, this);
		if (edge == 1 || edge == 2)
		{
			v.x = edge == 1 ? Mathf.Abs(v.x) : -Mathf.Abs(v.x);
			next = this.transform.position + (Vector3)(v * scale);
		}
		this.transform.position = next;
		return edge < 3;
	}

	IEnumerator LeaveFlight()
	{
		yield return new WaitForEndOfFrame();
		GameplayController.Instance._flyingBubble.Remove(this);
		Destroy(this.gameObject);
	}

	public void moveTo(Vector3 destination, float duration, Vector3 manipulate)
	{
		this.isMoving = true;
		if (this.moving != null)
		{
			this.StopCoroutine(this.moving);
		}
		this.moving = this.StartCoroutine(this.MoveAndStop(destination, duration, manipulate));
	}

	IEnumerator MoveAndStop(Vector3 destination, float duration, Vector3 manipulate)
	{
		yield return this.GetComponent<MovingQueue>().tweenTo(destination, duration, manipulate);
		this.isMoving = false;
	}

	/// <summary>
	/// Pops the bubble after its ripple delay: its score (which also counts towards the shot's
	/// label), a pooled score text and a break effect.
	/// GameplayController.timeCount keeps the longest delay of the batch and vecCount the place of
	/// that bubble, where the shot's label shows.
	/// </summary>
	public IEnumerator Kill()
	{
		this.markedToKill = true;
		if (Time.time != killBatchTime)
		{
			killBatchTime = Time.time;
			GameplayController.timeCount = 0;
		}
		float delay = this.dieDelayCount * KILL_RIPPLE_DELAY;
		if (delay >= GameplayController.timeCount)
		{
			GameplayController.timeCount = delay;
			GameplayController.Instance.vecCount = this.transform.position;
		}
		yield return new WaitForSeconds(delay);
		AudioController.Play(this.isIceBubble ? "icebreak" : "break");
		GameManager.currentInstance.ScoreInOneShoot += KILL_SCORE;
		this.AddScore(KILL_SCORE, BubblePrefabManager._instance.ScoreList, "ScoreKill");
		Pooled(BubblePrefabManager._instance.EffBreakBubbleList, BubblePrefabManager._instance.EffBreakBubblePrefabs, this.transform.position);
		Destroy(this.gameObject);
	}

	/// <summary>Falls off the board; the drops of one run score and sound DROP_SPACING apart, and
	/// each fills the skill gauge.</summary>
	public IEnumerator Drop()
	{
		float wait = dropCount * DROP_SPACING;
		dropCount++;
		delayDrop = wait + DROP_SPACING;
		GameplayController.Instance.StartCoroutine(this.GetComponent<MovingQueue>().tweenTo(this.transform.position + new Vector3(0f, -DROP_DISTANCE, 0f), DROP_TIME, Vector3.zero));
		yield return new WaitForSeconds(wait);
		AudioController.Play("drop");
		this.AddScore(DROP_SCORE, BubblePrefabManager._instance.ScoreListDrop, "ScoreDrop");
		GameplayController.Instance.runFillAmount();
		yield return new WaitForSeconds(DROP_TIME);
		Destroy(this.gameObject);
	}

	/// <summary>Flies off the top at the end of a won level, then leaves listShootUp.</summary>
	public IEnumerator ShootUp(Vector2 shootVelocity)
	{
		this.isMoving = true;
		while (this.Step(ref shootVelocity, Time.deltaTime))
		{
			yield return null;
		}
		GameplayController.Instance.listShootUp.Remove(this);
		Destroy(this.gameObject);
	}

	void AddScore(int score, List<GameObject> pool, string clip)
	{
		GameManager.currentInstance.CurrentScore += score;
		GameObject text = Pooled(pool, BubblePrefabManager._instance.ScoreText, this.transform.position);
		text.GetComponent<TextMesh>().text = score.ToString();
		text.GetComponent<Animation>().Play(clip);
	}

	/// <summary>Takes an object back from its pool, or makes one, and shows it at a place.</summary>
	static GameObject Pooled(List<GameObject> pool, GameObject prefab, Vector3 at)
	{
		GameObject item;
		if (pool.Count > 0)
		{
			item = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		else
		{
			item = Instantiate(prefab);
		}
		item.transform.position = at;
		item.SetActive(true);
		return item;
	}
}
