/*
 * Holds one coin at a pivot whose height follows the parent's stamina, picks coins up on trigger
 * contact and lets them go on request. Each physics step first moves the pivot and then snaps the
 * held coin onto it, so the coin follows the pivot's new place. Catch and release change the
 * coin's state through SetCatched and raise OnCoinCatched or OnCoinReleased, which stamina
 * tracking listens to. After a release the trigger is switched off for a while so the coin can get
 * clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BE.Core
{
    [RequireComponent(typeof(Collider2D))]
    public class CoinCatcher : MonoBehaviour
    {
        [SerializeField] private Transform _coinPivotUpper;
        [SerializeField] private Transform _coinPivotLower;

        [SerializeField] private Transform _coinPivot;
        [SerializeField] private float _releaseDisableLength = 1f;

        private Collider2D _collider;
        private CoinController _coin;
        private StaminaController _staminaController;

        public bool HasCoin => _coin != null;

        public event System.Action OnCoinCatched;
        public event System.Action OnCoinReleased;

        private void Awake()
        {
            _collider = GetComponent<Collider2D>();
            // Forced to be a trigger so that contacts arrive as OnTriggerEnter2D instead of
            // blocking the coin.
            _collider.isTrigger = true;
            _staminaController = GetComponentInParent<StaminaController>();
        }

        private void FixedUpdate()
        {
            UpdatePivotPosition();
            UpdateCoinPosition();
        }

        private void UpdatePivotPosition()
        {
            // The pivot sits at the upper point at full stamina and sinks toward the lower one as
            // stamina drops: with upper y 2, lower y 0 and stamina 0.75, the offset is 0.5 and the
            // pivot y is 1.5.
            float yOffset = (_coinPivotUpper.position.y - _coinPivotLower.position.y) * (1 - _staminaController.StaminaPercentage);
            _coinPivot.position = _coinPivot.position.With(y: _coinPivotUpper.position.y - yOffset);
        }

        private void UpdateCoinPosition()
        {
            if (_coin == null)
            {
                return;
            }

            _coin.transform.position = _coinPivot.position;
        }

        /// <summary>
        /// Releases the coin, if any
        /// </summary>
        /// <param name="coin">The released coin.</param>
        public void ReleaseCoin(out CoinController coin)
        {
            coin = null;
            if (_coin == null)
            {
                return;
            }

            coin = _coin;
            _coin.SetCatched(false);
            _coin = null;
            OnCoinReleased?.Invoke();

            // Keeps the coin that was just released from being caught again while it is still near
            // the catcher.
            StartCoroutine(DisableCatcher());
        }

        IEnumerator DisableCatcher()
        {
            _collider.enabled = false;
            yield return new WaitForSeconds(_releaseDisableLength);
            _collider.enabled = true;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.TryGetComponent<CoinController>(out var coin))
            {
                return;
            }

            // A coin already held elsewhere is left alone.
            if (coin.IsCatched)
            {
                return;
            }

            _coin = coin;
            _coin.SetCatched(true);
            _coin.transform.position = _coinPivot.position;

            OnCoinCatched?.Invoke();
        }
    }
}
