/*
 * Fires the win event, with an optional sound, when something enters its trigger; with _onlyOnCoin
 * set, only objects that carry a coin component count.
 */
using UnityEngine;

namespace BE.Core
{
    [RequireComponent(typeof(Collider2D))]
    public class CoinTrigger : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Events.UnityEvent _onWin;
        [SerializeField] private bool _onlyOnCoin;

        private AudioSource _audioSource;

        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_onlyOnCoin)
            {
                if (!other.TryGetComponent<CoinController>(out var _))
                {
                    return;
                }
            }

            // A missing AudioSource only means no sound is played.
            if (_audioSource != null) _audioSource.Play();
            _onWin?.Invoke();
        }
    }
}
