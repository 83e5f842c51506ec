/*
 * Runs one round of a bubble-shooting game in Unity. It builds the board for the chosen mode,
 * plays an intro in which the board scrolls and popups appear, then each frame handles Escape,
 * reloading, flying bubbles, touch aiming, boosters and the HUD. StartGame must run first. Update
 * then waits for the board to report it has loaded, runs StartTheGamePhase1 (board scroll) and
 * StartTheGamePhase2 (popups, enabling input); runNextPhase can cut phase 1 short. Much of the
 * state is shared between methods: the loaded/waiting bubble pair, the _flyingBubble list, the
 * GameStarted/GameEnded/GamePaused flags, and KillList/DropList, which Update flushes through
 * ExecuteBubbleList. Win and Lose end the round and start coroutines that save stars, scores and
 * coins to PlayerPrefs and show the result popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Awake stores the latest instance in the static Instance, and other classes reach the controller
/// through it, so one active controller per scene is assumed.
/// </summary>
public class GameplayController : MonoBehaviour
{
    /// <summary>
    /// ShootBubble sets shootDelay to this value after a shot, and Update subtracts Time.deltaTime
    /// every gameplay frame. A new shot is refused while shootDelay is still above zero.
    /// </summary>
    private const float SHOOT_DELAY_TIME = 0.5f;     // each float shoot needs at least this time
    /// <summary>
    /// ExecuteBubbleList passes this to _board.DelayMoving whenever it flushes the kill and drop
    /// lists.
    /// </summary>
    public const float DROP_DELAY_TIME = 0.4f;        // each time drop needs at least this delay (too ensure play sound effect with minimum interval)

    /// <summary>
    /// Used by tweenTo, which hands the tween to this component's own tweenTo.
    /// </summary>
    private MovingQueue movingQueue;

    public GameObject BubbleHolderPrefabs;
    public GameObject ModeClassicPrefabs;
    public GameObject ModeEndlessPrefabs;

    public Transform BoardAttachPoint;

    /// <summary>
    /// GameStarted turns true near the end of StartTheGamePhase2, and Update's gameplay branch
    /// needs it. GameEnded is set by Win and Lose and cleared again by play-on. GamePaused is set
    /// when a shop opens and also stops the gameplay branch.
    /// </summary>
    public bool GameStarted = false;
    public bool GameEnded = false;
    public bool GamePaused = false;
    /// <summary>
    /// True while the SwappingBubble coroutine runs. It blocks a second swap and a shot, and it
    /// stops UpdateArrow from pinning the loaded bubble mid-tween.
    /// </summary>
    public bool swappingBubble = false;
    public bool needUpdateHUD = false;
    /// <summary>
    /// Cleared only in the level-1 classic branch of CreateBubbleShoot, so that special first color
    /// is applied once per controller.
    /// </summary>
    private bool firstTime = true;
    public bool isWarning = false;
    /// <summary>
    /// Set when a booster or pencil opens the shop. Update then sends Escape to the shop-closing
    /// branch instead of toggling pause.
    /// </summary>
    public bool isShoping = false;
    public float LowestBubblePos;

    public static GameplayController Instance;

    private Vector3 LastMousePosition;

    #region boundary
    /// <summary>
    /// World-space walls that onBubbleMove compares against to report which edge a flying bubble
    /// has passed.
    /// </summary>
    public static float leftWall = -2.7f;                       /*x param (horizontal)*/
    public static float rightWall = 2.7f;                       /*x param (horizontal)*/
    public static float topWall = 10.56f;                       /*y param (verticle)*/
    public static float botWall = -4f;                          /*y param (verticle)*/
    /// <summary>
    /// botLimit is the target height for the lowest bubble row when the intro scroll ends. topLimit
    /// is subtracted from that target in StartTheGamePhase1 to size the scroll time.
    /// </summary>
    public static float botLimit = 0.55f;                       /*y minimum move limit for board*/
    public static float topLimit = 3.76f;                       /*y maximum move limit for board*/
    /// <summary>
    /// Multiplies the row step when StartTheGamePhase1 converts a row index into a board height.
    /// </summary>
    public static float scaleRate = 1.0f;//display size ratio
    #endregion

    public Collider2D swapBubbleCol;
    /// <summary>
    /// TouchBegan, TouchMoved and TouchEnded test this collider with Physics2D.OverlapPoint. Aiming
    /// starts here, and a shot fires only if the release also lands inside it.
    /// </summary>
    public Collider2D touchableCol; // the area that player can draw a line

    #region arrow
    public ArrowController _shootArrow;
    /// <summary>
    /// _displayingArrow toggles the aim highlight each frame in UpdateArrow. _usingArrow marks an
    /// aim that began in the touch area. _arrowUpgrade is set by the extend-arrow booster, passed
    /// to _shootArrow.UpdateArrow, and reset to false in StartTheGamePhase2.
    /// </summary>
    public bool _displayingArrow = false;
    public bool _usingArrow = false;
    public bool _arrowUpgrade = false;

    private bool canShowArrow = false;

    /// <summary>
    /// Set on touch begin and move, and consumed by UpdateArrow, so the dotted path is rebuilt at
    /// most once per frame.
    /// </summary>
    public bool needUpdateArrowPosition = false;
    #endregion

    /// <summary>
    /// Bubbles in flight. Update calls UpdateMove on each one every gameplay frame. ShootBubble
    /// adds to the list, Win hides its bubbles, and ProcessWinClassic refunds and clears them.
    /// </summary>
    public List<Bubble> _flyingBubble;

    public Transform BubbleAttachPoint;
    /// <summary>
    /// The next bubble to shoot, shown at LoadedPosition at scale 0.68. It is null from the moment
    /// ShootBubble hands it to _flyingBubble until Update reloads.
    /// </summary>
    private Bubble _loadedBubble;
    /// <summary>
    /// The bubble queued behind the loaded one, shown at WaitingPosition at scale 0.45. It stays
    /// null when no shots remain or the board offers no color.
    /// </summary>
    private Bubble _waitingBubble;

    /// <summary>
    /// Divisor for the unit direction vector in ShootBubble and ProcessWinClassic, so a larger
    /// value gives a smaller velocity.
    /// </summary>
    public int _flyingSpeed;

    private float shootDelay;
    /// <summary>
    /// Gate for every Power call. It is false during the intro, while a rainbow or bomb
    /// transformation animates, and after Win.
    /// </summary>
    public bool _canPower = false;

    public bool _usingBoom = false;

    public bool _usingPencil = false;
    /// <summary>
    /// Bubbles collected while dragging the finger skill, at most six and no duplicates. TouchEnded
    /// drops them and clears the list.
    /// </summary>
    public List<Bubble> pinkSkillBubble = new List<Bubble>();
    /// <summary>
    /// ProcessWinClassic adds each bubble it launches here and waits until the list is empty before
    /// it shows the win sequence.
    /// </summary>
    public List<Bubble> listShootUp = new List<Bubble>();
    public bool _usingFinger = false;
    public bool _movingFinger = false;
    public Collider2D pencilCol;

    /// <summary>
    /// Requests a recolor of the loaded and waiting bubbles against the colors still on the board.
    /// UpdateBulletBubbles clears it once it has run on a non-empty board.
    /// </summary>
    public bool needUpdateBullet = false;

    public Transform LoadedPosition;
    public Transform WaitingPosition;
    public IBubbleBoard _board;
    public GameObject DragonPosition;
    public GameObject DogWin;

    /// <summary>
    /// The first load snaps the bubble into LoadedPosition. Every later load tweens it there over
    /// 0.25 s.
    /// </summary>
    private bool isFirstBall = false;
    private GameObject pencil;

    public TextMesh txtBubble;
    public TextMesh txtTarget;
    public Text txtCurScore;
    public Text txtHiScore;
    public Text txtLevel;
    public Text txt_levelPopWin;
    public Text txt_levelPopLose;
    public GameObject Notice;
    public Image imaSkillOff;
    public Image imaSkillOn;
    public GameObject imaFinger;

    public GameObject ArrowMove;
    public GameObject CanMove;
    public GameObject AlertLine;
    public GameObject House;

    /// <summary>
    /// Index into arrLightBubble chosen by UpdateLightBubble.
    /// </summary>
    private int lightSlot;

    public Image imgLoadVid;

    /// <summary>
    /// Set by Update once the board reports it has loaded, so phase 1 is started only once.
    /// </summary>
    public bool allLoadingDone = false;
    private float LowBubblePos;
    private float camMoveTime = 0.0f;
    /// <summary>
    /// Marks the intro scroll as finished or skipped. Both the end of phase 1 and the skip branch
    /// in Update set it, so phase 2 is not started twice.
    /// </summary>
    private bool startGamePhase1Ended = false;
    /// <summary>
    /// Target board height for the intro scroll, computed in phase 1 and reused by phase 2 to
    /// finish the same move.
    /// </summary>
    private float botDest = 0f;
    /// <summary>
    /// Latch so the sad animation plays only once, when fewer than eight stored shots remain.
    /// </summary>
    public bool isDogSad = false;
    /// <summary>
    /// When this is true while phase 1 is still running, Update stops this component's coroutines
    /// and starts phase 2 with runFast.
    /// </summary>
    public bool runNextPhase = false;
    /// <summary>
    /// Read by ShowScoreInOneShoot: timeCount is the wait before the praise label, and vecCount
    /// gives the label's x and y.
    /// </summary>
    public static float timeCount = 0;
    public Vector3 vecCount;

    /// <summary>
    /// Level-1 tutorial progress. ShowRuled is set once the first rule overlay is dismissed and
    /// ShowRuled2 once the second is, and TouchEnded uses both to decide which overlay to show
    /// next.
    /// </summary>
    private bool ShowRuled = false;
    private bool ShowRuled2 = false;

    #region pencil
    /// <summary>
    /// pencilBubble is the board bubble under the pencil or finger and is read right after
    /// MeetAnyBubble returns true. isMeet marks a valid color target. delayPencil holds the largest
    /// recolor delay computed in TouchEnded.
    /// </summary>
    public Bubble pencilBubble;
    public bool isMeet = false;
    public float delayPencil = 0f;
    #endregion

    /// <summary>
    /// Latch so the five-shots warning fires once. Win and Lose set it to suppress the warning, and
    /// play-on clears it.
    /// </summary>
    public bool showed = false;

    private int Score = 0;
    /// <summary>
    /// Shots shown on the HUD: the stored count plus one for each of the loaded and waiting bubbles
    /// that exist.
    /// </summary>
    private int remainShots = 0;

    #region Watch video
    /// <summary>
    /// If this is true when the video countdown in ProcessLoseEndless ends, the coroutine stops
    /// without showing the lose popup.
    /// </summary>
    public bool isVideo = false;
    #endregion

    /// <summary>
    /// Coins awarded by ProcessWinClassic from the star count.
    /// </summary>
    private int money = 0;

    /// <summary>
    /// Skill-meter fill still waiting to be animated. runFillAmount adds to it, and fillamout
    /// drains it into imaSkillOn.
    /// </summary>
    public float bubbleDrop = 0f;
    public bool checkRunDrop = false;

    /// <summary>
    /// Bubbles queued to be killed or dropped. The Add methods keep any bubble out of both lists at
    /// once, and Update flushes them in the same frame.
    /// </summary>
    public List<Bubble> KillList = new List<Bubble>();
    public List<Bubble> DropList = new List<Bubble>();

    /// <summary>
    /// Returns the screen diagonal in inches: pixel diagonal divided by dpi, with 96 assumed when
    /// dpi is reported as 0. Example: 1920x1080 at 96 dpi gives about 2203 / 96 ≈ 22.9 inches, and
    /// at 400 dpi about 5.5 inches.
    /// </summary>
    public float GetScreenSize()
    {
        float dpi = Screen.dpi;

        // Workaround for PC platforms
        if (0 == dpi)
        {
            dpi = 96; // Suppose a common 96dpi screen
        }

        float inches = new Vector2(Screen.width, Screen.height).magnitude / dpi;
        return inches;
    }

    /// <summary>
    /// A diagonal of 6 inches or more counts as a tablet, so the 5.5-inch example above is a phone.
    /// </summary>
    public bool IsTablet()
    {
        return (GetScreenSize() >= 6.0);
    }

    public bool IsPhone()
    {
        return !IsTablet();
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets up the round, but gameplay does not start here. It picks the board prefab by mode,
    /// seeds shots and scores, shows the level label and saved coins, and picks a random skill.
    /// GameStarted stays false so that Update runs its loading branch next. Classic takes its shot
    /// count from the board's Moves. Endless seeds 1000 shots, which CreateBubbleShoot never
    /// decrements in that mode, and hides the shot counter.
    /// </summary>
    public void StartGame()
    {        
        // D2 pads the level to two digits, so level 7 is logged as "07".
        VGLib.vgLib.LogScreen((GlobalData.gameMode + "-Level " + GlobalData.currentLevel.ToString("D2")));
        VGLib.vgLib.ShowBanner();
        // Refreshes the five booster counters before the board exists, because NumberOfPower only
        // reads SupportBubbleController.
        NumberOfPower();        

        // Created before GameManager.currentInstance is read below; the constructor makes it current.
        new GameManager();

        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
        {
            House.SetActive(true);
            GameObject bubleBoard = GameObject.Instantiate(ModeClassicPrefabs);
            bubleBoard.transform.SetParent(BoardAttachPoint, false);
            _board = bubleBoard.GetComponent<IBubbleBoard>();
            _board.InitBubbleBoard();
            GameManager.currentInstance.RemainBubbleShoot = _board.Moves();
            GameManager.currentInstance.CurrentScore = 0;
            GameManager.currentInstance.ScoreInOneShoot = 0;
        }
        else if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE)
        {
            GameObject bubleBoard = GameObject.Instantiate(ModeEndlessPrefabs);
            bubleBoard.transform.SetParent(BoardAttachPoint, false);
            _board = bubleBoard.GetComponent<IBubbleBoard>();
            _board.InitBubbleBoard();
            AlertLine.SetActive(true);
            GameManager.currentInstance.RemainBubbleShoot = 1000;
            GameManager.currentInstance.CurrentScore = 0;
            GameManager.currentInstance.ScoreInOneShoot = 0;

            GameManager.currentInstance.ScoreTargetEndless = GameManager.SCORE_EACH_LEVEL;
            GameManager.currentInstance.ScoreTargetLast = 0;

            txtBubble.gameObject.SetActive(false);

            GameSceneController.instance.Spr_Bubble.SetActive(false);
        }

        // The label field named txtHiScore shows the saved coin total. The n0 format adds group
        // separators, so 12345 shows as 12,345 in an English culture.
        txtHiScore.text = PlayerPrefs.GetInt("Money", 0).ToString("n0");

        txtLevel.text = "l " + GlobalData.GetCurrentLevel().ToString();

        // Random.Range with int bounds excludes the upper bound, so the skill is 0, 1 or 2,
        // matching the three cases in InitSkill and in Power case 4.
        GameManager.currentInstance.Skill = UnityEngine.Random.Range(0, 3);
        InitSkill(GameManager.currentInstance.Skill);

        // Pause stays blocked through the intro, and the last else branch of phase 2 unblocks it.
        SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = false;

        _canPower = false;
        GameStarted = false;
    }
    /// <summary>
    /// Scrolls the board so its lowest row sits near botLimit. The lowest row is the most negative
    /// _positionY, starting from 0, so rows above 0 never count. Classic and bonus use botLimit
    /// minus LowBubblePos times the row step. Endless adds one row and subtracts the alert line's
    /// y. Example with a row step of 0.5 and scaleRate 1: LowBubblePos -10 gives botDest = 0.55 + 5
    /// = 5.55.
    /// </summary>
    IEnumerator StartTheGamePhase1()
    {
        allLoadingDone = true;

        yield return new WaitForSeconds(0.2f);

        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
        {
            SupportBubbleController.supportButton.btn_Skip.gameObject.SetActive(true);
        }

        MovingQueue mq = _board.GetComponent<MovingQueue>();
        LowBubblePos = 0;

        foreach (Bubble b in _board.getBubbleList())
        {
            if (b == null)
                continue;
            if (b._positionY < LowBubblePos)
            {
                LowBubblePos = b._positionY;
            }
        }

        #region move to position

        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE || GlobalData.gameMode == GlobalData.GameMode.BONUS_MODE)
        {
            botDest = botLimit - LowBubblePos * (Bubble.BUBBLE_RADIUS + _board.ReduceY()) * scaleRate;
        }
        else
            if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE)
        {
            botDest = botLimit - ((LowBubblePos + 1) * (Bubble.BUBBLE_RADIUS + _board.ReduceY()) * scaleRate + AlertLine.transform.position.y);
        }
        #endregion

        #region define move time
        // Move time is botDest minus topLimit, and any result below 6, negative included, becomes
        // 7. Example: 5.55 - 3.76 = 1.79, so 7 s, while botDest 12 gives 8.24 s. Endless always
        // uses 2.5 s.
        camMoveTime = (botDest - topLimit) * 1;
        if (camMoveTime < 0)
        {
            camMoveTime = 7f;
        }
        else if (camMoveTime < 6f)
        {
            camMoveTime = 7f;
        }
        if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE)
        {
            camMoveTime = 2.5f;
        }
        #endregion

        mq.moveTo(new Vector3(_board.transform.position.x, botDest, _board.transform.position.z), camMoveTime);

        // Waits out the full scroll before handing over. A skip in Update can stop this coroutine
        // during the wait.
        yield return new WaitForSeconds(camMoveTime);
        startGamePhase1Ended = true;//set to true after ult board finish move to support on next
        StartCoroutine(StartTheGamePhase2());
    }

    /// <summary>
    /// Finishes the scroll, plays the intro popups, resets the round flags, flashes the lights,
    /// then sets GameStarted and loads the first bubble. The remaining scroll is camMoveTime minus
    /// mq.TimeMoved, divided by 2.5, or 0 when runFast is set. Example: camMoveTime 7 and TimeMoved
    /// 6.9 give 0.04 s. StopAllCoroutines on the queue first cancels the tween still in progress.
    /// </summary>
    IEnumerator StartTheGamePhase2(bool runFast = false)
    {
        MovingQueue mq = _board.GetComponent<MovingQueue>();
        mq.StopAllCoroutines();
        float newMoveTime;
        if (runFast)
        {
            newMoveTime = 0f;
        }
        else
        {
            newMoveTime = (camMoveTime - mq.TimeMoved) / 2.5f;
        }
        mq.moveTo(new Vector3(_board.transform.position.x, botDest, _board.transform.position.z), newMoveTime);

        yield return new WaitForSeconds(newMoveTime);

        // The skip button is hidden once the scroll is done, then the three intro popups appear
        // 0.5, 0.65 and 1.75 s apart.
        SupportBubbleController.supportButton.btn_Skip.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        GameSceneController.instance.Began.SetActive(true);        
        yield return new WaitForSeconds(0.65f);
        GameSceneController.instance.Next.SetActive(true);//popup level
        yield return new WaitForSeconds(1.75f);
        GameSceneController.instance.End.SetActive(true);      

        yield return new WaitForSeconds(0.7f);

        // -(-0) is 0, so CanMove's local y resets to 0 and then tweens up to 0.51 over 0.5 s.
        CanMove.transform.localPosition = new Vector3(CanMove.transform.localPosition.x, -(-0), CanMove.transform.localPosition.z);
        CanMove.GetComponent<MovingQueue>().moveToLocal(new Vector3(CanMove.transform.localPosition.x, 0.51f, CanMove.transform.localPosition.z), 0.5f);

        ArrowMove.SetActive(true);
        yield return new WaitForSeconds(0.85f);

        GamePaused = false;
        GameEnded = false;
        if (GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            txtBubble.gameObject.SetActive(true);
            txtTarget.text = GameManager.currentInstance.CurrentDragon.ToString() + "/" + GameManager.currentInstance.DragonTarget.ToString();
        }
        else
        {
            txtTarget.text = GameManager.currentInstance.CurrentDragon.ToString();        
        }
        Notice.SetActive(true);
        _usingArrow = false;
        _arrowUpgrade = false;
        _shootArrow.CreateDots();
        _usingPencil = false;
        _usingFinger = false;
        _movingFinger = false;

        // Lights FlashLight entries 0 to 7 one at a time, 0.1 s apart, so the array needs at least
        // eight entries.
        int flash = 0;
        while (flash < 8)
        {
            GameSceneController.instance.FlashLight[flash].SetActive(true);
            flash++;
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.6f);

        // GameStarted opens Update's gameplay branch. InitBubbleShoot makes only the waiting
        // bubble, and Update promotes it to loaded once it stops moving.
        GameStarted = true;
        
        Instance.InitBubbleShoot();
       
        // Waits one frame before asking the board for its lowest row and hiding bubbles.
        yield return null;
        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
        {
            _board.LowestY(_board.LowestBubbleY());
        }
        _board.HiddenBubble();

        yield return new WaitForSeconds(0.5f);

        // Outside endless, levels 1 to 5 each show their tutorial; level 5 does so only if the
        // skill help has not already run, and fills the skill meter. The touch, swap and pencil
        // colliders and the pause button are enabled only in the final else branch, which the
        // tutorial branches do not reach.
        if (GlobalData.currentLevel == 1 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            Help.HelpGame.ShowHelpShoot();

        }
        else if (GlobalData.currentLevel == 2 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            Help.HelpGame.ShowHelpSwap();

        }
        else if (GlobalData.currentLevel == 3 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            StartCoroutine(Help.HelpGame.ShowHelpPower(0));

        }
        else if (GlobalData.currentLevel == 4 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            StartCoroutine(Help.HelpGame.ShowHelpPower(2));
        }
        else if (GlobalData.currentLevel == 5 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE && !Help.HelpGame.isHelpedSkill)
        {
            imaSkillOn.fillAmount = 1;
            GameSceneController.instance.SkillLight.SetActive(true);
            Help.HelpGame.ShowHelpSkill();
            _canPower = true;
        }
        else
        {
            touchableCol.enabled = true;
            swapBubbleCol.enabled = true;
            SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = true;
            _canPower = true;
            pencilCol.enabled = true;
        }

    }

    /// <summary>
    /// Makes a random-color waiting bubble and zeroes the shot cooldown so the first shot is not
    /// delayed.
    /// </summary>
    public void InitBubbleShoot()
    {
        CreateBubbleShoot(0);// 0 mean random color
        shootDelay = 0;
    }


    /// <summary>
    /// Picks the skill button's off and on sprites by index. A value outside 0 to 2 leaves the
    /// sprites unchanged.
    /// </summary>
    public void InitSkill(int skill)
    {
        switch (skill)
        {
            case 0:
                imaSkillOff.sprite = BubblePrefabManager._instance.SkillOff[0];
                imaSkillOn.sprite = BubblePrefabManager._instance.SkillOn[0];
                break;
            case 1:
                imaSkillOff.sprite = BubblePrefabManager._instance.SkillOff[1];
                imaSkillOn.sprite = BubblePrefabManager._instance.SkillOn[1];
                break;
            case 2:
                imaSkillOff.sprite = BubblePrefabManager._instance.SkillOff[2];
                imaSkillOn.sprite = BubblePrefabManager._instance.SkillOn[2];
                break;
        }
        
    }

    /// <summary>
    /// Makes a new waiting bubble if stored shots remain. id 0 uses the board's random color, and
    /// any other id overrides it. A random color of -1 leaves _waitingBubble null. On the first
    /// call of level 1 classic, the color is taken from the board list entry at index 61, so the
    /// list must hold at least 62 bubbles. Outside endless the stored count drops when the bubble
    /// is created, not when it is shot.
    /// </summary>
    void CreateBubbleShoot(int id = 0)
    {


        if (GameManager.currentInstance.RemainBubbleShoot > 0)
        {
            int a = _board.GetRandomColor();
            if (id != 0)
            {
                a = id;
            }
            if (a != -1)
            {
                _waitingBubble = Instantiate(BubbleHolderPrefabs, WaitingPosition.position, WaitingPosition.rotation).GetComponent("Bubble") as Bubble;
                // onBubbleMove becomes the bubble's wall check while it flies.
                _waitingBubble.MotionDelegate = new Bubble.MotionDetectionDelegate(onBubbleMove);
                if (firstTime)
                {
                    if (GlobalData.currentLevel == 1 && GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
                    {
                        _waitingBubble.SetBubbleColor(_board.getBubbleList()[61].ID, false,0);
                        firstTime = false;
                    }
                    else
                    {
                        _waitingBubble.SetBubbleColor(a, false,0);
                    }
                }
                else
                {
                    _waitingBubble.SetBubbleColor(a, false,0);
                }
                // Update will not load this bubble while isMoving is set, so the next load waits
                // for this tween.
                _waitingBubble.isMoving = true;

                _waitingBubble.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
                _waitingBubble.moveTo(WaitingPosition.position, 0.2f, new Vector3(0f, 0f, 0f));

                #region hide
                _waitingBubble.gameObject.tag = "flyingbubble";
                _waitingBubble.transform.SetParent(BoardAttachPoint, true);
                #endregion

                if (GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
                {
                    GameManager.currentInstance.RemainBubbleShoot--;
                }

                // Once the stored count falls below 8 the sad animation plays one time, since
                // isDogSad is never cleared here.
                if (GameManager.currentInstance.RemainBubbleShoot < 8 && !isDogSad && !GameEnded)
                {
                    isDogSad = true;
                    Animator ani = DragonPosition.GetComponent<Animator>();
                    ani.Play("DogSad");
                }
            }
            else
            {
                _waitingBubble = null;
            }
        }
    }
    /// <summary>
    /// Returns a wall code for a position: 3 above the top wall plus a 5-unit margin, 4 below the
    /// bottom, 1 left, 2 right, 0 inside, with each edge pulled in by half a radius. Checks run in
    /// that order, so a point past both the top and the left edge returns 3.
    /// </summary>
    int onBubbleMove(Vector3 position, Bubble b)
    {
        if (position.y > topWall - Bubble.BUBBLE_RADIUS / 2 + 5)
        {
            return 3;
        }
        else if (position.y < botWall + Bubble.BUBBLE_RADIUS / 2)
        {
            return 4;
        }
        else if (position.x < leftWall + Bubble.BUBBLE_RADIUS / 2)
        {
            return 1;
        }
        else if (position.x > rightWall - Bubble.BUBBLE_RADIUS / 2)
        {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// Promotes the waiting bubble into the loaded slot, then makes a fresh waiting bubble.
    /// _waitingBubble is cleared before CreateBubbleShoot because that call leaves the field
    /// untouched when no shots remain; without the clear, one bubble would sit in both slots.
    /// </summary>
    void LoadBubbleShoot()
    {
        if (_waitingBubble == null)
        {
            return;
        }
        _loadedBubble = _waitingBubble;
        _loadedBubble.transform.localScale = new Vector3(0.68f, 0.68f, 1f);

        if (!isFirstBall)
        {
            _loadedBubble.transform.position = LoadedPosition.position;
            isFirstBall = true;
        }
        else
        {
            _loadedBubble.moveTo(LoadedPosition.position, 0.25f, new Vector3(0f, 0f, 0f));//move
        }

        if (!GameEnded)
        {
            // Started by name so that SwappingBubble can cancel it with
            // StopCoroutine("UpdateLightBubble").
            StartCoroutine("UpdateLightBubble");
        }

        _waitingBubble = null;
        CreateBubbleShoot(0);// 0 means random color
        _shootArrow.UpdateDotColor(_loadedBubble.ID);
    }

    /// <summary>
    /// After the 0.25 s load tween, shows the glow behind the loaded bubble. Transparent, fire bomb
    /// and light bomb use slots 6, 7 and 8. Other IDs use (ID + colorWarp) % 6; for example, ID 4
    /// with a colorWarp of 3 gives slot 1. arrLightBubble needs at least nine sprites.
    /// </summary>
    IEnumerator UpdateLightBubble()
    {
        yield return new WaitForSeconds(0.25f);
        if (!GameEnded)
        {
            GameSceneController.instance.LightBubble.SetActive(true);
            if (_loadedBubble != null)
            {
                #region
                if (_loadedBubble.ID == (int)BUBBLE_TYPE.TRANSPARENT)
                {
                    lightSlot = 6;
                }
                else if (_loadedBubble.ID == (int)BUBBLE_TYPE.FIRE_BOMB)
                {
                    lightSlot = 7;
                }
                else if (_loadedBubble.ID == (int)BUBBLE_TYPE.LIGHT_BOMB)
                {
                    lightSlot = 8;
                }
                else
                {
                    lightSlot = (_loadedBubble.ID + BubblePrefabManager._instance.colorWarp) % 6;//tron mau
                }
                GameSceneController.instance.LightBubble.GetComponent<SpriteRenderer>().sprite = GameSceneController.instance.arrLightBubble[lightSlot];
                #endregion
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // During play without a shop or tutorial open, Escape toggles the pause popup.
        if (GameStarted && !GameEnded && !isShoping && !Help.HelpGame.isHelping)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (!GameSceneController.instance.PausePopup.activeSelf)
                {
                    GameSceneController.instance.Pause();
                }
                else if (GameSceneController.instance.PausePopup.activeSelf)
                {
                    GameSceneController.instance.Resume();
                }
                else if (SupportBubbleController.supportButton.Shop.activeSelf)
                {
                    SupportBubbleController.supportButton.CloseShop(false);
                }
            }

        }

        else if (GameStarted && !GameEnded && isShoping)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (SupportBubbleController.supportButton.Shop.activeSelf)
                {
                    SupportBubbleController.supportButton.CloseShop(false);
                }
                else if (CartController.cartController.ShopShop.activeSelf)
                {
                    CartController.cartController.CloseShop();
                }
                else if (CartController.cartController.NotEnoughPopup.activeSelf)
                {
                    CartController.cartController.ClosePopupNEMoney();
                }
                else if (CartController.cartController.GetFreeCoinPopup.activeSelf)
                {
                    CartController.cartController.CloseGetFree();
                }
            }

        }

        else if (GameEnded)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (SupportBubbleController.supportButton.Shop.activeSelf)
                {
                    SupportBubbleController.supportButton.CloseShop(false);
                    GameSceneController.instance.ClosePlayOn();
                }
                else if (GameSceneController.instance.PlayOnPopup.activeSelf)
                {
                    GameSceneController.instance.ClosePlayOn();
                }
                else if (GameSceneController.instance.LosePopup.activeSelf)
                {
                    GameSceneController.instance.Home();
                }
                else if (GameSceneController.instance.WinPopup.activeSelf)
                {
                    GameSceneController.instance.Home();
                }
                else if (GameSceneController.instance.InvitePopup.activeSelf)
                {
                    GameSceneController.instance.HideInviteFriend();
                }
                else if (CartController.cartController.ShopShop.activeSelf)
                {
                    CartController.cartController.CloseShop();
                }
                else if (CartController.cartController.NotEnoughPopup.activeSelf)
                {
                    CartController.cartController.ClosePopupNEMoney();
                }
                else if (CartController.cartController.GetFreeCoinPopup.activeSelf)
                {
                    CartController.cartController.CloseGetFree();
                }
            }
        }


        // Per-frame gameplay order: cooldown, reload, flight, bullet recolor, input, arrow, HUD.
        // Reloading before input lets a bubble loaded this frame be aimed at once.
        if (GameStarted && !GameEnded && !GamePaused)
        {
            shootDelay -= Time.deltaTime;

            // Reloads only after the loaded slot is empty and the waiting bubble has finished its
            // tween.
            if (_loadedBubble == null && _waitingBubble != null && !_waitingBubble.isMoving)
            {
                LoadBubbleShoot();
            }
            UpdateFlyingBubble();

            if (needUpdateBullet)
            {
                UpdateBulletBubbles();
            }
            UpdateTouchInput();
            UpdateArrow();
            UpdateHUD();
        }

        #region update time
        // Counts down Bubble.delayDrop and resets Bubble.dropCount to 0 once it goes negative. The
        // else-if branches below belong to this if, so the loading and skip checks run only while
        // neither GameStarted nor GameEnded is set.
        if (GameStarted || GameEnded)
        {
            Bubble.delayDrop -= Time.deltaTime;
            if (Bubble.delayDrop < 0)
            {
                Bubble.dropCount = 0;
            }
        }
        #endregion

        else if (!allLoadingDone)
        {
            #region delay
            // Polls the board until it reports it has loaded. allLoadingDone is set before the
            // coroutine starts, so phase 1 begins only once.
            if (_board != null && _board.isDoneLoading())
            {
                allLoadingDone = true;
                StartCoroutine(StartTheGamePhase1());
            }
            #endregion
        }


        else if (allLoadingDone && !startGamePhase1Ended && runNextPhase)
        {
            startGamePhase1Ended = true;
            StopAllCoroutines();
            StartCoroutine(StartTheGamePhase2(true));
        }

        // Flushes queued kills and drops every frame, even before the game starts or after it
        // ends.
        if (KillList.Count > 0 || DropList.Count > 0)
        {
            #region ver 2: coroutine
            ExecuteBubbleList();
            #endregion
        }

        // Win sets needUpdateHUD, so the score labels keep refreshing after GameEnded stops the
        // gameplay branch.
        if (needUpdateHUD)
        {
            UpdateHUD();
        }

    }

    /// <summary>
    /// Starts a Kill or Drop coroutine for each queued bubble, clears both lists, delays board
    /// movement by DROP_DELAY_TIME, and schedules the praise label. The lists are cleared after
    /// their loops because changing a List inside foreach throws.
    /// </summary>
    public void ExecuteBubbleList()
    {
        foreach (Bubble B in KillList)
        {
            StartCoroutine(B.Kill());
        }
        KillList.Clear();

        foreach (Bubble B in DropList)
        {
            StartCoroutine(B.Drop());
        }
        DropList.Clear();

        _board.DelayMoving(DROP_DELAY_TIME);

        StartCoroutine(ShowScoreInOneShoot());
    }

    /// <summary>
    /// After timeCount seconds, chooses a praise label from the score of one shot: above 1000 label
    /// 3, above 500 label 2, above 280 label 1, above 200 label 0, nothing at 200 or less. Example:
    /// 600 shows label 2. Points added to ScoreInOneShoot during the wait count toward the check
    /// and are then reset.
    /// </summary>
    IEnumerator ShowScoreInOneShoot()
    {
        yield return new WaitForSeconds(timeCount);

        GameObject labelScore;

        if (GameManager.currentInstance.ScoreInOneShoot > 1000)
        {
            labelScore = Instantiate(BubblePrefabManager._instance.LabelScore[3]);
            labelScore.transform.position = new Vector3(vecCount.x, vecCount.y, -3.5f);
            labelScore.SetActive(true);
            AudioController.Play("wonderfull");
        }
        else if (GameManager.currentInstance.ScoreInOneShoot > 500){

            labelScore = Instantiate(BubblePrefabManager._instance.LabelScore[2]);
            labelScore.transform.position = new Vector3(vecCount.x, vecCount.y, -3.5f);
            labelScore.SetActive(true);
            AudioController.Play("excellent");
        }
        else if (GameManager.currentInstance.ScoreInOneShoot > 280)
        {
            labelScore = Instantiate(BubblePrefabManager._instance.LabelScore[1]);
            labelScore.transform.position = new Vector3(vecCount.x, vecCount.y, -3.5f);
            labelScore.SetActive(true);
            AudioController.Play("fatastic");
        }
        else if (GameManager.currentInstance.ScoreInOneShoot > 200)
        {
            labelScore = Instantiate(BubblePrefabManager._instance.LabelScore[0]);
            labelScore.transform.position = new Vector3(vecCount.x, vecCount.y, -3.5f);
            labelScore.SetActive(true);
            AudioController.Play("nice");
        }

        GameManager.currentInstance.ScoreInOneShoot = 0;
    }

    /// <summary>
    /// Keeps the bullets playable. A waiting bubble whose color no longer appears on the board is
    /// recolored, and special IDs are kept. The loaded bubble gets the same check, except after the
    /// game ends, and its glow is refreshed. On an empty board it returns before clearing
    /// needUpdateBullet, so Update retries on every frame. TouchEnded also calls it through Invoke
    /// by name after a pencil recolor.
    /// </summary>
    void UpdateBulletBubbles()
    {
        //1
        if (_board.getBubbleList().Count <= 0)
        {
            return;
        }

        //2
        if (_waitingBubble != null)
        {
            bool isBubbleOnBoard = false;
            foreach (Bubble b in _board.getBubbleList())
            {
                if (_waitingBubble.ID == b.ID || _waitingBubble.ID == (int)BUBBLE_TYPE.TRANSPARENT || _waitingBubble.ID == (int)BUBBLE_TYPE.FIRE_BOMB || _waitingBubble.ID == (int)BUBBLE_TYPE.LIGHT_BOMB)
                {
                    isBubbleOnBoard = true;
                    break;
                }
            }

            if (!isBubbleOnBoard)
            {
                _waitingBubble.SetBubbleColor(_board.GetRandomColor(),false,0);
            }
        }
        
        //3
        if (_loadedBubble != null)
        {
            bool isBubbleOnBoard = false;
            foreach (Bubble b in _board.getBubbleList())
            {
                if (_loadedBubble.ID == b.ID)
                {
                    isBubbleOnBoard = true;
                    break;
                }
            }

            if (!isBubbleOnBoard && _loadedBubble.ID != (int)BUBBLE_TYPE.TRANSPARENT && _loadedBubble.ID != (int)BUBBLE_TYPE.FIRE_BOMB && _loadedBubble.ID != (int)BUBBLE_TYPE.LIGHT_BOMB && !GameEnded)
            {
                _loadedBubble.SetBubbleColor(_board.GetRandomColor(),false,0);
                StartCoroutine("UpdateLightBubble");
            }
        }

        needUpdateBullet = false;

        if (_loadedBubble != null)
        {
            _shootArrow.UpdateDotColor(_loadedBubble.ID);
        }
    }

    /// <summary>
    /// Rebuilds the dotted path only when requested. It also pins a resting loaded bubble to
    /// LoadedPosition every frame, except during a swap or its own tween.
    /// </summary>
    void UpdateArrow()
    {
        if (_displayingArrow)
        {
            if (needUpdateArrowPosition)
            {
                needUpdateArrowPosition = false;
                _shootArrow.UpdateArrow(_arrowUpgrade);
            }
            _shootArrow.SetHighlightVisible(true);
        }
        else
        {
            _shootArrow.SetHighlightVisible(false);
        }

        if (_loadedBubble != null && !swappingBubble && !_loadedBubble.isMoving)
        {
            _loadedBubble.transform.position = LoadedPosition.position;
        }
    }

    /// <summary>
    /// Moves each flying bubble one step through its own UpdateMove.
    /// </summary>
    void UpdateFlyingBubble()
    {
        foreach (Bubble b in _flyingBubble)
        {
            b.UpdateMove();
        }
    }

    #region Touch

    /// <summary>
    /// Mouse input is read first. Touches are examined only when no mouse button is down, pressed
    /// or released this frame. TouchMoved fires for the mouse only when the world position changed.
    /// Among touches, the first one in a Began, Moved, Ended or Canceled phase is handled and the
    /// rest are skipped, and Stationary touches are ignored.
    /// </summary>
    void UpdateTouchInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            TouchBegan(mousePosition);
            LastMousePosition = mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (LastMousePosition != mousePosition)
            {
                TouchMoved(mousePosition);
                LastMousePosition = mousePosition;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            TouchEnded(mousePosition);
        }
        else
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    Vector3 touch = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                    TouchBegan(touch);
                    break;
                }
                else if (Input.GetTouch(i).phase == TouchPhase.Moved)
                {
                    Vector3 touch = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                    TouchMoved(touch);
                    break;
                }
                else if (Input.GetTouch(i).phase == TouchPhase.Ended)
                {
                    Vector3 touch = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                    TouchEnded(touch);
                    break;
                }
                else if (Input.GetTouch(i).phase == TouchPhase.Canceled)
                {
                    Vector3 touch = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                    TouchEnded(touch);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Routes a press by the collider Physics2D.OverlapPoint returns: the aim area when the finger
    /// skill is not armed, then the swap area, then the pencil button, then the aim area with the
    /// finger armed. A tap that dismisses a rule or warning overlay returns without aiming.
    /// Dismissing HelpShoot or HelpHand still lets the aim start.
    /// </summary>
    void TouchBegan(Vector3 touch)
    {

        if (touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch) && !_usingFinger && !Help.HelpGame.isHelpSwapping)
        {

            if (Help.HelpGame.HelpShoot.activeSelf)
            {
                Help.HelpGame.HideHelpShoot();
            }
            else
            {
                if (Help.HelpGame.HelpRule.activeSelf)
                {
                    Help.HelpGame.HideRule();
                    ShowRuled = true;
                    return;
                }
                else
                {
                    if (Help.HelpGame.HelpRule2.activeSelf)
                    {
                        Help.HelpGame.HideRule2();
                        ShowRuled2 = true;
                        return;
                    }
                    else
                    {
                        if (Help.HelpGame.HelpWarning.activeSelf)
                        {
                            Debug.Log("aaa");
                            Help.HelpGame.HideWarning();
                            return;
                        }
                        else
                        {
                            if (Help.HelpGame.HelpHand.activeSelf)
                            {
                                Help.HelpGame.HelpHand.SetActive(false);
                                Instance.pencilCol.enabled = true;
                                SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup>().blocksRaycasts = true;
                                SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup>().blocksRaycasts = true;
                                SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup>().blocksRaycasts = true;
                                SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = true;
                                Help.HelpGame.oneTime = true;

                            }
                        }
                    }
                }
            }
            // Aims at the touch. Atan2 of the offset from LoadedPosition gives degrees from the +x
            // axis, so a touch straight above gives 90. The arrow is rotated about Z, and
            // TouchMoved is called to apply the same aim checks.
            _shootArrow.gameObject.SetActive(true);
            _displayingArrow = true;

            Vector3 targetDirection = touch - LoadedPosition.position;
            float newAngle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
            _shootArrow.transform.rotation = Quaternion.AngleAxis(newAngle, Vector3.forward);
            _usingArrow = true;
            _shootArrow.UpdateArrow(false);
            needUpdateArrowPosition = true;
            TouchMoved(touch);
        }
        else if (swapBubbleCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch))
        {
            if (Help.HelpGame.HelpShoot.activeSelf)
            {
                Help.HelpGame.HideHelpShoot();
                return;
            }
            if (Help.HelpGame.HelpRule.activeSelf)
            {
                Help.HelpGame.HideRule();
                ShowRuled = true;
                return;
            }
            else
            {
                if (Help.HelpGame.HelpRule2.activeSelf)
                {
                    Help.HelpGame.HideRule2();
                    ShowRuled2 = true;
                    return;
                }
                else
                {
                    if (Help.HelpGame.HelpWarning.activeSelf)
                    {
                        Debug.Log("aaa");
                        Help.HelpGame.HideWarning();
                        return;
                    }
                }
            }
            // A swap needs both bubbles and no swap already running.
            if (_waitingBubble != null && _loadedBubble != null && !swappingBubble)
            {
                swappingBubble = true;
                StartCoroutine(SwappingBubble());
            }
        }
        else if (pencilCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch))
        {
            // With pencils in stock, a pencil sprite is spawned under the board's first child so
            // it scrolls with the board. With none, the game pauses and the shop opens.
            if (SupportBubbleController.supportButton.NumberPencil > 0)
            {
                if (!Help.HelpGame.twoTime && !Help.HelpGame.oneTime && GlobalData.currentLevel == 4 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
                {
                    Help.HelpGame.ArrowItem.SetActive(false);
                    Help.HelpGame.Trans.SetActive(false);
                    Help.HelpGame.HelpPencil.SetActive(true);

                }
                pencilBubble = null;
                _usingPencil = true;
                pencil = Instantiate(BubblePrefabManager.getPrefabs(63, 0));
                pencil.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pencil.transform.parent = _board.transform.GetChild(0).transform;
            }
            else
            {
                if (SupportBubbleController.supportButton.NumberPencil <= 0)
                {
                    GamePaused = true;
                    isShoping = true;
                    CartController.cartController.Shop();
                }
            }
        }
        else if (touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch) && _usingFinger)
        {
            _movingFinger = true;
            _usingFinger = false;
        }
    }

    /// <summary>
    /// Pencil drag follows Input.mousePosition at z -8 rather than the touch argument. When the
    /// pencil meets a colored bubble, every colored or BREAK bubble in that row is highlighted and
    /// highlights elsewhere are turned off. Animal, trans, rock and ice bubbles and IDs from HA
    /// through TRANSPARENT are never touched. On a special bubble, or on no bubble, all highlights
    /// are cleared.
    /// </summary>
    void TouchMoved(Vector3 touch)
    {

        if (_usingPencil)
        {
            Vector3 rawPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pencil.transform.position = new Vector3(rawPosition.x, rawPosition.y, -8f);
            if (_board.MeetAnyBubble(pencil.transform.position, false))
            {
                if (pencilBubble.ID >= (int)BUBBLE_TYPE.BLUE && pencilBubble.ID <= (int)BUBBLE_TYPE.GREEN)
                {
                    isMeet = true;
                    foreach (Bubble b in _board.getBubbleList())
                    {
                        if (b._positionY == pencilBubble._positionY)
                        {
                            if ((b.ID >= (int)BUBBLE_TYPE.BLUE && b.ID <= (int)BUBBLE_TYPE.GREEN) || b.ID == (int)BUBBLE_TYPE.BREAK)
                            {
                                if (b.ID == (int)BUBBLE_TYPE.BREAK)
                                {
                                    b.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
                                }
                                else
                                {
                                    b.transform.GetChild(0).transform.GetChild(5).gameObject.SetActive(true);
                                }
                                continue;
                            }
                        }
                        if (b.ID != (int)BUBBLE_TYPE.ANIMAL && b.ID != (int)BUBBLE_TYPE.TRANS && b.ID != (int)BUBBLE_TYPE.ROCK && b.ID != (int)BUBBLE_TYPE.ICE)
                        {
                            if (b.ID < (int)BUBBLE_TYPE.HA || b.ID > (int)BUBBLE_TYPE.TRANSPARENT)
                            {
                                if (b.ID == (int)BUBBLE_TYPE.BREAK)
                                {
                                    b.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
                                }
                                else
                                {
                                    b.transform.GetChild(0).transform.GetChild(5).gameObject.SetActive(false);
                                }
                            }
                        }
                    }

                }
                else
                {
                    foreach (Bubble b in _board.getBubbleList())
                    {
                        if (b.ID != (int)BUBBLE_TYPE.ANIMAL && b.ID != (int)BUBBLE_TYPE.TRANS && b.ID != (int)BUBBLE_TYPE.ROCK && b.ID != (int)BUBBLE_TYPE.ICE)
                        {
                            if (b.ID < (int)BUBBLE_TYPE.HA || b.ID > (int)BUBBLE_TYPE.TRANSPARENT)
                            {
                                if (b.ID == (int)BUBBLE_TYPE.BREAK)
                                {
                                    b.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
                                }
                                else
                                     if (b != null)
                                {
                                    b.transform.GetChild(0).transform.GetChild(5).gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                pencilBubble = null;
                foreach (Bubble b in _board.getBubbleList())
                {
                    if (b.ID != (int)BUBBLE_TYPE.ANIMAL && b.ID != (int)BUBBLE_TYPE.TRANS && b.ID != (int)BUBBLE_TYPE.ROCK && b.ID != (int)BUBBLE_TYPE.ICE)
                    {
                        if (b.ID < (int)BUBBLE_TYPE.HA || b.ID > (int)BUBBLE_TYPE.TRANSPARENT)
                        {
                            if (b.ID == (int)BUBBLE_TYPE.BREAK)
                            {
                                b.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
                            }
                            else
                            {
                                b.transform.GetChild(0).transform.GetChild(5).gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        else if (_movingFinger)
        {

            Vector3 rawPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Finger drag adds the met bubble to pinkSkillBubble, up to six and without
            // duplicates.
            if (_board.MeetAnyBubble(rawPosition, false) && pinkSkillBubble.Count < 6 && !pinkSkillBubble.Contains(pencilBubble))
            {
                pinkSkillBubble.Add(this.pencilBubble);
            }
        }
        else
        {
            if (_usingArrow)
            {

                _displayingArrow = true;

                Vector3 targetDirection = touch - LoadedPosition.position;
                float newAngle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
                _shootArrow.transform.rotation = Quaternion.AngleAxis(newAngle, Vector3.forward);
                // Outside the aim area the highlight is hidden. Inside, a resting loaded bubble
                // requests a path rebuild.
                if (touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch))
                {
                    if (_loadedBubble != null && !_loadedBubble.isMoving)
                    {
                        needUpdateArrowPosition = true;
                    }
                }
                else
                {
                    _displayingArrow = false;
                }
            }
        }
    }

    /// <summary>
    /// Release handling. A pencil on a colored bubble recolors its row with a stagger, and
    /// otherwise the pencil flies back to its button. A finger release drops the collected bubbles.
    /// Anything else is an aim release, which shoots only if the release lands in the aim area with
    /// no swap running.
    /// </summary>
    void TouchEnded(Vector3 touch)
    {

        if (_usingPencil)
        {

            if (isMeet && pencilBubble != null && pencilBubble.ID >= (int)BUBBLE_TYPE.BLUE && pencilBubble.ID <= (int)BUBBLE_TYPE.GREEN)
            {
                AudioController.Play("magic");
                Debug.Log(pencilBubble.ID);
                foreach (Bubble b in _board.getBubbleList())
                {
                    if (b._positionY == pencilBubble._positionY)
                    {
                        if ((b.ID >= (int)BUBBLE_TYPE.BLUE && b.ID <= (int)BUBBLE_TYPE.GREEN) || b.ID == (int)BUBBLE_TYPE.BREAK)
                        {
                            // The stagger is 0.075 s per column from the pencil target; a bubble 4
                            // columns away changes after 0.3 s. delayPencil keeps the largest
                            // stagger so the bullet recolor waits until 0.1 s after the last
                            // change.
                            float delayTime = Mathf.Abs(b._positionX - pencilBubble._positionX) * 0.075f;
                            StartCoroutine(b.SetColorAfterDelay(pencilBubble.ID, delayTime));
                            if (delayTime > delayPencil)
                            {
                                delayPencil = delayTime;
                            }
                        }
                    }
                }
                Invoke("UpdateBulletBubbles", (delayPencil+0.1f));
                // Uses the same (ID + colorWarp) % 6 slot rule as UpdateLightBubble, so MagicLight
                // needs six sprites.
                int magicSlot = (pencilBubble.ID + BubblePrefabManager._instance.colorWarp) % 6;//tron mau
                Debug.Log("temp" + magicSlot);
                pencil.GetComponent<SpriteRenderer>().sprite = BubblePrefabManager._instance.MagicLight[magicSlot];
                pencil.transform.position = pencilBubble.transform.position;
                Animation ani = pencil.GetComponent<Animation>();
                ani.Play("PencilBubble");
                pencilBubble = null;
                // One pencil is spent and saved only on a successful recolor. A missed stroke
                // costs nothing.
                SupportBubbleController.supportButton.NumberPencil--;
                NumberOfPower();
                PlayerPrefs.SetInt("NumberPencil", SupportBubbleController.supportButton.NumberPencil);

                if (GlobalData.currentLevel == 4 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE && !Help.HelpGame.twoTime)
                {
                    Help.HelpGame.HelpPencil.SetActive(false);
                    Help.HelpGame.twoTime = true;
                    StartCoroutine(Help.HelpGame.ShowHelpPower(3));

                }
            }
            else
            {
                if (GlobalData.currentLevel == 4 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE && !Help.HelpGame.twoTime)
                {
                    StartCoroutine(Help.HelpGame.ShowHelpPower(2));
                    Help.HelpGame.HelpPencil.SetActive(false);
                }
                //destroy
                pencil.AddComponent<MovingQueue>();
                pencil.GetComponent<MovingQueue>().moveTo(pencilCol.transform.position, 1.65f);
                pencil.GetComponent<Animation>().Play("PencilOpacity");

            }
            _usingPencil = false;
        }
        else if (_movingFinger)
        {
            // Each collected bubble is found in the board list, disconnected from its neighbours,
            // counted as a rescued dragon if it is an animal whose first child is tagged SGreen,
            // SPink or SBlue, queued to drop and removed from the board.
            for (int i = 0; i < pinkSkillBubble.Count; i++)
            {
                for (int j = 0; j < _board.getBubbleList().Count; j++)
                {
                    if (pinkSkillBubble[i] == _board.getBubbleList()[j])
                    {
                        _board.getBubbleList()[j].DisconnectBubbleEach();
                        if (_board.getBubbleList()[j].ID == (int)BUBBLE_TYPE.ANIMAL)
                        {
                            if (_board.getBubbleList()[j].transform.GetChild(0).tag == "SGreen" || _board.getBubbleList()[j].transform.GetChild(0).tag == "SPink" || _board.getBubbleList()[j].transform.GetChild(0).tag == "SBlue")
                            {
                                GameManager.currentInstance.CurrentDragon++;
                            }
                        }
                        AddBubbleToDropList(_board.getBubbleList()[j]);
                        _board.RemoveBubble(_board.getBubbleList()[j]);
                    }
                }
            }
            SoundController.sound.PinkDragon();
            pencilBubble = null;


            pinkSkillBubble.Clear();
            // Asks the board to recheck hanging bubbles and refresh, then recolors the bullets,
            // since the drop may have removed a color.
            _board.isNeedUpdateDrop(true);
            _board.isNeedUpdateBoard(true);
            UpdateBulletBubbles();
            _movingFinger = false;
            imaFinger.SetActive(false);
        }
        else
        {
            _displayingArrow = false;
            // Level-1 tutorial: the first release in the aim area shows the first rule, and once
            // that is dismissed the next release shows the second.
            if (GlobalData.currentLevel == 1 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
            {
                if (!ShowRuled && touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch))
                {
                    StartCoroutine(Help.HelpGame.ShowRule());
                }
                else
                {
                    if (ShowRuled && !ShowRuled2 && touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch))
                    {
                        StartCoroutine(Help.HelpGame.ShowRule2());
                    }
                }
            }

            // Cancels the aim silently without a loaded bubble, while it is still tweening, or
            // when the press did not start in the aim area.
            if (_loadedBubble == null || _loadedBubble.isMoving || !_usingArrow)
            {
                return;
            }

            if (_usingArrow)
            {
                // Releasing outside the aim area or during a swap cancels the shot and only
                // refreshes the arrow.
                if (touchableCol.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touch) && !swappingBubble)
                {
                    AudioController.Play("throught");
                    ShootBubble(touch);
                    GameSceneController.instance.LightBubble.SetActive(false);
                    UpdateArrow();
                }
                else
                {
                    UpdateArrow();
                }
            }
            _usingArrow = false;
        }

        // Level 3 outside endless: once the first booster help step is done and the second is not,
        // the next power hint shows after any release.
        if (GlobalData.currentLevel == 3 && GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
        {
            if (Help.HelpGame.oneTime && !Help.HelpGame.twoTime)
            {
                StartCoroutine(Help.HelpGame.ShowHelpPower(1));
            }
        }
    }

    IEnumerator resetArrow()
    {
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Canceled touches are sent to TouchEnded by UpdateTouchInput, not here.
    /// </summary>
    void TouchCanceled(Vector3 touch)
    {

    }
    #endregion

    /// <summary>
    /// Swaps the references first so the slots are consistent at once, and cancels a pending glow
    /// update. After 0.1 s both bubbles tween 0.25 s to their new slots and scales. swappingBubble
    /// clears 0.15 s later, about when the tweens end, so no shot fires with a bubble mid-swap.
    /// </summary>
    IEnumerator SwappingBubble()
    {
        if (Help.HelpGame.HelpSwap.activeSelf)
        {
            Help.HelpGame.HideHelpSwap();
        }


        StopCoroutine("UpdateLightBubble");
        GameSceneController.instance.LightBubble.SetActive(false);
        Bubble t = _waitingBubble;
        _waitingBubble = _loadedBubble;
        _loadedBubble = t;

        yield return new WaitForSeconds(0.1f);

        _waitingBubble.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
        _waitingBubble.moveTo(WaitingPosition.position, 0.25f, new Vector3(0f, 0f, 0f));//move

        _loadedBubble.transform.localScale = new Vector3(0.68f, 0.68f, 1f);
        _loadedBubble.moveTo(LoadedPosition.position, 0.25f, new Vector3(0f, 0f, 0f));//move
        SoundController.sound.Exchange();
        StartCoroutine("UpdateLightBubble");
        _shootArrow.UpdateDotColor(_loadedBubble.ID);
        yield return new WaitForSeconds(0.15f);
        swappingBubble = false;
    }

    /// <summary>
    /// Pushes score, dragon count and shots to the labels. Example: 3 stored shots with both
    /// bubbles present shows 5, which raises the warning once while showed is false.
    /// </summary>
    void UpdateHUD()
    {
        Score = GameManager.currentInstance.CurrentScore;
        txtCurScore.text = Score.ToString("n0");
        // Rescued dragons, as the level intro first shows them: "current/target" outside endless mode.
        txtTarget.text = GameManager.currentInstance.CurrentDragon + (GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE ? "/" + GameManager.currentInstance.DragonTarget : "");

        remainShots = GameManager.currentInstance.RemainBubbleShoot + (_loadedBubble != null ? 1 : 0) + (_waitingBubble != null ? 1 : 0);//add on 12/02/2017
        txtBubble.text = remainShots.ToString();

        if (remainShots == 5 && !showed)
        {
            isWarning = true;
            showed = true;
        }

        if (isWarning)
        {
            GameSceneController.instance.WarningAlert.SetActive(true);
            isWarning = false;
        }
    }

    // shoot out bubble
    void ShootBubble(Vector3 pos)
    {
        if (_loadedBubble.isMoving)
        {
            return;
        }

        if (shootDelay > 0)
        {
            return;
        }

        Vector3 targetDirection = pos - LoadedPosition.position;
        float newAngle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
        _shootArrow.transform.rotation = Quaternion.AngleAxis(newAngle, Vector3.forward);

        float angle;
        float diffy;
        float diffx;
        // Turning 90 minus the angle through sin and cos gives the unit vector (cos a, sin a).
        // Example: 90 degrees gives (0, 1), straight up, and 45 degrees gives about (0.707,
        // 0.707). With _flyingSpeed 20, straight up moves (0, 0.05).
        angle = (-newAngle + 90) * Mathf.PI / 180;
        diffx = Mathf.Sin(angle);
        diffy = Mathf.Cos(angle);
        Vector2 velocity = new Vector2(diffx / _flyingSpeed, diffy / _flyingSpeed);
        _loadedBubble.velocity = velocity;
        _loadedBubble.isMoving = true;
        _flyingBubble.Add(_loadedBubble);
        _loadedBubble = null;
        shootDelay = SHOOT_DELAY_TIME;
    }
  
    /// <summary>
    /// True while any bubble is left in the waiting slot, the loaded slot or in flight.
    /// </summary>
    public bool ChanceToWin()
    {
        if (_waitingBubble != null)
        {
            return true;
        }
        if (_loadedBubble != null)
        {
            return true;
        }
        if (_flyingBubble.Count > 0)
        {
            return true;
        }
        return false;
    }
    #region lose, win
    /// <summary>
    /// Ends the round. Classic waits 1.5 s and offers the play-on popup. Other modes reset the
    /// video countdown bar to full and run the endless lose flow.
    /// </summary>
    public void Lose()
    {
        GameEnded = true;
        showed = true;
        GameSceneController.instance.WarningAlert.SetActive(false);
        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
        {
            StartCoroutine(ProcessLose());
        }
        else
        {

            imgLoadVid.fillAmount = 1f;
            isVideo = false;
            StartCoroutine(ProcessLoseEndless());

        }
    }

    IEnumerator ProcessLose()
    {
        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(0.5f);
        txtBubble.gameObject.SetActive(false);
        Notice.SetActive(false);
        SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = false;
        SoundController.sound.Fail();
        GameSceneController.instance.PlayOnPopup.SetActive(true);
    }

    /// <summary>
    /// With a video ad available and fewer than two videos used, the countdown bar drains 0.0015
    /// every 0.01 s wait, about 667 steps, so at least 6.7 s. If isVideo is set by then the flow
    /// stops. Otherwise the popup closes and LoseCount rises. When online and not yet rated, every
    /// second loss shows the rate popup and waits for it to close, and other cases show an
    /// interstitial. The endless best score is saved under the mode name.
    /// </summary>
    public IEnumerator ProcessLoseEndless()
    {
        yield return new WaitForSeconds(1f);
        Notice.SetActive(false);
        SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = false;
        SoundController.sound.Fail();

        if (Vungle.isAdvertAvailable() && GlobalData.VideoCount < 2)
        {
            GameSceneController.instance.VideoPopup.SetActive(true);
            yield return new WaitForSeconds(0.72f);
            while (imgLoadVid.fillAmount > 0)
            {
                imgLoadVid.fillAmount -= 0.0015f;
                yield return new WaitForSeconds(0.01f);
            }
            if (isVideo)
            {
                yield break;
            }
            GameSceneController.instance.VideoPopup.transform.GetChild(0).GetComponent<Animation>().Play("PopupOut");
            yield return new WaitForSeconds(0.72f);

            GameSceneController.instance.VideoPopup.SetActive(false);
            GlobalData.LoseCount++;

            if (VGLib.vgLib.IsInternetConnection())
            {
                if (PlayerPrefs.GetInt("RATE", 0) == 0 && GlobalData.LoseCount % 2 == 0)
                {
                    GameSceneController.instance.ShowRatePopup();
                    VGLib.vgLib.HideBanner();
                    GlobalData.LoseCount = 0;
                    yield return new WaitForSeconds(0.1f);
                    while (GameSceneController.instance.RatePopup.activeSelf)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                else
                {
                    VGLib.vgLib.ShowInterstitial();
                }
            }
            else
            {
                VGLib.vgLib.ShowInterstitial();
            }

            yield return new WaitForSeconds(0.5f);
            VGLib.vgLib.HideBanner();
            GameSceneController.instance.LosePopup.SetActive(true);
            txt_levelPopLose.text = "l " + GlobalData.GetCurrentLevel().ToString();

            SoundController.sound.MenuPop();

            int highscore = PlayerPrefs.GetInt(GlobalData.gameMode + "", 0);
            if (highscore < GameManager.currentInstance.CurrentScore)
            {
                highscore = GameManager.currentInstance.CurrentScore;
                PlayerPrefs.SetInt(GlobalData.gameMode + "", highscore);
            }
        }
        else
        {
            // Without a video, the play-on popup is shown in its out-of-moves form with the
            // endless continue button.
            GameSceneController.instance.PlayOnPopup.SetActive(true);
            GameSceneController.instance.Outof.sprite = GameSceneController.instance.OutofMoves;
            GameSceneController.instance.Outof.SetNativeSize();
            GameSceneController.instance.OutofItem.gameObject.SetActive(false);
            GameSceneController.instance.Cost_Continue.SetActive(true);
            GameSceneController.instance.btn_PlayOn.gameObject.SetActive(false);
            GameSceneController.instance.btn_PlayOnEndless.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the round as a win. Flying bubbles are hidden, the aim highlight and alerts are
    /// switched off, and pause and skill input are blocked before the mode's win flow starts.
    /// Classic wins also count toward the rate prompt.
    /// </summary>
    public void Win()
    {
        if (Help.HelpGame.HelpRule2.activeSelf)
        {
            Help.HelpGame.HelpRule2.SetActive(false);
        }
        _canPower = false;
        GameEnded = true;
        needUpdateHUD = true;
        showed = true;

        foreach (Bubble b in _flyingBubble)//deativ mui ten
        {
            b.gameObject.SetActive(false);
        }
        _shootArrow.SetHighlightVisible(false);
        GameSceneController.instance.WarningAlert.SetActive(false);
        GameSceneController.instance.LightBubble.SetActive(false);
        SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = false;
        SupportBubbleController.supportButton.btn_Skill.GetComponent<CanvasGroup>().blocksRaycasts = false;//deativ skill button

        if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE)
        {
            GlobalData.RateCount++;
            StartCoroutine(ProcessWinClassic());
        }
        else
        {
            StartCoroutine(ProcessWinEndless());
        }
    }

    /// <summary>
    /// Classic win sequence. It waits, refunds hidden flying bubbles as shots, drops whatever is
    /// left on the board, then fires off every remaining bubble for show before scoring. The loop
    /// launches the loaded bubble every 0.25 s at a random 40 to 130 degrees with velocity times
    /// 3500, then reloads. It ends when no stored shots or loaded bubble remain. Example: 3 stored
    /// shots plus a loaded and a waiting bubble make five launches.
    /// </summary>
    IEnumerator ProcessWinClassic()
    {

        if (_board.getBubbleList().Count == 0)
        {
            yield return new WaitForSeconds(2f);
        }
        else
        {
            yield return new WaitForSeconds(2.2f);
        }

        if (_flyingBubble.Count > 0)
        {
            foreach (Bubble b in _flyingBubble)
            {
                b.gameObject.SetActive(false);
                GameManager.currentInstance.RemainBubbleShoot++;
            }
        }

        _flyingBubble.Clear();

        if (_board.getBubbleList().Count != 0)
        {
            _board.DropAllBubble();
            yield return new WaitForSeconds(2.5f);
        }

        int remain = 0;
        if (GlobalData.gameMode == GlobalData.GameMode.ENDLESS_MODE)
        {
            GameManager.currentInstance.RemainBubbleShoot = 10;
            remain = 11;
        }
        else
        {
            remain = GameManager.currentInstance.RemainBubbleShoot;
        }

        while (GameManager.currentInstance.RemainBubbleShoot > 0 || _loadedBubble != null)
        {
            float bubDir = UnityEngine.Random.Range(40f, 130f);//random van toc cac vien bong bay ket thuc game
            _shootArrow.transform.eulerAngles = new Vector3(0, 0, bubDir);
            float angle = (-bubDir + 90) * Mathf.PI / 180;

            float diffx = Mathf.Sin(angle);
            float diffy = Mathf.Cos(angle);
            Vector2 velocity = new Vector2(diffx / _flyingSpeed, diffy / _flyingSpeed);
            listShootUp.Add(_loadedBubble);
            StartCoroutine(_loadedBubble.ShootUp(velocity * 3500));
            _loadedBubble = null;
            if (_waitingBubble != null)
            {
                _waitingBubble.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
                LoadBubbleShoot();
            }
            if (_waitingBubble != null)
            {
                // Launched waiting bubbles get a random color from 1 to 6, since the int upper
                // bound 7 is excluded.
                _waitingBubble.SetBubbleColor(UnityEngine.Random.Range(1, 7),false,0);
            }

            SoundController.sound.Exchange();

            yield return new WaitForSeconds(0.25f);
        }

        GameSceneController.instance.LightBubble.SetActive(false);
        txtBubble.gameObject.SetActive(false);

        // Waits until the launched bubbles have left listShootUp, then the dog exits 8 units to
        // the left over 3 s.
        while (listShootUp.Count > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1f);

        Animator ani = DragonPosition.GetComponent<Animator>();
        ani.Play("DogOut");
        Notice.SetActive(false);
        DragonPosition.transform.parent.GetComponent<MovingQueue>().moveTo(new Vector3(DragonPosition.transform.parent.position.x - 8, DragonPosition.transform.parent.position.y, DragonPosition.transform.parent.position.z), 3f);
        yield return new WaitForSeconds(2f);

        #region rate
        if (VGLib.vgLib.IsInternetConnection())
        {
            // The rate popup appears when the win count equals the remote rate_condition value,
            // parsed with int.Parse, which throws on non-numeric text. Otherwise an interstitial
            // is shown.
            if (PlayerPrefs.GetInt("RATE", 0) == 0 && GlobalData.RateCount == int.Parse(VGLib.vgLib.dataInfo.number_level_passed_to_rate.rate_condition))
            {
                GameSceneController.instance.ShowRatePopup();
                GlobalData.RateCount = 0;
                yield return new WaitForSeconds(0.1f);
                while (GameSceneController.instance.RatePopup.activeSelf)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                VGLib.vgLib.ShowInterstitial();
            }
        }
        else
        {
            VGLib.vgLib.ShowInterstitial();
        }
        #endregion

        yield return new WaitForSeconds(0.5f);
        int star; 
        // Stars come from the score: above 30000 gives 3, above 15000 gives 2, else 1. Example:
        // 20000 gives 2 stars.
        if (GameManager.currentInstance.CurrentScore > 30000)
        {
            star = 3;
        }
        else
            if (GameManager.currentInstance.CurrentScore > 15000)
        {
            star = 2;
        }
        else
        {
            star = 1;
        }

        // Saved stars and the level high score only ever rise, and keys combine the mode, a label
        // and the level.
        int highStar = PlayerPrefs.GetInt(GlobalData.gameMode + "Star-" + GlobalData.GetCurrentLevel(), 0);
        if (highStar < star)
        {
            highStar = star;
        }
        PlayerPrefs.SetInt(GlobalData.gameMode + "Star-" + GlobalData.GetCurrentLevel(), highStar);

        int Hiscore = PlayerPrefs.GetInt(GlobalData.gameMode + "HighScore-" + GlobalData.GetCurrentLevel(), 0);
        if (Hiscore < GameManager.currentInstance.CurrentScore)
        {
            Hiscore = GameManager.currentInstance.CurrentScore;
            PlayerPrefs.SetInt(GlobalData.gameMode + "HighScore-" + GlobalData.GetCurrentLevel(), Hiscore);
        }

        if (GlobalData.currentLevel < 100 && GlobalData.gameMode != GlobalData.GameMode.BONUS_MODE)
        {
            PlayerPrefs.SetInt(GlobalData.gameMode + "LastLevel", GlobalData.currentLevel);
        }
        else
        if (GlobalData.currentLevel < 25 && GlobalData.gameMode != GlobalData.GameMode.BONUS_MODE)
        {
            PlayerPrefs.SetInt(GlobalData.gameMode + "LastLevel", GlobalData.currentLevel);
        }

        CreateButton.StartPointIndex = GlobalData.currentLevel;

        // Unlocks the next level's key and, below level 100 outside bonus mode, advances
        // currentLevel.
        PlayerPrefs.SetInt(GlobalData.gameMode + "Level-" + (GlobalData.GetCurrentLevel() + 1), 1);

        if (GlobalData.currentLevel < 100 && GlobalData.gameMode != GlobalData.GameMode.BONUS_MODE)
        {
            GlobalData.currentLevel++;
        }
        else
        if (GlobalData.currentLevel < 25 && GlobalData.gameMode != GlobalData.GameMode.BONUS_MODE)
        {
            GlobalData.currentLevel++;
        }

        Notice.SetActive(false);
        SoundController.sound.Win();
        GameSceneController.instance.WinPopup.SetActive(true);
        VGLib.vgLib.HideBanner();
        txt_levelPopWin.text = "l " + (GlobalData.GetCurrentLevel()-1).ToString();

        GameSceneController.instance.txt_WScore.text = txtCurScore.text;
        GameSceneController.instance.txt_WHiScore.text = Hiscore.ToString("n0");
        int moneyStart = PlayerPrefs.GetInt("Money", 0);
        GameSceneController.instance.txt_Money.text = moneyStart.ToString();

        yield return new WaitForSeconds(0.76f);

        // Stars appear 0.3 s apart and set the reward: 50, 70 or 100 coins.
        switch (star)
        {
            case 1:
                GameSceneController.instance.ima_Star1.gameObject.SetActive(true);
                money = 50;
                break;
            case 2:
                GameSceneController.instance.ima_Star1.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                GameSceneController.instance.ima_Star2.gameObject.SetActive(true);
                money = 70;
                break;
            case 3:
                GameSceneController.instance.ima_Star1.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                GameSceneController.instance.ima_Star2.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                GameSceneController.instance.ima_Star3.gameObject.SetActive(true);
                money = 100;
                break;
        }

        // Coins are saved before the counting animation, so leaving mid-animation still keeps
        // them.
        int updateMoney = PlayerPrefs.GetInt("Money", 0) + money;
        PlayerPrefs.SetInt("Money", updateMoney);

        yield return new WaitForSeconds(0.3f);
        GameSceneController.instance.WinPopup.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);

        // Counts the label up in money / 10 steps every 0.05 s. Example: 70 coins gives steps of
        // 7, ten ticks in all, ending at start plus 70.
        int counted = 0;
        int step = money / 10;
        while (counted < money)
        {

            counted += step;
            moneyStart += step;

            if (counted > money)
            {
                counted = money;
            }
            GameSceneController.instance.txt_Money.text = moneyStart.ToString();
            yield return new WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Endless level win: shows an interstitial, saves the endless best score, records the current
    /// score as the last target, grants 100 coins and counts them up in ten steps of 10.
    /// </summary>
    IEnumerator ProcessWinEndless()
    {
        yield return new WaitForSeconds(0.1f);

        VGLib.vgLib.ShowInterstitial();
        yield return new WaitForSeconds(0.5f);

        int highscore = PlayerPrefs.GetInt(GlobalData.gameMode + "", 0);
        if (highscore < GameManager.currentInstance.CurrentScore)
        {
            highscore = GameManager.currentInstance.CurrentScore;
            PlayerPrefs.SetInt(GlobalData.gameMode + "", highscore);
        }

        GameManager.currentInstance.ScoreTargetLast = GameManager.currentInstance.CurrentScore;

        int moneyStart = PlayerPrefs.GetInt("Money", 0);
        int updateMoney = PlayerPrefs.GetInt("Money", 0) + 100;
        PlayerPrefs.SetInt("Money", updateMoney);
        SoundController.sound.Win();
        GameSceneController.instance.WinPopup.SetActive(true);
        DogWin.SetActive(true);

        VGLib.vgLib.HideBanner();


        txt_levelPopWin.text = "l " + GlobalData.GetCurrentLevel().ToString();

        GameSceneController.instance.txt_WScore.text = txtCurScore.text;
        GameSceneController.instance.txt_WHiScore.text = highscore.ToString("n0");
        GameSceneController.instance.txt_Money.text = moneyStart.ToString();

        yield return new WaitForSeconds(0.8f);

        GameSceneController.instance.WinPopup.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);

        int counted = 0;
        int step = 10;
        while (counted < 100)
        {

            counted += step;
            moneyStart += step;

            if (counted > 100)
            {
                counted = 100;
            }
            GameSceneController.instance.txt_Money.text = moneyStart.ToString();
            yield return new WaitForSeconds(0.05f);
        }


    }
    #endregion
    #region kill, drop bubble list
    /// <summary>
    /// Queues a bubble for killing unless it is already in either list, so a bubble is never both
    /// killed and dropped. The lookups use List.Contains, which scans linearly.
    /// </summary>
    public void AddBubbleToKillList(Bubble b)
    {
        if (!KillList.Contains(b) && !DropList.Contains(b))
        {
            KillList.Add(b);
        }
    }

    /// <summary>
    /// Same dedupe rule as the kill list. Whichever list receives a bubble first keeps it.
    /// </summary>
    public void AddBubbleToDropList(Bubble b)
    {
        if (!KillList.Contains(b) && !DropList.Contains(b))
        {
            DropList.Add(b);
        }
    }
    #endregion

    #region event Power
    /// <summary>
    /// For each of the five boosters, shows the count label when stock is above 0, and otherwise
    /// shows the plus icon that leads to buying more.
    /// </summary>
    public void NumberOfPower()
    {
        if (SupportBubbleController.supportButton.NumberRainbow > 0)
        {
            SupportBubbleController.supportButton.text1.text = SupportBubbleController.supportButton.NumberRainbow.ToString();
            SupportBubbleController.supportButton.text1.gameObject.SetActive(true);
            SupportBubbleController.supportButton.plus1.gameObject.SetActive(false);
        }
        else
        {
            SupportBubbleController.supportButton.text1.gameObject.SetActive(false);
            SupportBubbleController.supportButton.plus1.gameObject.SetActive(true);
        }

        if (SupportBubbleController.supportButton.NumberExtend > 0)
        {
            SupportBubbleController.supportButton.text2.text = SupportBubbleController.supportButton.NumberExtend.ToString();
            SupportBubbleController.supportButton.text2.gameObject.SetActive(true);
            SupportBubbleController.supportButton.plus2.gameObject.SetActive(false);
        }
        else
        {
            SupportBubbleController.supportButton.text2.gameObject.SetActive(false);
            SupportBubbleController.supportButton.plus2.gameObject.SetActive(true);
        }

        if (SupportBubbleController.supportButton.NumberPencil > 0)
        {
            SupportBubbleController.supportButton.text3.text = SupportBubbleController.supportButton.NumberPencil.ToString();
            SupportBubbleController.supportButton.text3.gameObject.SetActive(true);
            SupportBubbleController.supportButton.plus3.gameObject.SetActive(false);
        }
        else
        {
            SupportBubbleController.supportButton.text3.gameObject.SetActive(false);
            SupportBubbleController.supportButton.plus3.gameObject.SetActive(true);
        }

        if (SupportBubbleController.supportButton.NumberBomb > 0)
        {
            SupportBubbleController.supportButton.text4.text = SupportBubbleController.supportButton.NumberBomb.ToString();
            SupportBubbleController.supportButton.text4.gameObject.SetActive(true);
            SupportBubbleController.supportButton.plus4.gameObject.SetActive(false);
        }
        else
        {
            SupportBubbleController.supportButton.text4.gameObject.SetActive(false);
            SupportBubbleController.supportButton.plus4.gameObject.SetActive(true);
        }

        if (SupportBubbleController.supportButton.NumberPlayOn > 0)
        {
            SupportBubbleController.supportButton.text5.text = SupportBubbleController.supportButton.NumberPlayOn.ToString();
            SupportBubbleController.supportButton.text5.gameObject.SetActive(true);
            SupportBubbleController.supportButton.plus5.gameObject.SetActive(false);
        }
        else
        {
            SupportBubbleController.supportButton.text5.gameObject.SetActive(false);
            SupportBubbleController.supportButton.plus5.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Booster entry point, ignored while _canPower is false. Codes: 0 rainbow, 1 extend arrow, 2
    /// nothing, 3 bomb, 4 skill, 5 play-on. Rainbow and bomb read _loadedBubble.ID, so they need a
    /// loaded bubble. When stock is 0 the game pauses and the shop opens. If stock remains but the
    /// bubble is already that type, only the sound plays.
    /// </summary>
    public void Power(int power)
    {
        if (_canPower)
        {
            #region powers item
            switch (power)
            {
                case 0:
                    SoundController.sound.UseGameItem();
                    if (SupportBubbleController.supportButton.NumberRainbow > 0 && _loadedBubble.ID != (int)BUBBLE_TYPE.TRANSPARENT)
                    {
                        if (Help.HelpGame.ArrowItem.activeSelf)
                        {
                            Help.HelpGame.HideHelpPower(0);
                        }
                        // The aim area and _canPower stay off until LightPower finishes the 1.1 s
                        // transformation, so no shot or second booster can interrupt it.
                        touchableCol.gameObject.SetActive(false);
                        GameSceneController.instance.BlueLight.SetActive(true);
                        _canPower = false;
                        StartCoroutine(LightPower(0));
                        SupportBubbleController.supportButton.NumberRainbow--;
                        NumberOfPower();
                        PlayerPrefs.SetInt("NumberRainbow", SupportBubbleController.supportButton.NumberRainbow);
                    }
                    else
                    {
                        if (SupportBubbleController.supportButton.NumberRainbow <= 0)
                        {
                            GamePaused = true;
                            isShoping = true;
                            CartController.cartController.Shop();

                        }
                    }
                    break;
                case 1:
                    SoundController.sound.UseGameItem();
                    if (SupportBubbleController.supportButton.NumberExtend > 0 && _arrowUpgrade == false)
                    {
                        if (Help.HelpGame.ArrowItem.activeSelf)
                        {
                            Help.HelpGame.HideHelpPower(1);
                            Help.HelpGame.twoTime = true;
                        }
                        GameSceneController.instance.GreenLight.SetActive(true);
                        StartCoroutine(LightPower(1));
                        // The path stays extended until StartTheGamePhase2 resets the flag, so
                        // this booster cannot be stacked in one round.
                        _arrowUpgrade = true;
                        SupportBubbleController.supportButton.NumberExtend--;
                        NumberOfPower();
                        PlayerPrefs.SetInt("NumberExtend", SupportBubbleController.supportButton.NumberExtend);
                    }
                    else
                    {
                        if (SupportBubbleController.supportButton.NumberExtend <= 0)
                        {
                            isShoping = true;
                            GamePaused = true;
                            CartController.cartController.Shop();
                        }
                    }
                    break;
                case 2:
                    //do nothing               
                    break;
                case 3:
                    SoundController.sound.UseGameItem();
                    if (SupportBubbleController.supportButton.NumberBomb > 0 && _loadedBubble.ID != (int)BUBBLE_TYPE.FIRE_BOMB)
                    {
                        if (Help.HelpGame.ArrowItem.activeSelf)
                        {
                            Help.HelpGame.HideHelpPower(3);
                            Help.HelpGame.twoTime = true;
                        }
                        touchableCol.gameObject.SetActive(false);
                        GameSceneController.instance.RedLight.SetActive(true);
                        _canPower = false;
                        StartCoroutine(LightPower(3));
                        SupportBubbleController.supportButton.NumberBomb--;
                        NumberOfPower();
                        PlayerPrefs.SetInt("NumberBomb", SupportBubbleController.supportButton.NumberBomb);
                    }
                    else
                    {
                        if (SupportBubbleController.supportButton.NumberBomb <= 0)
                        {
                            isShoping = true;
                            GamePaused = true;
                            CartController.cartController.Shop();
                        }
                    }
                    break;
                case 4:
                    // The skill fires only on a full meter. The meter then jumps to 0.7 and drains
                    // to 0 at 0.025 per 0.02 s wait, 28 steps or at least 0.56 s.
                    if (imaSkillOn.fillAmount == 1)
                    {
                        GameSceneController.instance.SkillLight.SetActive(false);
                        if (Help.HelpGame.HelpSkill.activeSelf)
                        {
                            Help.HelpGame.HideHelpSkill();
                        }
                        imaSkillOn.fillAmount = 0.7f;

                        switch (GameManager.currentInstance.Skill)
                        {
                            case 0:
                                for (int i = 0; i < 6; i++)
                                {
                                    // Removes up to six random bubbles. It takes only bubbles
                                    // within 3 rows of the lowest row and never ID 50, and stops
                                    // when none such is left. A board of six or fewer bubbles is
                                    // cleared through the else branch instead.
                                    if (_board.getBubbleList().Count > 6)
                                    {
                                        if (!_board.getBubbleList().Exists(c => Mathf.Abs(c._positionY - _board.LowestBubbleY()) <= 3 && c.ID != (int)BUBBLE_TYPE.ANIMAL)) break;
                                        // Rejection sampling: random indices are drawn until one
                                        // meets the row and ID rule. The Exists check above
                                        // ensures one does, so the while loop ends.
                                        Bubble b = _board.getBubbleList()[UnityEngine.Random.Range(0, _board.getBubbleList().Count)];

                                        while (Mathf.Abs(b._positionY - _board.LowestBubbleY()) > 3 || b.ID == (int)BUBBLE_TYPE.ANIMAL)
                                        {
                                            b = _board.getBubbleList()[UnityEngine.Random.Range(0, _board.getBubbleList().Count)];
                                        }
                                        _board.RemoveBubble(b);
                                        //drop
                                        b.DisconnectBubbleEach();
                                        if (b.ID == (int)BUBBLE_TYPE.ANIMAL)
                                        {
                                            if (b.transform.GetChild(0).tag == "SGreen" || b.transform.GetChild(0).tag == "SPink" || b.transform.GetChild(0).tag == "SBlue")
                                            {
                                                GameManager.currentInstance.CurrentDragon += 1;
                                            }
                                        }
                                        AddBubbleToDropList(b);
                                    }
                                    else
                                    {
                                        for (int j = 0; j < _board.getBubbleList().Count; j++)
                                        {
                                            Bubble b = _board.getBubbleList()[j];
                                            _board.RemoveBubble(b);
                                            //drop
                                            b.DisconnectBubbleEach();
                                            if (b.ID == (int)BUBBLE_TYPE.ANIMAL)
                                            {
                                                if (b.transform.GetChild(0).tag == "SGreen" || b.transform.GetChild(0).tag == "SPink" || b.transform.GetChild(0).tag == "SBlue")
                                                {
                                                    GameManager.currentInstance.CurrentDragon += 1;
                                                }
                                            }
                                            AddBubbleToDropList(b);

                                        }
                                    }
                                }
                                _board.isNeedUpdateDrop(true);
                                _board.isNeedUpdateBoard(true);
                                SoundController.sound.BlueDragon();
                                break;
                            case 1:
                                SoundController.sound.UseGameItem();
                                // Skill 1 turns the loaded bubble into a light bomb through
                                // LightPower(4). That path neither clears nor restores _canPower.
                                touchableCol.gameObject.SetActive(false);
                                GameSceneController.instance.YellowLight.SetActive(true);
                                StartCoroutine(LightPower(4));
                                break;
                            case 2:
                                SoundController.sound.UseGameItem();
                                // Skill 2 arms the finger. The next aim-area tap starts
                                // collection, and the release drops the bubbles collected.
                                _usingFinger = true;
                                _movingFinger = false;
                                imaFinger.SetActive(true);
                                break;
                        }
                        StartCoroutine(decreaseFillAmout());
                    }
                    break;

                case 5:
                    if (SupportBubbleController.supportButton.NumberPlayOn > 0)
                    {
                        SupportBubbleController.supportButton.NumberPlayOn--;
                        NumberOfPower();
                        PlayerPrefs.SetInt("NumberPlayOn", SupportBubbleController.supportButton.NumberPlayOn);
                        // Play-on outside endless grants 9 shots and resumes at once. In endless,
                        // playOnStory pushes the board up 3 units over 4 s and clears GameEnded
                        // afterwards. showed is reset so the low-shot warning can fire again, and
                        // a fresh waiting bubble is made.
                        if (GlobalData.gameMode != GlobalData.GameMode.ENDLESS_MODE)
                        {
                            GameManager.currentInstance.RemainBubbleShoot = 9;
                            txtBubble.gameObject.SetActive(true);
                            GameEnded = false;
                        }
                        else
                        {
                            StartCoroutine(playOnStory());
                        }
                        GameSceneController.instance.PlayOnPopup.SetActive(false);
                        Notice.SetActive(true);
                        SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        showed = false;
                        Instance.InitBubbleShoot();
                    }
                    else
                    {
                        if (SupportBubbleController.supportButton.NumberPlayOn <= 0)
                        {
                            // Without stock, the shop opens on item index 4 and GameEnded stays
                            // true.
                            GameEnded = true;
                            SupportBubbleController.supportButton.Shop.SetActive(true);
                            GameSceneController.instance.PlayOnPopup.SetActive(false);
                            SupportBubbleController.supportButton.itemBuy.sprite = SupportBubbleController.supportButton.itemBubble[4];
                            SupportBubbleController.supportButton.indexItem = 4;
                        }
                    }
                    break;
            }
            #endregion
        }
    }
    /// <summary>
    /// Plays a booster's light effect and, for rainbow, bomb and skill light bomb, recolors the
    /// loaded bubble after 1.1 s. It then re-enables the aim area. Only rainbow and bomb restore
    /// _canPower. Extend arrow only shows the hole effect after 0.55 s. The loaded bubble must
    /// still exist when the recolor runs.
    /// </summary>
    IEnumerator LightPower(int power)
    {
        switch (power)
        {
            case 0:
                GameSceneController.instance.LightBubble.SetActive(false);
                yield return new WaitForSeconds(0.55f);
                GameSceneController.instance.LightHole.SetActive(true);
                yield return new WaitForSeconds(0.55f);
                _loadedBubble.SetBubbleColor((int)BUBBLE_TYPE.TRANSPARENT,false,0);
                StartCoroutine("UpdateLightBubble");
                touchableCol.gameObject.SetActive(true);
                _canPower = true;
                break;
            case 1:
                yield return new WaitForSeconds(0.55f);
                GameSceneController.instance.LightHole.SetActive(true);
                break;
            case 3:
                GameSceneController.instance.LightBubble.SetActive(false);
                yield return new WaitForSeconds(0.55f);
                GameSceneController.instance.LightHole.SetActive(true);
                yield return new WaitForSeconds(0.55f);
                _loadedBubble.SetBubbleColor((int)BUBBLE_TYPE.FIRE_BOMB, false, 0);
                StartCoroutine("UpdateLightBubble");
                touchableCol.gameObject.SetActive(true);
                _canPower = true;
                break;
            case 4:
                GameSceneController.instance.LightBubble.SetActive(false);
                yield return new WaitForSeconds(0.55f);
                GameSceneController.instance.LightHole.SetActive(true);
                yield return new WaitForSeconds(0.55f);
                _loadedBubble.SetBubbleColor((int)BUBBLE_TYPE.LIGHT_BOMB, false, 0);
                StartCoroutine("UpdateLightBubble");
                touchableCol.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Each call queues 1/15 of the meter, so fifteen calls fill it from empty. A second call while
    /// the animation runs only adds to the pending amount.
    /// </summary>
    public void runFillAmount()
    {
        if (checkRunDrop)
        {
            bubbleDrop += (1 / 15f);
        }
        else
        {
            bubbleDrop += (1 / 15f);
            StartCoroutine(fillamout());
        }
    }

    /// <summary>
    /// Moves 0.008 from pending to the meter every 0.01 s wait. One call's 1/15 takes nine steps,
    /// since 0.0027 is still pending after eight. Reaching full lights the skill button and
    /// discards the rest. The flag is cleared so the next call starts a new run.
    /// </summary>
    public IEnumerator fillamout()
    {
        checkRunDrop = true;
        while (bubbleDrop > 0)
        {
            imaSkillOn.fillAmount += 0.008f;
            bubbleDrop -= 0.008f;
            if (imaSkillOn.fillAmount >= 1)
            {
                GameSceneController.instance.SkillLight.SetActive(true);
                break;
            }
            yield return new WaitForSeconds(0.01f);
        }
        bubbleDrop = 0f;
        checkRunDrop = false;
    }

    /// <summary>
    /// Endless play-on: GameEnded stays set during the 4 s board push so the gameplay branch stays
    /// idle until it finishes.
    /// </summary>
    public IEnumerator playOnStory()
    {
        _board.GetComponent<MovingQueue>().moveTo(_board.transform.position + new Vector3(0, 3, 0), 4f);
        yield return new WaitForSeconds(4f);
        GameEnded = false;
    }

    IEnumerator decreaseFillAmout()
    {
        while (imaSkillOn.fillAmount > 0)
        {
            imaSkillOn.fillAmount -= 0.025f;
            if (imaSkillOn.fillAmount < 0)
            {
                imaSkillOn.fillAmount = 0;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }
    #endregion

    #region moving Queue

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this controller, including intro, win and lose
    /// flows, before the tween starts.
    /// </summary>
    public void moveTo(Vector3 destination, float duration, Vector3 manipulate = default(Vector3))
    {
        StopAllCoroutines();
        StartCoroutine(tweenTo(destination, duration, manipulate));
    }

    IEnumerator tweenTo(Vector3 destination, float duration, Vector3 manipulate = default(Vector3))
    {
        yield return StartCoroutine(movingQueue.tweenTo(destination, duration, manipulate));
    }
    #endregion
    // when player minimize the application
    void OnApplicationFocus(bool focusstatus)
    {
        if (!focusstatus)
        {
            if (GameStarted && !GameEnded && !isShoping && !Help.HelpGame.isHelping)
            {
                GameSceneController.instance.Pause();
            }
        }
    }
}
