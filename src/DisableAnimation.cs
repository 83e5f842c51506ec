/*
 * Holds one-step actions for a game object, each in a parameterless method that Unity can invoke
 * by name, for example from an animation event. The actions are: switching off its Animator and
 * Animation, destroying or hiding it, adding it to a BubblePrefabManager list before hiding it,
 * moving two children to a random pair of local targets, or picking the dog animation from
 * GameplayController state. Start caches the components that DisableAnimator checks.
 */
using UnityEngine;

public class DisableAnimation : MonoBehaviour {
#region Variable
    Animator animator;
    Animation animation;
	MovingQueue movingQueue;
	/// <summary>
	/// Target coordinates chosen by MoveStarRand: X1/Y1 go to child 1 and X2/Y2 go to child 2.
	/// </summary>
	float PosX1;
    float PosY1;
    float PosX2;
    float PosY2;
    #endregion

    void Start () 
	{
		animator = GetComponent<Animator> ();
		animation = gameObject.GetComponent<Animation> ();
		movingQueue = GetComponent<MovingQueue>();
	}
    
	void DisableAnimator()
	{
        // Either component may be missing, so each is checked before being disabled.
        if (animator != null)
        {
            animator.enabled = false;
        }
        if (animation != null)
        {
            animation.enabled = false;
        }
    }
	void DestroyBubble()
    {
        Destroy(gameObject, 0.1f);
    }
    void ActiveObject()
    {
        gameObject.SetActive(false);
    }
    void ActiveObject1()
    {
        transform.parent.gameObject.SetActive(false);
    }
    void ActiveObject2()
    {
        // FlashLight needs at least nine entries, since index 8 is switched on here.
        GameSceneController.instance.FlashLight[8].SetActive(true);
        gameObject.SetActive(false);
    }

    void DisableScoreText()
	{
		// The object stays in ScoreList while inactive; the Drop and EffBreakBubble variants below
		// use their own lists.
		BubblePrefabManager._instance.ScoreList.Add(this.gameObject);
		gameObject.SetActive(false);
	}

	void DisableScoreTextDrop()
	{
		BubblePrefabManager._instance.ScoreListDrop.Add(this.gameObject);
		gameObject.SetActive(false);
	}
	void DisableEffBreakBubble()
	{
		BubblePrefabManager._instance.EffBreakBubbleList.Add(this.gameObject);
		gameObject.SetActive(false);
	}
    void MoveStarRand()
    {
        // The integer overload excludes 6, so one of the six cases is always taken; e.g. case 2
        // targets (1.5, -1) for child 1 and (-1, 0) for child 2.
        switch (Random.Range(0, 6))
        {
            case 0:
                PosX1 = 2.5f;
                PosY1 = 2.5f;
                PosX2 = -1.5f;
                PosY2 = 0f;
                break;
            case 1:
                PosX1 = -1.6f;
                PosY1 = 1.7f;
                PosX2 = 1.54f;
                PosY2 = 0f;
                break;
            case 2:
                PosX1 = 1.5f;
                PosY1 = -1f;
                PosX2 = -1f;
                PosY2 = 0f;
                break;
            case 3:
                PosX1 = -1.5f;
                PosY1 = -1f;
                PosX2 = 1.5f;
                PosY2 = 0f;
                break;
            case 4:
                PosX1 = -1f;
                PosY1 = -1.8f;
                PosX2 = -2f;
                PosY2 = 0f;
                break;
            case 5:
                PosX1 = -1.48f;
                PosY1 = 3.48f;
                PosX2 = -1.51f;
                PosY2 = 0f;
                break;
        }
        // Children at indices 1 and 2 must each carry a MovingQueue.
        transform.GetChild(1).gameObject.GetComponent<MovingQueue>().moveToLocal(new Vector3(PosX1, PosY1, 0f), 1.25f);
        transform.GetChild(2).gameObject.GetComponent<MovingQueue>().moveToLocal(new Vector3(PosX2, PosY2, 0f), 1.25f);
    }
    void AnimationDog()
    {
        // When the current dragon equals the target and the game has ended, the animator is left
        // untouched; otherwise isDogSad picks the DogSad or DogNormal state by name.
        if(GameManager.currentInstance.CurrentDragon == GameManager.currentInstance.DragonTarget && GameplayController.Instance.GameEnded)
        { 
            
        }
        else if(GameplayController.Instance.isDogSad)
        {
            Animator anim = GameplayController.Instance.DragonPosition.gameObject.GetComponent<Animator>();
            anim.Play("DogSad");
        }
        else
        {
            Animator anim = GameplayController.Instance.DragonPosition.gameObject.GetComponent<Animator>();
            anim.Play("DogNormal");
        }

    }
}
