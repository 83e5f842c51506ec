using UnityEngine;

/// <summary>
/// The background music of a scene; it starts with the scene.
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController music;
	public AudioSource audioSource;

	void Awake()
	{
		music = this;
	}

	void Start()
	{
		audioSource.Play();
	}
}
