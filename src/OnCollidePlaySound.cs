using UnityEngine;

public class OnCollidePlaySound : MonoBehaviour
{
	private AudioSource _audioSource;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // The null check skips playback when the object has no AudioSource.
        _audioSource?.Play();
    }

	private void Start()
    {
		 _audioSource = GetComponent<AudioSource>();
    }

	private void Update() {}
}
