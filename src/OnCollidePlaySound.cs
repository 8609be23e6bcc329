using UnityEngine;

public class OnCollidePlaySound : MonoBehaviour
{
	private AudioSource _audioSource;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // The engine's null check skips playback when the object has no AudioSource or it was destroyed.
        if (_audioSource != null) _audioSource.Play();
    }

	private void Start()
    {
		 _audioSource = GetComponent<AudioSource>();
    }

	private void Update() {}
}
