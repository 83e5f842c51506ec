/*
 * Plays sound effects by name: each method hands one fixed clip name to AudioController.Play, and
 * Awake puts the component in the static sound field, where the latest SoundController to wake
 * replaces any earlier one.
 */
using UnityEngine;

/// <summary>
/// The game's sound effects, each played by name through AudioController.
/// </summary>
public class SoundController : MonoBehaviour
{
	public static SoundController sound;

	void Awake()
	{
		sound = this;
	}

	public void Click() { AudioController.Play("click"); }
	public void DockOver() { AudioController.Play("dockover"); }
	public void WarningSound() { AudioController.Play("warning"); }
	public void PinkDragon() { AudioController.Play("pinkdragon"); }
	public void BlueDragon() { AudioController.Play("bluedragon"); }
	public void Exchange() { AudioController.Play("exchange"); }
	public void Fail() { AudioController.Play("fail"); }
	public void MenuPop() { AudioController.Play("menupop"); }
	public void Win() { AudioController.Play("win"); }
	public void UseGameItem() { AudioController.Play("usegameitem"); }
}
