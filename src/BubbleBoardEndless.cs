/*
 * Runs an endless bubble-shooter board as a Unity component. It builds a few rows of plain bubbles
 * per frame until the initial set exists, then adds a new row whenever the highest bubble falls
 * below a height while the board creeps down. Each frame, Update tests flying bubbles against
 * placed ones and snaps a hit bubble into the grid through AddFlyingBubble. That sets
 * needUpdateBoard, so the next Update runs UpdateProcessList to clear matches and bomb blasts and
 * to drop bubbles cut off from the newest row. _bubbleList, the two work lists and each bubble's
 * linkedBubble carry the board state between these steps. The game is won by reaching the score
 * target and lost by staying on the alert line until dangerTimer runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using static Help;

public class BubbleBoardEndless : IBubbleBoard
{
	/// <summary>
	/// Inverse odds for special bubbles in CreateBubbleRow: Random.Range(0, N) == 0 fires one time
	/// in N, so ice appears about 1 in 250. The checks are chained, so a later kind is only rolled
	/// when every earlier one missed.
	/// </summary>
	const int ICE_BUBBLE = 250;
	const int ANIMAL_BUBBLE = 30;
	const int TRANS_BUBBLE = 100;
	const int ROCK_BUBBLE = 250;
	const int MAGIC_BUBBLE = 150;
	const int EGG_BUBBLE = 200;
	const float BottomLimit = -1;
    /// <summary>
    /// Seconds the lowest bubble may stay on the alert line before Lose is called; dangerTimer
    /// restarts from this value whenever the warning clears.
    /// </summary>
    const float DANGER_TIME = 4f;
    /// <summary>
    /// Seconds of the faster 0.02-per-frame descent that starts when the lowest bubble is far above
    /// topLimit.
    /// </summary>
    const float PULL_DOWN_TIME = 0.15f;
    /// <summary>
    /// Requests the pass in UpdateProcessList that drops every bubble not linked to the newest row.
    /// </summary>
    public bool needUpdateDrop = false;
	/// <summary>
	/// World y of the lowest placed bubble, recomputed by UpdateBoardedBubble; it drives the
	/// collision early-outs and the warning tests.
	/// </summary>
	public float lowestBubblePos;
	/// <summary>
	/// Grid row index (_positionY) of that lowest bubble, not a world coordinate.
	/// </summary>
	public float lowestBubbleY;

	public float highestBubblePos;
	public GameObject BubblePrefabs;

	public GameplayController _gameplayController;

	/// <summary>
	/// Every bubble currently placed on the grid; grid lookups, collision and linking all scan this
	/// list.
	/// </summary>
	public List<Bubble> _bubbleList;
	/// <summary>
	/// Bubbles queued for removal; the next UpdateProcessList removes each one from _bubbleList and
	/// sends it to the kill list.
	/// </summary>
	public List<Bubble> _nextProcessList;
	/// <summary>
	/// Scratch list for flood fills in UpdateProcessList; it is cleared before and after each use.
	/// </summary>
	public List<Bubble> _connectedList;

	/// <summary>
	/// The bubble that has just landed and still has to be checked for a match or a bomb effect; it
	/// is cleared once handled.
	/// </summary>
	Bubble _lastFlyingBubble;

	/// <summary>
	/// When set, the next Update runs UpdateProcessList and then allows board movement again.
	/// </summary>
	public bool needUpdateBoard = true;
	public bool needUpdateMoving = true;

	public bool isDidFinishLoading = false;

	int bubbleCreatePerFrame = 10;

	/// <summary>
	/// Number of rows built so far during loading; compared with initBubbleRow.
	/// </summary>
	protected int currentLoadState = 0;

	public float movingDelay = 0f;
	/// <summary>
	/// Pause before UpdateMoving moves the board; clearing actions set it to
	/// GameplayController.timeCount + 2.5.
	/// </summary>
	public float delayMoving = 0f;
	/// <summary>
	/// Row index the next generated row will get; the row at _currentRowCount - 1 is the anchor for
	/// the drop check.
	/// </summary>
	protected int _currentRowCount = 0;
	/// <summary>
	/// Added to the radius to get the vertical step between rows; a negative value packs rows
	/// closer than one radius.
	/// </summary>
	public float reduceY = -0.075f;
	public MapData MapData;
	public float movingspeed = 0.05f;

	protected List<int[]> mapData;
	private int _bubbleEachRow = 10;

	/// <summary>
	/// Number of plain colours rolled for new bubbles (IDs 1 to bubbleTypes); IncreaseBubbleType
	/// caps it at 6.
	/// </summary>
	public int bubbleTypes = 3;

	int loadingRowsPerFrame = 1;
	int initBubbleRow = 10;
    public float pullDownTime = 0;
    public bool onWarning = false;
    public bool onWarningDie = false;
    public float dangerTimer = DANGER_TIME;
    /// <summary>
    /// Passed to SetBubbleColor for rows built by CreateBubbleRow.
    /// </summary>
    int arg = 0;
    /// <summary>
    /// While positive, UpdateMovingStory raises the board instead of lowering it and clears any
    /// warning.
    /// </summary>
    public float moveBackTime = 0;
    bool warningsound = false;

    public override bool isDoneLoading()
	{
		return this.isDidFinishLoading;
	}

	public override void isNeedUpdateBoard(bool checkNeed)
	{
		this.needUpdateBoard = checkNeed;
	}

    public override void isNeedUpdateDrop(bool checkNeed)
    {
        this.needUpdateDrop = checkNeed;
    }

    public override MapData getMapData()
	{
		return this.MapData;
	}

	public override List<Bubble> getBubbleList()
	{
		return this._bubbleList;
	}

	public override float ReduceY()
	{
		return this.reduceY;
	}

	public override void DelayMoving(float delay)
	{
		this.delayMoving = delay;
	}

	/// <summary>
	/// Widens the colour range by one, up to 6; CreateBubbleRow then draws from 1 to bubbleTypes.
	/// </summary>
	public override void IncreaseBubbleType()
	{
		this.bubbleTypes++;
		if(this.bubbleTypes > 6)
		{
			this.bubbleTypes = 6;
		}
	}

	public override float LowestBubbleY()
	{
		return this.lowestBubbleY;
	}

	/// <summary>
	/// Board logic runs only while the game is started and not ended, but loading continues
	/// regardless so the first rows can be built before play.
	/// </summary>
	private void Update()
	{
		if (this._gameplayController.GameStarted == true && this._gameplayController.GameEnded == false)
        {
            if (this.needUpdateBoard)
            {
                this.needUpdateBoard = false;
                this.needUpdateMoving = true;
                this.UpdateProcessList();
            }
		
			this.UpdateWinLose();
			// Equivalent to needUpdateMoving being set or a bubble being in flight; bounds and new
			// rows are refreshed only in those cases.
			if ((this.needUpdateMoving == false && this._gameplayController._flyingBubble.Count <= 0) == false)
			{
				this.UpdateBoardedBubble();
			}
			// Movement waits for loading to finish and is skipped while paused; the aim arrow is
			// told to follow the board.
			if (this.needUpdateMoving && this.isDidFinishLoading && this._gameplayController.GamePaused == false)
			{
				this.UpdateMovingStory();
				this._gameplayController.needUpdateArrowPosition = true;
			}
			
			if (this._gameplayController._flyingBubble.Count > 0)
			{
				this.UpdateFlyingBubble();
			}
		}
	
		if (this.isDidFinishLoading == false)
		{
			this.UpdateLoading();
		}
	}

	public virtual void UpdateWinLose()
	{
		if (GameManager.currentInstance.CurrentScore >= GameManager.currentInstance.ScoreTargetEndless)
		{
			this._gameplayController.Win();
		}
	}




	/// <summary>
	/// Bubbles already markedToKill stay where they are. The rest are collected first and removed
	/// afterwards, because removing from _bubbleList while enumerating it would throw.
	/// </summary>
	public override void DropAllBubble()
	{
        List<Bubble> toDrop = new List<Bubble>();
        foreach (Bubble b in this._bubbleList)
        {
            if (b.markedToKill == false)
            {
                toDrop.Add(b);
            }
        }

        if(toDrop.Count > 0)
        {
            foreach (Bubble t in toDrop)
            {
                this._bubbleList.Remove(t);
                t.DisconnectBubbleEach(false);
                this._gameplayController.AddBubbleToDropList(t);
            }
        }
	}

	void Start()
	{
		this.needUpdateBoard = true;
		this.needUpdateMoving = true;
		this._gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
	}

	/// <summary>
	/// Builds one row of _bubbleEachRow bubbles at row _currentRowCount. During loading only plain
	/// colours appear; afterwards each cell may roll a special type. A magic bubble gets one of six
	/// IDs starting at HA.
	/// </summary>
	protected virtual void CreateBubbleRow()
	{
		for (int i = 0; i < this._bubbleEachRow; i++)
		{
			int type = UnityEngine.Random.Range(0, this.bubbleTypes) + 1;
			if(this.isDidFinishLoading == true)
			{
				if(UnityEngine.Random.Range(0, ICE_BUBBLE) == 0)
				{
					type = (int)BUBBLE_TYPE.ICE;
				}
				else if(UnityEngine.Random.Range(0, TRANS_BUBBLE) == 0)
				{
					type = (int)BUBBLE_TYPE.TRANS;
				}
				else if(UnityEngine.Random.Range(0, ROCK_BUBBLE) == 0)
				{
					type = (int)BUBBLE_TYPE.ROCK;
				}
                else if (UnityEngine.Random.Range(0, EGG_BUBBLE) == 0)
                {
                    type = (int)BUBBLE_TYPE.BREAK;
                }
                else if (UnityEngine.Random.Range(0, MAGIC_BUBBLE) == 0)
                {
                    type = (int)BUBBLE_TYPE.HA + UnityEngine.Random.Range(0, 6);
                }
                else if (UnityEngine.Random.Range(0, ANIMAL_BUBBLE) == 0)
                {
                    type = (int)BUBBLE_TYPE.ANIMAL;
                }
			}
			this.CreateBubbleAt (i, this._currentRowCount, type, false, arg);
		}

		this._currentRowCount++;
	}

	/// <summary>
	/// Builds loadingRowsPerFrame rows per frame. With 1 row per frame and initBubbleRow 10, the
	/// tenth frame sets currentLoadState to 10, which is above 9, so loading ends after exactly 10
	/// rows.
	/// </summary>
	protected virtual void UpdateLoading()
	{
		int save = this.currentLoadState;

		for(int i = 0; i < this.loadingRowsPerFrame; i++)
		{
			this.CreateBubbleRow();
			this.currentLoadState = save + i + 1;
			if(this.currentLoadState > this.initBubbleRow - 1)
			{
				this.isDidFinishLoading = true;
				break;
			}
		}
	}

	/// <summary>
	/// Handles at most one landing per frame: AddFlyingBubble removes the bubble from
	/// _flyingBubble, so the loop must break before enumerating that list again. A null entry ends
	/// the scan.
	/// </summary>
	void UpdateFlyingBubble()
	{
		foreach(Bubble currentRoot in this._gameplayController._flyingBubble)
		{
			if (currentRoot == null)
			{
				break;
			}
			// A bubble more than one radius below the lowest placed bubble cannot touch anything
			// yet.
			if (currentRoot.transform.position.y < this.lowestBubblePos - Bubble.BUBBLE_RADIUS)
			{
				continue;
			}
			if (this.MeetAnyBubble(currentRoot.transform.position, true, currentRoot) == false)
			{
				continue;
			}

			this.AddFlyingBubble(currentRoot);
			break;
		}
	}

	/// <summary>
	/// Snaps a bubble that hit the board onto the nearest free grid cell, links it, and marks it
	/// for matching.
	/// </summary>
	public override void AddFlyingBubble(Bubble root)
	{
        _gameplayController._flyingBubble.Remove(root);
        root.isMoving = false;
        root.gameObject.tag = "bubble";
        root.transform.SetParent(this.transform.GetChild(0).transform, true);
        // Backtrack step: a tenth of the flight velocity.
        Vector3 velocity = root.velocity / 10.0f;

        // Row = round(localY / (radius + reduceY)) and column = round((localX - shift) / radius),
        // where shift is half a radius on shifted rows. For example, with radius 1 and reduceY
        // -0.075 the row step is 0.925, so local y 2.7 gives 2.92 and row 3. ToEven sends exact .5
        // values to the even neighbour.
        int _positionY = (int)Math.Round(root.transform.localPosition.y / (Bubble.BUBBLE_RADIUS + reduceY), MidpointRounding.ToEven);
        int _positionX = (int)Math.Round((root.transform.localPosition.x - (this.CheckLeftDisplacement(_positionY) == false ? Bubble.BUBBLE_RADIUS / 2.0f : 0)) / Bubble.BUBBLE_RADIUS, MidpointRounding.ToEven);

        // While the cell is held by a solid bubble, the landing bubble is walked back along its
        // path, reflecting off the side walls like in flight, and the cell is recomputed. TRANS
        // and ANIMAL bubbles count as empty here.
        while ( this.GetBubbleAtGrid(_positionX, _positionY, true) != null)
        {
        	root.transform.position=root.transform.position - velocity;
            if (root.transform.position.x <= GameplayController.leftWall + Bubble.BUBBLE_RADIUS / 2f)
            {
        		velocity.x = velocity.x * -1f;
                root.transform.position = new Vector3(GameplayController.leftWall + Bubble.BUBBLE_RADIUS / 2f, root.transform.position.y, root.transform.position.z);
        	}
            else if (root.transform.position.x >= GameplayController.rightWall - Bubble.BUBBLE_RADIUS / 2f)
            {
        		velocity.x = velocity.x * -1f;
                root.transform.position = new Vector3(GameplayController.rightWall - Bubble.BUBBLE_RADIUS / 2f, root.transform.position.y, root.transform.position.z);
            }
        	_positionY = (int)Math.Round(root.transform.localPosition.y / (Bubble.BUBBLE_RADIUS + reduceY), MidpointRounding.ToEven);
        	_positionX = (int)Math.Round((root.transform.localPosition.x - (this.CheckLeftDisplacement(_positionY) == false ? Bubble.BUBBLE_RADIUS / 2.0f : 0)) / Bubble.BUBBLE_RADIUS, MidpointRounding.ToEven);
        }

        float x = 0;
        float y = 0;

        x = _positionX * Bubble.BUBBLE_RADIUS;
        if (this.CheckLeftDisplacement(_positionY) == false)
        {
        	x = x + Bubble.BUBBLE_RADIUS / 2f;
        }
        y = _positionY * (Bubble.BUBBLE_RADIUS + reduceY);
        Vector3 newPos = new Vector3(x, y, -0.5f);
        root.transform.localPosition = newPos;

        root._positionX = _positionX;
        root._positionY = _positionY;
        SetBubbleLink (root);
		

		// Called again at the final spot with no root so that TRANS and ANIMAL bubbles under the
		// snapped bubble are passed through and removed.
		this.MeetAnyBubble(root.transform.position, true, null);
		if (root.ID == (int)BUBBLE_TYPE.FIRE_BOMB ||
			root.ID == (int)BUBBLE_TYPE.LIGHT_BOMB ||
			root.ID == (int)BUBBLE_TYPE.TRANSPARENT)
		{
			// A fire bomb, light bomb or transparent bubble that lands with no neighbours has
			// nothing to act on, so it is killed outright and never joins the board.
			if(root.linkedBubble.Count == 0)
			{
				this._gameplayController.AddBubbleToKillList(root);
				this.needUpdateBoard = true;
				return;
			}
		}

		// Inserted at the front so scans of _bubbleList see the newest bubble first.
		_bubbleList.Insert(0, root);

        if (root.ID != (int)BUBBLE_TYPE.FIRE_BOMB && root.ID != (int)BUBBLE_TYPE.LIGHT_BOMB)
        {
            Animator ani = root.ShowingPart.GetComponent<Animator>();
            ani.enabled = true;
            ani.Play("TouchBubble");
            SoundController.sound.DockOver();
            root.ShowingPart.transform.GetChild(4).gameObject.SetActive(true);
        }

		List<Bubble> neighbors = new List<Bubble>();
		// Depth 1 with condition 1 collects only the direct neighbours, whatever their colour.
		GetConnectedBubble(root, neighbors, 1, 1);

		// Set to false once an egg or magic neighbour is triggered. From then on _lastFlyingBubble
		// ends up null, so that shot does no colour matching. With no neighbours at all,
		// _lastFlyingBubble keeps its previous value.
		bool broken = true;
		foreach (Bubble bb in neighbors)
		{
			if(bb == null)
				continue;
			if (bb.ID == (int)BUBBLE_TYPE.BREAK && root.ID != (int)BUBBLE_TYPE.FIRE_BOMB && root.ID != (int)BUBBLE_TYPE.LIGHT_BOMB)
			{
				AudioController.Play("egg");
				StartCoroutine(ActiveBreakBubble(bb, root.ID));
				broken = false;
			}
			else if (bb.ID >= (int)BUBBLE_TYPE.HA && bb.ID < (int)BUBBLE_TYPE.HA + 6 && root.ID != (int)BUBBLE_TYPE.FIRE_BOMB && root.ID != (int)BUBBLE_TYPE.LIGHT_BOMB)
			{
				StartCoroutine(ActiveMagicBubble(bb));
				broken = false;
			}
			else if (bb.ID == (int)BUBBLE_TYPE.TRANSPARENT)
			{
				root.SetBubbleColor((int)BUBBLE_TYPE.TRANSPARENT);
			}
			else if (bb.ID < (int)BUBBLE_TYPE.TRANS)
			{
                Animator ani = bb.ShowingPart.GetComponent<Animator>();
                ani.enabled = true;
                ani.Play("TouchBubble");
                SoundController.sound.DockOver();
			}

			if (broken)
			{
				this._lastFlyingBubble = root;
			}
			else
			{
				this._lastFlyingBubble = null;
			}
		}

		neighbors.Clear();
		this.needUpdateBoard = true;
	}

	/// <summary>
	/// After the 0.4 s break animation, the egg takes the shooter's colour. Every empty cell among
	/// its six neighbours inside columns 0 to 9 is then filled with a new bubble of that colour.
	/// The diagonal columns follow the same offsets as SetBubbleLink.
	/// </summary>
	public IEnumerator ActiveBreakBubble(Bubble bubble, int color)
	{
		Animator ani = bubble.transform.GetChild(0).GetComponent<Animator>();
		ani.enabled = true;
		ani.Play("BreakBubbleAni");
		yield return new WaitForSeconds(0.4f);

		bubble.SetBubbleColor(color, true);
			int x = bubble._positionX;
			int y = bubble._positionY;
			Bubble obj = null;

			//4 adjacent bubbles
			obj = null;
			int rx = x - 1;
			int ry = y;
			obj = this.GetBubbleAtGrid(rx, ry);
			if (obj == null)
			{
				// Filled cells stay in columns 0 to 9.
				if (rx >= 0)
				{
					this.CreateBubbleAt(rx, ry, color, true);
				}
			}
			
			obj = null;
			rx = x + 1;
			ry = y;
			obj = this.GetBubbleAtGrid(rx, ry);
			if (obj == null)
			{
				if (rx < 10)
				{
					this.CreateBubbleAt(rx, ry, color, true);
				}
			} 
			
			//4 cross bubbles
			obj = null;
			rx = x - (1 - (this.CheckLeftDisplacement(y) ? 0 : 1));
			ry = y + 1;
			obj = this.GetBubbleAtGrid(rx, ry);
					if (obj == null)
					{
						// The -ry < 0 test only lets the row above be filled when its index is
						// positive.
						if (rx >= 0 && -ry < 0)
						{
							this.CreateBubbleAt(rx, ry, color, true);
						}
					}
			
			obj = null;
			rx = x + (this.CheckLeftDisplacement(y) ? 0 : 1) ;
			ry = y + 1;
			obj = this.GetBubbleAtGrid(rx, ry);
			if (obj == null)
					{
				if (rx < 10 && -ry < 0)
					{
						this.CreateBubbleAt(rx, ry, color, true);
					}
				}
			
			obj = null;
			rx = x - (1 - (this.CheckLeftDisplacement(y) ? 0 : 1));
			ry = y - 1;
			obj = this.GetBubbleAtGrid(rx, ry);
			if (obj == null)
			{
				if (rx >= 0)
				{
					this.CreateBubbleAt(rx, ry, color, true);
				}
			}
			
			obj = null;
			rx = x + (this.CheckLeftDisplacement(y) ? 0 : 1) ;
			ry = y - 1;
			obj = this.GetBubbleAtGrid(rx, ry);
			if (obj == null)
			{
				if (rx < 10)
				{
					this.CreateBubbleAt(rx, ry, color, true);
				}
			}

		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// Maps the magic bubble's offset from HA to a colour, with offset 0 becoming 6. For example
	/// HA+2 gives colour 2.
	/// </summary>
	public IEnumerator ActiveMagicBubble(Bubble bubble)
	{
		int color = bubble.ID - (int)BUBBLE_TYPE.HA;
		if (color == 0)
		{
			color = 6;
		}

		bubble.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
		bubble.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		AudioController.Play("magic");

		// Recolours every non-animal bubble in the same row, the magic bubble included. Each
		// starts after a delay of 0.1 s per column of distance, so a bubble three columns away
		// changes after 0.3 s.
		foreach (Bubble b in this._bubbleList)
		{
			if (b._positionY == bubble._positionY )
			{
                if(b.ID != (int)BUBBLE_TYPE.ANIMAL)
                {
                    this.StartCoroutine(b.SetColorAfterDelay(color, Mathf.Abs(b._positionX - bubble._positionX) * 0.1f));
                }
			}
		}
	}

	/// <summary>
	/// Depth-first walk over linkedBubble that adds each reached bubble to container once. times
	/// limits the depth: 2 reaches neighbours and their neighbours, and -1 never reaches 0, so it
	/// is unlimited. condition 0 follows only neighbours with the same ID as the current bubble;
	/// condition 1 follows any. A null entry stops that bubble's list.
	/// </summary>
	void GetConnectedBubble(Bubble bubble, List<Bubble> container, int times = -1, int condition = 0, int counter = 0)
	{
		if (times == 0)
		{
			return;
		}

		foreach(Bubble neighbor in bubble.linkedBubble)
		{
			if (neighbor == null)
			{
				break;
			}
			if (condition == 0)
			{
				if (bubble.ID != neighbor.ID)
				{
					continue;
				}
				if (container.Contains(neighbor) == true)
				{
					continue;
				}
				if (bubble.rootDelay != null)
				{
					// dieDelayCount is the Manhattan distance in grid cells from the walk's
					// rootDelay bubble. For example, root (2,3) and neighbour (4,4) give 3.
					neighbor.dieDelayCount = Mathf.Abs((bubble.rootDelay._positionX - neighbor._positionX)) + Mathf.Abs((bubble.rootDelay._positionY - neighbor._positionY));
					neighbor.rootDelay = bubble.rootDelay;
				}
				else
				{
					neighbor.dieDelayCount = 0;
					neighbor.rootDelay = neighbor;
				}
				
				container.Add(neighbor);
				this.GetConnectedBubble(neighbor, container, times - 1, condition, counter + 1);

			}
			else if (condition == 1)
			{
				if (container.Contains(neighbor) == true)
				{
					continue;
				}
				if (bubble.rootDelay != null)
				{
					neighbor.dieDelayCount = Mathf.Abs((bubble.rootDelay._positionX - neighbor._positionX)) + Mathf.Abs((bubble.rootDelay._positionY - neighbor._positionY));
					neighbor.rootDelay = bubble.rootDelay;
				}
				else
				{
					neighbor.dieDelayCount = 0;
					neighbor.rootDelay = neighbor;
				}
				
				container.Add(neighbor);
				this.GetConnectedBubble(neighbor, container, times - 1, condition, counter + 1);
			}
		}
	}

	/// <summary>
	/// Runs one board pass. It first applies the effect of the bubble that just landed, then
	/// removes everything queued in _nextProcessList, then, if requested, drops bubbles no longer
	/// linked to the newest row.
	/// </summary>
	void UpdateProcessList()
	{
		if (this._lastFlyingBubble != null)
		{
			// Plain colours: the landed bubble and its same-ID group count together, so a group of
			// three or more including the shot is queued and the board pauses.
			if (this._lastFlyingBubble.ID >= (int)BUBBLE_TYPE.BLUE && this._lastFlyingBubble.ID <= (int)BUBBLE_TYPE.GREEN)
			{
				this._connectedList.Clear();

				this._lastFlyingBubble.dieDelayCount = 0;
				this._lastFlyingBubble.rootDelay = this._lastFlyingBubble;

				this._connectedList.Add(this._lastFlyingBubble);
				this.GetConnectedBubble(this._lastFlyingBubble, this._connectedList, -1, 0, 0);

				if (this._connectedList.Count >= 3)
				{
					foreach (Bubble b in this._connectedList)
					{
						if (this._nextProcessList.Contains(b))
						{
							continue;
						}
						this._nextProcessList.Add(b);
					}
					this.delayMoving = GameplayController.timeCount + 2.5f;
				}

				this._connectedList.Clear();
				this._lastFlyingBubble = null;
			}
			else if (this._lastFlyingBubble.ID == (int)BUBBLE_TYPE.FIRE_BOMB)
			{
				AudioController.Play("firebomb");
				this._connectedList.Clear();

				this._lastFlyingBubble.dieDelayCount = 0;
				this._lastFlyingBubble.rootDelay = this._lastFlyingBubble;

				this._connectedList.Add(this._lastFlyingBubble);
				this.GetConnectedBubble(this._lastFlyingBubble, this._connectedList, 2, 1, 0);
                foreach (Bubble t in this._connectedList)
                {
					if (t.ID == (int)BUBBLE_TYPE.LIGHT_BOMB)
					{
						continue;
					}
					if(t.ID == (int)BUBBLE_TYPE.ICE)
					{
						t.isIceBubble = true;
					}
					else if(t.transform.GetChild(0).tag == "SGreen" || t.transform.GetChild(0).tag == "SBlue" || t.transform.GetChild(0).tag == "SPink"){
						GameManager.currentInstance.CurrentDragon += 1;
					}
					else if(t.transform.GetChild(0).tag == "Rainbow"){
						GameManager.currentInstance.EatRainbow += 1;
					}
					else if(t.transform.GetChild(0).tag == "Extend"){
						GameManager.currentInstance.EatExtend += 1;
					}
					else if(t.transform.GetChild(0).tag == "Pencil"){
						GameManager.currentInstance.EatPencil += 1;
					}
					else if(t.transform.GetChild(0).tag == "Bomb"){
						GameManager.currentInstance.EatBomb += 1;
					}
                    this._bubbleList.Remove(t);
                    t.DisconnectBubbleEach(false);
                    this._gameplayController.AddBubbleToKillList(t);   

				}
				this.delayMoving = GameplayController.timeCount + 2.5f;
				this._nextProcessList.Add(this._lastFlyingBubble);

				this._connectedList.Clear();
				this._lastFlyingBubble = null;
                this.needUpdateBoard = true;
                this.needUpdateDrop = true;
			}
			else if (this._lastFlyingBubble.ID == (int)BUBBLE_TYPE.LIGHT_BOMB)
			{
				AudioController.Play("lightbomb");
				this._connectedList.Clear();

				this._lastFlyingBubble.dieDelayCount = 0;
				this._lastFlyingBubble.rootDelay = this._lastFlyingBubble;

				this._connectedList.Add(this._lastFlyingBubble);
				this.GetConnectedBubble(this._lastFlyingBubble, this._connectedList, 3, 1, 0);
                foreach (Bubble t in this._connectedList)
                {
                    if (t.ID == (int)BUBBLE_TYPE.LIGHT_BOMB)
                    {
                        continue;
                    }
                    if (t.ID == (int)BUBBLE_TYPE.ICE)
					{
						t.isIceBubble = true;
					}
					else if(t.transform.GetChild(0).tag == "SGreen" || t.transform.GetChild(0).tag == "SBlue" || t.transform.GetChild(0).tag == "SPink"){
						GameManager.currentInstance.CurrentDragon ++;
						Debug.Log("Skill");
					}
					else if(t.transform.GetChild(0).tag == "Rainbow"){
						GameManager.currentInstance.EatRainbow += 1;
					}
					else if(t.transform.GetChild(0).tag == "Extend"){
						GameManager.currentInstance.EatExtend += 1;
					}
					else if(t.transform.GetChild(0).tag == "Pencil"){
						GameManager.currentInstance.EatPencil += 1;
					}
					else if(t.transform.GetChild(0).tag == "Bomb"){
						GameManager.currentInstance.EatBomb += 1;
					}
                    this._bubbleList.Remove(t);
                    t.DisconnectBubbleEach(false);

                    if (t.ID == (int)BUBBLE_TYPE.ANIMAL)
                    {
                        this._gameplayController.AddBubbleToKillList(t);
                    }
                    else
                    {
                        this._gameplayController.AddBubbleToDropList(t);
                    }				
				}

                this._bubbleList.Remove(this._lastFlyingBubble);
                this._lastFlyingBubble.DisconnectBubble(false);
                this._gameplayController.AddBubbleToKillList(this._lastFlyingBubble);

				this._connectedList.Clear();
                needUpdateDrop = true;
                this.needUpdateBoard = true;
				this._lastFlyingBubble = null;
			}
			else if (this._lastFlyingBubble.ID == (int)BUBBLE_TYPE.TRANSPARENT)
			{
                foreach (Bubble neighbor in this._lastFlyingBubble.linkedBubble)
                {
                        if (this._nextProcessList.Contains(neighbor))
                        {
                            continue;
                        }

                        this._connectedList.Clear();

                        neighbor.dieDelayCount = 0;
                        this.GetConnectedBubble(neighbor, this._connectedList, -1, 0, 0);
                        if (this._connectedList.Count >= 2)
                        {
                            foreach (Bubble b in this._connectedList)
                            {
                                if (b.ID == (int)BUBBLE_TYPE.ICE)
                                {
                                    continue;
                                }

                                if (b.ID == (int)BUBBLE_TYPE.ROCK)
                                {
                                    continue;
                                }
                                if (this._nextProcessList.Contains(b))
                                {
                                    continue;
                                }

                                this._nextProcessList.Add(b);
                            }
                            this.delayMoving = GameplayController.timeCount + 2.5f;
                        }
                }

                this._lastFlyingBubble.dieDelayCount = 0;
				this._lastFlyingBubble.rootDelay = this._lastFlyingBubble;
                this._nextProcessList.Add(this._lastFlyingBubble);
                this._lastFlyingBubble = null;
				this.needUpdateBoard = true;
			}
		}

		// The queue is copied and cleared first, so the copy is iterated while _nextProcessList
		// stays free to be refilled.
		List<Bubble> tempNextProcessList = new List<Bubble>();
		foreach (Bubble b in this._nextProcessList)
		{
			tempNextProcessList.Add(b);
		}
		this._nextProcessList.Clear();

		foreach (Bubble b in tempNextProcessList)
		{
			if (b == null)
			{
				continue;
			}
			this._nextProcessList.Remove(b);
			b.DisconnectBubble();
			this._bubbleList.Remove(b);
			this._gameplayController.AddBubbleToKillList(b);
		}

        // Any removal requests both a drop check in this same call and another board pass next
        // frame.
        if (tempNextProcessList.Count > 0)
        {
            this.needUpdateDrop = true;
            this.needUpdateBoard = true;
        }


        tempNextProcessList.Clear();
        if (this.needUpdateDrop)
        {
            this.needUpdateDrop = false;
            // Anchors are the bubbles in the newest row (_positionY == _currentRowCount - 1) plus
            // everything linked to them at any depth. If that row is empty, every bubble falls.
            List<Bubble> endRowList = new List<Bubble>();
            foreach(Bubble b in this._bubbleList)
            {
                if(b._positionY == _currentRowCount - 1 && b != null)
                {
                    endRowList.Add(b);
                }
            }
            List<Bubble> anchored = new List<Bubble>();
            foreach(Bubble b in endRowList)
            {
                anchored.Add(b);
                this.GetConnectedBubble(b, anchored, -1, 1);
            }
            
            List<Bubble> unanchored = new List<Bubble>();
            foreach(Bubble b in this._bubbleList)
            {
                if (anchored.Contains(b) == false)
                {
                    unanchored.Add(b);
                }
            }

            if(unanchored.Count > 0)
            {
                foreach (Bubble b in unanchored)
                {
                    this._bubbleList.Remove(b);
                    b.DisconnectBubble(false);
                    if(b.ID == (int)BUBBLE_TYPE.ANIMAL)
                    {
                        if (b.transform.GetChild(0).tag == "SGreen" || b.transform.GetChild(0).tag == "SPink" || b.transform.GetChild(0).tag == "SBlue")
                        {
                            GameManager.currentInstance.CurrentDragon += 1;
						}
                    }
                    this._gameplayController.AddBubbleToDropList(b);
                }
            }
            this.needUpdateMoving = true;
            this._gameplayController.needUpdateBullet = true;
        }
    }

	/// <summary>
	/// Creates a bubble at grid cell (x, y) under the board's first child and sets its colour. It
	/// adds it to _bubbleList and links it both ways with any existing neighbours. It does not
	/// check whether the cell is taken; callers do that.
	/// </summary>
	protected Bubble CreateBubbleAt(int x, int y, int color, bool run = false, int arg = 0)
	{
		GameObject bubbleObject = GameObject.Instantiate(this.BubblePrefabs, this.transform.position, this.BubblePrefabs.transform.rotation);
		bubbleObject.transform.SetParent(this.transform.GetChild(0).transform, false);

		// Shifted rows are offset right by half a radius. With isStartWithLeft true, row 0 starts
		// at x = 0 and row 1 at radius / 2.
		float x1 = x * Bubble.BUBBLE_RADIUS + ((this.CheckLeftDisplacement(y) ? 0 : 1) * Bubble.BUBBLE_RADIUS / 2f);
		float y1 = y * (Bubble.BUBBLE_RADIUS + this.reduceY);
		Vector3 newPos = new Vector3(x1, y1, -0.05f);
		bubbleObject.transform.localPosition = newPos;

		Bubble bubble = bubbleObject.GetComponent("Bubble") as Bubble;
		if (run == true)
		{
			bubble.SetBubbleColor(color, true);
		}
        else
        {
            bubble.SetBubbleColor(color, false, arg);
        }
		bubble._positionX = x;
		bubble._positionY = y;
		if (color == (int)BUBBLE_TYPE.ANIMAL)
		{
			bubble.transform.position += new Vector3(0, 0, -3);
		}
		this._bubbleList.Add(bubble);
		this.SetBubbleLink(bubble);

		return bubble;
	}

	/// <summary>
	/// True when the row's parity matches MapData.isStartWithLeft; such rows have no half-radius
	/// offset.
	/// </summary>
	bool CheckLeftDisplacement(int y)
	{
		return (y % 2 == 0) == MapData.isStartWithLeft;
	}

	/// <summary>
	/// Links the six hex neighbours: left, right, and two each in the rows above and below. On an
	/// unshifted row the diagonal columns are x-1 and x; on a shifted row they are x and x+1. For
	/// example, at x = 4 on a shifted row they are 4 and 5.
	/// </summary>
	private void SetBubbleLink(Bubble bubble)
	{
		int x = bubble._positionX;
		int y = bubble._positionY;
        int rx, ry;

		//4 adjacent bubbles
		
        rx = x - 1;
		ry = y;

        this.BubbleLinkNeighborhood(bubble, rx, ry);

        rx = x + 1;
		ry = y;

        this.BubbleLinkNeighborhood(bubble, rx, ry);

		//4 cross bubbles

        rx = x - (1 - (this.CheckLeftDisplacement(y) ? 0 : 1));
		ry = y + 1;
        this.BubbleLinkNeighborhood(bubble, rx, ry);


		rx = x + (this.CheckLeftDisplacement(y) ? 0 : 1) ;
		ry = y + 1;
        this.BubbleLinkNeighborhood(bubble, rx, ry);

		rx = x - (1 - (this.CheckLeftDisplacement(y) ? 0 : 1));
		ry = y - 1;
        this.BubbleLinkNeighborhood(bubble, rx, ry);


		rx = x + (this.CheckLeftDisplacement(y) ? 0 : 1) ;
		ry = y - 1;
        this.BubbleLinkNeighborhood(bubble, rx, ry);
	}

    /// <summary>
    /// The neighbour is always appended to the new bubble's list, but the reverse link is added
    /// only when missing, so the existing bubble never lists the new one twice.
    /// </summary>
    void BubbleLinkNeighborhood(Bubble bubble, int x, int y)
    {
        Bubble neighbor = null;
        neighbor = this.GetBubbleAtGrid(x, y);
        if (neighbor != null)
        {
            bubble.linkedBubble.Add(neighbor);
            if (neighbor.linkedBubble.Contains(bubble) == false)
            {
                neighbor.linkedBubble.Add(bubble);
            }
        }
    }


	/// <summary>
	/// Linear scan returning the first non-null bubble at the cell. With transparentSkip, TRANS and
	/// ANIMAL bubbles are ignored, so their cell reads as empty unless another bubble shares it.
	/// </summary>
	Bubble GetBubbleAtGrid(int x, int y, bool transparentSkip = false)
	{
		foreach (Bubble bubble in this._bubbleList)
		{
			if (bubble == null)
				continue;
			if (bubble._positionX == x && bubble._positionY == y)
			{

                    if (transparentSkip)
                    {
                        if (bubble.ID == (int)BUBBLE_TYPE.TRANS || bubble.ID == (int)BUBBLE_TYPE.ANIMAL)
                        {
                            continue;
                        }
                        return bubble;
                    }
                    return bubble;

			}
		}
		return null;
	}

	public override int Moves()
	{
		int moveCount = MapData.moveData[GlobalData.currentLevel];

		return moveCount;
	}

	/// <summary>
	/// Resets loading so Update rebuilds the initial rows from row state 0, loads the endless map
	/// settings and parks the board at y 4.5.
	/// </summary>
	public override void InitBubbleBoard()
	{
		this.isDidFinishLoading = false;
		this.MapData = new MapData();
		this.MapData.LoadEndlessMapData();
		this.transform.position = new Vector3(this.transform.position.x, 4.5f, this.transform.position.z);
		this.currentLoadState = 0;
	}

	/// <summary>
	/// Counts down delayMoving, then moves the board by movingspeed per call toward a target height
	/// and snaps to it once within one step, clearing needUpdateMoving. For example, from y 3.0 to
	/// target 2 at 0.05 it takes 20 calls.
	/// </summary>
	public void UpdateMoving()
	{
		if (this.delayMoving > 0)
		{
			this.delayMoving -= Time.deltaTime;
		}
		else
		{
			float TargetPosY;
			// When the rows span more than the play area, the target aligns the lowest row with
			// botLimit; otherwise fixed heights are used.
			if (-this.lowestBubbleY * Bubble.BUBBLE_RADIUS * GameplayController.scaleRate >= GameplayController.topLimit - GameplayController.botLimit)
			{
				TargetPosY = -this.lowestBubbleY * (Bubble.BUBBLE_RADIUS + this.reduceY) * GameplayController.scaleRate + GameplayController.botLimit;
			}
			else if(this.lowestBubbleY > -5)
			{
				TargetPosY = 2;
			}
			else
			{
				TargetPosY = GameplayController.topLimit;
			}
			float distance = this.transform.position.y - TargetPosY;
			if (Mathf.Abs(distance) > this.movingspeed)
			{
				float changeValetocity = distance > 0 ? -this.movingspeed : this.movingspeed;
				this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + changeValetocity, this.transform.position.z);
			}
			else
			{
				this.transform.position = new Vector3(this.transform.position.x, TargetPosY, this.transform.position.z);
				this.needUpdateMoving = false;
			}
        }

    }

	/// <summary>
	/// Scrolls the board down each frame and runs the danger logic. Priority is move-back, then
	/// pull-down, then normal creep or the warning-line countdown. Steps are fixed per call, while
	/// the timers use Time.deltaTime.
	/// </summary>
	protected virtual void UpdateMovingStory()
	{
		if (HelpGame.isHelping == true)
		{
			return;
		}

        // onWarningLine: the lowest bubble is within half a radius above the alert line. dangered:
        // within two radii, which only switches the dog animation.
        bool onWarningLine = this.lowestBubblePos < this._gameplayController.AlertLine.transform.position.y + Bubble.BUBBLE_RADIUS / 2f;
		bool dangered = this.lowestBubblePos < this._gameplayController.AlertLine.transform.position.y + (Bubble.BUBBLE_RADIUS * 2f);
		float currentYPos = this.transform.position.y;

        if (this.moveBackTime > 0)
        {
            currentYPos += 0.01f;
            moveBackTime -= Time.deltaTime;
            if (this.onWarning == true)
            {
                this.onWarning = false;
                this.dangerTimer = DANGER_TIME;
                this.warningsound = false;
            }
        }
        else if (this.pullDownTime > 0)
        {
            pullDownTime -= Time.deltaTime;
            currentYPos -= 0.02f;
        }
        else if (onWarningLine == false)
        {
			// A board whose lowest bubble sits more than four radii above topLimit gets a short
			// faster pull-down.
			if(this.lowestBubblePos - 4*Bubble.BUBBLE_RADIUS > GameplayController.topLimit)
			{
               	this.pullDownTime = PULL_DOWN_TIME;
			}

			// Creep slows tenfold, to 0.001 per frame, once the lowest bubble minus one radius is
			// below y 1.
			float addYPos = this.lowestBubblePos - 1 * Bubble.BUBBLE_RADIUS < 1 ? 0.001f : 0.01f;

			currentYPos -= addYPos;

			if (this.onWarning == true)
			{
				this.warningsound = false;
				this.onWarning = false;
				this.dangerTimer = DANGER_TIME;
				Animator ani = this._gameplayController.DragonPosition.GetComponent<Animator>();
				ani.Play("DogNormal");
			}
			if (dangered && this.onWarningDie == false)
			{
				this.onWarningDie = true;
				Animator ani = this._gameplayController.DragonPosition.GetComponent<Animator>();
				ani.Play("DogSad");
			}
			else if (dangered == false && this.onWarningDie == true)
			{
				this.onWarningDie = false;
				Animator ani = this._gameplayController.DragonPosition.GetComponent<Animator>();
				ani.Play("DogNormal");
			}
		}
		else
		{
			//On WarningLine
			if (warningsound == false)
			{
				SoundController.sound.WarningSound();
				warningsound = true;
			}
			this.dangerTimer -= Time.deltaTime;
			Debug.Log(this.dangerTimer);
			float addYPos = this.lowestBubblePos - 1 * Bubble.BUBBLE_RADIUS < 1 ? 0.001f : 0.01f;
			currentYPos -= addYPos;
			// With DANGER_TIME 4, the player loses after about four seconds spent continuously on
			// the warning line. Leaving the line, or a move-back, restarts the timer at 4.
			if (this.dangerTimer <= 0)
			{
				this._gameplayController.Lose();
			}

			if (this.onWarning == false)
			{
				this.onWarning = true;
			}
		}

	    this.transform.position = new Vector3(this.transform.position.x, currentYPos, this.transform.position.z);
	}


	/// <summary>
	/// Recomputes the lowest and highest world y and the lowest row index from all bubbles,
	/// starting from sentinels 5 and botWall. It then adds a row on top whenever the highest bubble
	/// has fallen below y 5.
	/// </summary>
	void UpdateBoardedBubble()
	{
		this.lowestBubblePos = 5f;
		this.highestBubblePos = GameplayController.botWall;
		this.lowestBubbleY = 0;
		foreach (Bubble bubble in this._bubbleList)
		{
			if (bubble == null)
			{
				continue;
			}
			if (bubble.transform.position.y < this.lowestBubblePos)
			{
				this.lowestBubblePos = bubble.transform.position.y;
				this.lowestBubbleY = bubble._positionY;
			}
			if (bubble.transform.position.y > this.highestBubblePos)
			{
				this.highestBubblePos = bubble.transform.position.y;
			}
		}
		GameplayController.Instance.LowestBubblePos = this.lowestBubblePos;
		if (this.highestBubblePos < 5f)
		{
			this.CreateBubbleRow();
		}
	}

	/// <summary>
	/// Samples random bubbles up to 51 times until one has an ID from 1 to 6, so a shot matches a
	/// colour on the board. It falls back to 1 when the board is empty or no sample qualifies.
	/// </summary>
	public override int GetRandomColor()
	{
		int color = -1;
		if (this._bubbleList.Count > 0)
		{
			int tries = 0;
			while ((color <= 0 || color >= 7) && tries <= 50)
			{
				// Range's upper bound is exclusive, so indices run from 0 to Count-1.
				int index = UnityEngine.Random.Range(0, this._bubbleList.Count);
                color = this._bubbleList[index].ID;
				tries++;
			}
			if (color <= 0 || color >= 7)
			{
				color = 1;
			}
		}
		else
		{
			color = 1;
		}
		return color;
	}

	/// <summary>
	/// Starts the kill animation at once and queues the bubble so the next board pass removes it
	/// from _bubbleList and runs the drop check.
	/// </summary>
	public void TransKill(Bubble bubble)
	{
        this._nextProcessList.Add(bubble);
		bubble.DisconnectBubble();
		this.StartCoroutine(bubble.Kill());
		this.needUpdateDrop = true;
	}

	/// <summary>
	/// Tests whether pos overlaps a placed bubble using a box of the collide radius, with reduceY
	/// added vertically. A hit records the bubble as the root's touchedBubble and as pencilBubble.
	/// With transparentCheck, overlapped TRANS and ANIMAL bubbles are counted, killed and passed
	/// through instead of stopping the shot.
	/// </summary>
	public override bool MeetAnyBubble(Vector3 pos, bool transparentCheck = false, Bubble root = null)
	{
		List<Bubble> transBubbles = new List<Bubble>();
		// Nothing can be hit below the lowest bubble minus one collide step.
		if (pos.y < this.lowestBubblePos - (Bubble.BUBBLE_COLLIDE_RADIUS + this.reduceY))
		{

            return false;

        }

        bool metBubble = false;
        foreach (Bubble bubble in this._bubbleList)
		{
			if (bubble == null) continue;

			Vector3 position = bubble.transform.position;
            if (Mathf.Abs(position.y - pos.y) < Bubble.BUBBLE_COLLIDE_RADIUS + this.reduceY)
            {
                if (!(Mathf.Abs(position.x - pos.x) < Bubble.BUBBLE_COLLIDE_RADIUS))
                {

                }
                else
                {
                    
                    if (transparentCheck)
                    {
                        if (bubble.ID == (int)BUBBLE_TYPE.TRANS || bubble.ID == (int)BUBBLE_TYPE.ANIMAL)
                        {
                            AudioController.Play("throught");
                            if (this._nextProcessList.Contains(bubble) == false)
                            {
                                if (bubble.transform.GetChild(0).tag == "SGreen" || bubble.transform.GetChild(0).tag == "SBlue" || bubble.transform.GetChild(0).tag == "SPink")
                                {
                                    GameManager.currentInstance.CurrentDragon++;
                                }
                                else if (bubble.transform.GetChild(0).tag == "Rainbow")
                                {
                                    GameManager.currentInstance.EatRainbow++;
                                }
                                else if (bubble.transform.GetChild(0).tag == "Extend")
                                {
                                    GameManager.currentInstance.EatExtend++;
                                }
                                else if (bubble.transform.GetChild(0).tag == "Pencil")
                                {
                                    GameManager.currentInstance.EatPencil++;
                                }
                                else if (bubble.transform.GetChild(0).tag == "Bomb")
                                {
                                    GameManager.currentInstance.EatBomb++;
                                }
                                transBubbles.Add(bubble);
                                this.TransKill(bubble);
                            }
                            continue;
                        }

                        if (root != null)
                        {
                            root.touchedBubble = bubble;
                        }
						_gameplayController.pencilBubble = bubble;

                        metBubble = true;
                        break;

                    }
                    if (root != null)
                    {
                        root.touchedBubble = bubble;
                    }
					_gameplayController.pencilBubble = bubble;
                    return true;
                }
			}
		}

		// Passed-through bubbles are removed only after the loop, since removing during the
		// foreach would throw.
		foreach (Bubble bubble in transBubbles)
		{
			this._bubbleList.Remove(bubble);
		}

		return metBubble;
	}

	public override void RemoveBubble(Bubble b)
	{
		this._bubbleList.Remove(b);
	}
}
