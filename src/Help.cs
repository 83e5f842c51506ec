/*
 * Drives the in-game tutorial tips. Each tip has a Show method that activates its panel and the
 * shared Trans object and locks input. Its Hide method plays the panel's HelpOut animation and,
 * after a 0.72 s coroutine, deactivates the panel and unlocks input. The locks are spread across
 * GameplayController's touchableCol, swapBubbleCol and pencilCol, its _canPower flag, and the
 * CanvasGroup.blocksRaycasts of SupportBubbleController's buttons, so input only comes back once
 * the matching Hide has run. isHelping is raised while a tip is up. In classic mode the swap tip
 * chains into the warning tip, and the power tips form a separate four-step sequence.
 */
using UnityEngine;
using System.Collections;

public class Help : MonoBehaviour
{
		/// <summary>
		/// Static handle set in Awake. The last Help to wake is the one reached through it, and it
		/// is not cleared on destroy.
		/// </summary>
		public static Help HelpGame;
		/// <summary>
		/// Shared backdrop activated by every tip. It is a single on/off object, so any Hide that
		/// deactivates it does so even if another tip is still showing.
		/// </summary>
		public GameObject Trans;

		/// <summary>
		/// Raised from a tip's Show until its Hide coroutine finishes. HideHelpPower leaves it set
		/// for power 0 and 2.
		/// </summary>
		public bool isHelping;
		public bool isHelpSwapping;
		public GameObject HelpSwap;
		public GameObject SignalSwap;

		public bool isHelpWarning;
		public GameObject HelpWarning;

		public GameObject HelpShoot;

		public GameObject HelpRule;
		public GameObject HelpRule2;

		public GameObject HelpSkill;
		/// <summary>
		/// Set by ShowHelpSkill; nothing in this class clears it.
		/// </summary>
		public bool isHelpedSkill = false;

		public GameObject HelpHand;
		public GameObject ArrowItem;
		public GameObject HelpPencil;

		
		public bool oneTime;
		public bool twoTime;

		void Awake ()
		{
				Help.HelpGame = this;
		}
	
		public void ShowHelpSwap ()
		{
				this.isHelping = true;
				this.HelpSwap.SetActive (true);
				this.Trans.SetActive (true);

				// Turning off the pause button's raycasts keeps clicks from reaching it until
				// WaitHideHelpSwap or WaitHideWarning lifts the lock.
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				
				GameplayController.Instance._canPower = false;

				GameplayController.Instance.pencilCol.enabled = false;

				// Only the panel and Trans appear now. The tip's first child and the swap collider
				// are enabled after the delay in WaitShowHelpSwap.
				StartCoroutine (WaitShowHelpSwap ());
		}

		IEnumerator WaitShowHelpSwap ()
		{
				// 0.72 s is the delay every Show and Hide step in this class waits before changing
				// the panel again.
				yield return new WaitForSeconds (0.72f);
				this.HelpSwap.transform.GetChild (0).gameObject.SetActive (true);
				GameplayController.Instance.swapBubbleCol.enabled = true;
		}
	
		public void HideHelpSwap ()
		{
				this.HelpSwap.transform.GetChild (0).gameObject.SetActive (false);
				// Both board colliders stay off until the non-classic branch of WaitHideHelpSwap,
				// or the warning tip in classic mode, turns them back on.
				GameplayController.Instance.touchableCol.enabled = false;
				GameplayController.Instance.swapBubbleCol.enabled = false;
				this.HelpSwap.transform.GetChild (1).GetComponent<Animation> ().Play ("HelpOut");
				StartCoroutine (WaitHideHelpSwap ());
		}

		IEnumerator WaitHideHelpSwap ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpSwap.SetActive (false);
				yield return new WaitForSeconds (0.1f);
				
				// In classic mode the swap tip hands straight over to the warning tip. Trans, the
				// pause lock, _canPower and pencilCol stay locked until WaitHideWarning restores
				// them.
				if (GlobalData.gameMode == GlobalData.GameMode.CLASSIC_MODE) {
						ShowWarning ();
				} else {
						// Lifts every lock placed by ShowHelpSwap and HideHelpSwap.
						this.isHelping = false;
						this.Trans.SetActive (false);
						SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
						GameplayController.Instance._canPower = true;
						GameplayController.Instance.pencilCol.enabled = true;
						GameplayController.Instance.touchableCol.enabled = true;
						GameplayController.Instance.swapBubbleCol.enabled = true;
				}
		}
	
		public void ShowHelpShoot ()
		{
				this.isHelping = true;
				this.HelpShoot.SetActive (true);
				this.Trans.SetActive (true);

				// Unlike ShowHelpSwap, this tip leaves the pause button, _canPower and pencilCol
				// alone. Only the board colliders pause during the fade-in, and WaitShowHelpShoot
				// turns them back on.
				GameplayController.Instance.touchableCol.enabled = false;
				GameplayController.Instance.swapBubbleCol.enabled = false;
				
				StartCoroutine (WaitShowHelpShoot ());
		}

		IEnumerator WaitShowHelpShoot ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpShoot.transform.GetChild (0).gameObject.SetActive (true);
				GameplayController.Instance.touchableCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;
		}
	
		public void HideHelpShoot ()
		{
				this.HelpShoot.transform.GetChild (0).gameObject.SetActive (false);
				this.HelpShoot.transform.GetChild (1).GetComponent<Animation> ().Play ("HelpOut");
				// Trans is turned off immediately, not after the delay. isHelping stays true until
				// WaitHideHelpShoot finishes.
				this.Trans.SetActive (false);
				
				StartCoroutine (WaitHideHelpShoot ());
		}

		IEnumerator WaitHideHelpShoot ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpShoot.SetActive (false);
				this.isHelping = false;
		}
	
		/// <summary>
		/// Coroutine that the caller must start with StartCoroutine. After 0.2 s it polls every 0.1
		/// s while _flyingBubble is non-empty, holding the board colliders off. It then waits
		/// GameplayController.timeCount plus 0.5 s; for example, with timeCount 1 the panel appears
		/// 1.5 s after the list empties.
		/// </summary>
		public IEnumerator ShowRule ()
		{
				yield return new WaitForSeconds (0.2f);
				while (GameplayController.Instance._flyingBubble.Count > 0) {
						GameplayController.Instance.touchableCol.enabled = false;

						GameplayController.Instance.swapBubbleCol.enabled = false;
						yield return new WaitForSeconds (0.1f);
				}
				
				yield return new WaitForSeconds (GameplayController.timeCount + 0.5f);
				this.Trans.SetActive (true);
				this.HelpRule.SetActive (true);
				isHelping = true;
				StartCoroutine (WaitShowRule ());
		}

		IEnumerator WaitShowRule ()
		{
				// Shared by ShowRule and ShowRule2: the board colliders are off for 0.72 s after
				// the panel appears, then on again.
				yield return new WaitForSeconds (0.001f);
				GameplayController.Instance.touchableCol.enabled = false;
				
				GameplayController.Instance.swapBubbleCol.enabled = false;
				yield return new WaitForSeconds (0.72f);
				GameplayController.Instance.touchableCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;
		}
	
		public void HideRule ()
		{
				// The colliders stay off during the HelpOut animation. WaitHideRule restores them
				// and also unblocks the pause button.
				GameplayController.Instance.touchableCol.enabled = false;
				GameplayController.Instance.swapBubbleCol.enabled = false;
				this.HelpRule.transform.GetChild (0).GetComponent<Animation> ().Play ("HelpOut");
				
				StartCoroutine (WaitHideRule ());
		}

		IEnumerator WaitHideRule ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpRule.SetActive (false);
				this.Trans.SetActive (false);
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				GameplayController.Instance.touchableCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;
				this.isHelping = false;
		}

		public IEnumerator ShowRule2 ()
		{
				// Unlike ShowRule, isHelping is raised before the wait rather than when the panel
				// appears.
				this.isHelping = true;
				yield return new WaitForSeconds (0.2f);
				while (GameplayController.Instance._flyingBubble.Count > 0) {
						GameplayController.Instance.touchableCol.enabled = false;
						
						GameplayController.Instance.swapBubbleCol.enabled = false;
						yield return new WaitForSeconds (0.1f);
				}
				
				yield return new WaitForSeconds (GameplayController.timeCount + 0.5f);
				this.HelpRule2.SetActive (true);
				this.Trans.SetActive (true);
				
				// Every animal bubble moves to z -8 while this tip is shown; HideRule2 sets them
				// to -5.
				foreach (Bubble b in GameplayController.Instance._board.getBubbleList()) {
						if (b.ID == (int)BUBBLE_TYPE.ANIMAL) {
								b.transform.position = new Vector3 (b.transform.position.x, b.transform.position.y, -8f);
						}
				}

				// Besides the pause button, this tip also holds _canPower and pencilCol off;
				// WaitHideRule2 restores both.
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				GameplayController.Instance._canPower = false;
				GameplayController.Instance.pencilCol.enabled = false;
				StartCoroutine (WaitShowRule ());
		}
	
		public void HideRule2 ()
		{
				// Trans goes off at once, before the animation, while the pause and power locks
				// wait for WaitHideRule2.
				this.Trans.SetActive (false);

				foreach (Bubble b in GameplayController.Instance._board.getBubbleList()) {
						if (b.ID == (int)BUBBLE_TYPE.ANIMAL) {
								b.transform.position = new Vector3 (b.transform.position.x, b.transform.position.y, -5f);
						}
				}
				// Assumes the board list holds at least 17 bubbles. The bubble at index 16 gets z
				// -0.01, unlike the -5 the loop above gives animal bubbles.
				GameplayController.Instance._board.getBubbleList () [16].transform.position = new Vector3 (GameplayController.Instance._board.getBubbleList () [16].transform.position.x, GameplayController.Instance._board.getBubbleList () [16].transform.position.y, -0.01f);
				this.HelpRule2.transform.GetChild (0).GetComponent<Animation> ().Play ("HelpOut");
				
				StartCoroutine (WaitHideRule2 ());
		}

		IEnumerator WaitHideRule2 ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpRule2.SetActive (false);
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				GameplayController.Instance._canPower = true;
				GameplayController.Instance.pencilCol.enabled = true;
				this.isHelping = false;
		}
	
		public void ShowWarning ()
		{
				// Reached from WaitHideHelpSwap in classic mode, while Trans and the swap-tip
				// locks are still on. This method adds no locks of its own.
				this.HelpWarning.SetActive (true);
				StartCoroutine (WaitShowWarning ());
		}

		IEnumerator WaitShowWarning ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpWarning.transform.GetChild (0).gameObject.SetActive (true);
				// txtBubble moves to z -6.5 while the tip shows; HideWarning returns it to -0.84.
				GameplayController.Instance.txtBubble.transform.position = new Vector3 (GameplayController.Instance.txtBubble.transform.position.x, GameplayController.Instance.txtBubble.transform.position.y, -6.5f);
				GameplayController.Instance.touchableCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;
		}
	
		public void HideWarning ()
		{
				this.HelpWarning.transform.GetChild (1).GetComponent<Animation> ().Play ("HelpOut");
				this.HelpWarning.transform.GetChild (0).gameObject.SetActive (false);
				GameplayController.Instance.touchableCol.enabled = false;
				GameplayController.Instance.swapBubbleCol.enabled = false;

				GameplayController.Instance.txtBubble.transform.position = new Vector3 (GameplayController.Instance.txtBubble.transform.position.x, GameplayController.Instance.txtBubble.transform.position.y, -0.84f);
				StartCoroutine (WaitHideWarning ());
		}

		IEnumerator WaitHideWarning ()
		{
				yield return new WaitForSeconds (0.72f);
				// Releases every lock left by the classic-mode swap tip, which ended without
				// releasing them.
				this.isHelping = false;
				this.HelpWarning.SetActive (false);
				this.Trans.SetActive (false);
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				GameplayController.Instance._canPower = true;
				GameplayController.Instance.pencilCol.enabled = true;
				GameplayController.Instance.touchableCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;		
		}

		public void ShowHelpSkill ()
		{
				this.isHelping = true;
				this.HelpSkill.SetActive (true);
				this.Trans.SetActive (true);
				isHelpedSkill = true;
				
				// Holds the board colliders, pause, and the Boom, Rainbow, ExtendArrow and Skill
				// buttons. WaitShowHelpSkill later unblocks btn_Skill alone.
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				GameplayController.Instance.pencilCol.enabled = false;
				GameplayController.Instance.swapBubbleCol.enabled = false;
				GameplayController.Instance.touchableCol.enabled = false;

				SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				SupportBubbleController.supportButton.btn_Skill.GetComponent<CanvasGroup> ().blocksRaycasts = false;

				StartCoroutine (WaitShowHelpSkill ());
		}

		IEnumerator WaitShowHelpSkill ()
		{
				yield return new WaitForSeconds (0.72f);
				this.HelpSkill.transform.GetChild (0).gameObject.SetActive (true);
				SupportBubbleController.supportButton.btn_Skill.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		}
	
		public void HideHelpSkill ()
		{
				this.HelpSkill.transform.GetChild (0).gameObject.SetActive (false);
				this.HelpSkill.transform.GetChild (1).GetComponent<Animation> ().Play ("HelpOut");
				this.Trans.SetActive (false);
				
				StartCoroutine (WaitHideHelpSkill ());
		}

		IEnumerator WaitHideHelpSkill ()
		{
				yield return new WaitForSeconds (0.72f);
				this.isHelping = false;
				this.HelpSkill.SetActive (false);

				// btn_Skill is not touched here; it stays as WaitShowHelpSkill left it.
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				GameplayController.Instance.pencilCol.enabled = true;
				GameplayController.Instance.swapBubbleCol.enabled = true;
				GameplayController.Instance.touchableCol.enabled = true;
				SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		}

		
		/// <summary>
		/// Coroutine for the power tips, where power selects one of four steps (0 to 3); any other
		/// value only sets _canPower and isHelping and blocks pause. Each step places ArrowItem at
		/// a fixed x with y -3.26. Of Boom, Rainbow, ExtendArrow and pencilCol, each step leaves
		/// exactly one not blocked by this code.
		/// </summary>
		public IEnumerator ShowHelpPower (int power)
		{
				GameplayController.Instance._canPower = true;
				this.isHelping = true;
				SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				switch (power) {
				case 0:
						// In step 0, Rainbow is the one input of the four left unblocked.
						yield return new WaitForEndOfFrame ();
						ArrowItem.SetActive (true);
						Trans.SetActive (true);
						
						ArrowItem.transform.localPosition = new Vector3 (-1.05f, -3.26f);
						SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						GameplayController.Instance.touchableCol.enabled = false;
						
						GameplayController.Instance.swapBubbleCol.enabled = false;
						GameplayController.Instance.pencilCol.enabled = false;
						break;
				case 1:
						// Step 1 blocks ExtendArrow early. Like ShowRule, it waits for flying
						// bubbles to settle plus timeCount + 0.5 s, then points at the button and
						// unblocks it.
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						yield return new WaitForSeconds (0.2f);
						while (GameplayController.Instance._flyingBubble.Count > 0) {
								GameplayController.Instance.touchableCol.enabled = false;
								
								GameplayController.Instance.swapBubbleCol.enabled = false;
								yield return new WaitForSeconds (0.1f);
						}
						
						yield return new WaitForSeconds (GameplayController.timeCount + 0.5f);
						ArrowItem.SetActive (true);
						Trans.SetActive (true);
						
						ArrowItem.transform.localPosition = new Vector3 (-0.06f, -3.26f);
						GameplayController.Instance.touchableCol.enabled = false;
						
						GameplayController.Instance.swapBubbleCol.enabled = false;
						GameplayController.Instance.pencilCol.enabled = false;
						SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = true;
						break;
				case 2:
						yield return new WaitForEndOfFrame ();
						ArrowItem.SetActive (true);
						Trans.SetActive (true);
						
						ArrowItem.transform.localPosition = new Vector3 (2.50f, -3.26f);
						GameplayController.Instance.touchableCol.enabled = false;
						
						GameplayController.Instance.swapBubbleCol.enabled = false;
						// Step 2 keeps pencilCol on while all three item buttons are blocked.
						GameplayController.Instance.pencilCol.enabled = true;
						SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						break;
				case 3:
						yield return new WaitForEndOfFrame ();
						// Step 3 hands its setup to delayNextPower after a 0.72 s wait, leaving
						// only btn_Boom unblocked.
						StartCoroutine(delayNextPower());
						break;
				}
		}

		IEnumerator delayNextPower(){
			yield return new WaitForSeconds (0.72f);
			
			GameplayController.Instance.touchableCol.enabled = false;
			
			GameplayController.Instance.swapBubbleCol.enabled = false;
			GameplayController.Instance.pencilCol.enabled = false;
			SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = true;
			SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			ArrowItem.SetActive (true);
			Trans.SetActive (true);
			
			ArrowItem.transform.localPosition = new Vector3 (3.44f, -3.26f);
		}
	
		public void HideHelpPower (int power)
		{
				// Every step first restores the board colliders and turns Trans off.
				GameplayController.Instance.touchableCol.enabled = true;
				
				GameplayController.Instance.swapBubbleCol.enabled = true;
				Trans.SetActive (false);
				
				switch (power) {
				case 0:
						// Step 0 keeps isHelping raised, turns _canPower off, and shows HelpHand
						// in place of the arrow.
						ArrowItem.SetActive (false);
						this.HelpHand.SetActive (true);
						GameplayController.Instance._canPower = false;
			
						break;
				case 1:
						// Steps 1 and 3 end the tip but lock all item buttons, pause and
						// pencilCol, while _canPower stays on.
						this.isHelping = false;
						ArrowItem.SetActive (false);
						this.HelpHand.SetActive (true);
						GameplayController.Instance._canPower = true;
						GameplayController.Instance.pencilCol.enabled = false;
						SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						break;
				case 2:
						// Step 2 leaves ArrowItem active, isHelping set, and the item locks as
						// ShowHelpPower placed them.
						break;
				case 3:
						this.isHelping = false;
						ArrowItem.SetActive (false);
						this.HelpHand.SetActive (true);
						GameplayController.Instance._canPower = true;
						GameplayController.Instance.pencilCol.enabled = false;
						SupportBubbleController.supportButton.btn_Rainbow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Boom.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_ExtendArrow.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						SupportBubbleController.supportButton.btn_Pause.GetComponent<CanvasGroup> ().blocksRaycasts = false;
						break;
				}
		}


}
