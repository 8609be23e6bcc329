/*
 * Lets the player aim and throw the held coin with the throw button. Pressing the button starts
 * aiming at the default angle and shows the pivot. Vertical input then turns the angle each frame
 * within its bounds, and releasing the button hides the pivot and launches the coin. The angle is
 * mirrored by the player's facing direction both for the pivot's rotation and for the launch
 * vector. Throwing without a coin only ends aiming.
 */
using UnityEngine;
using BE.PlayerInput;

namespace BE.Core
{
    [RequireComponent(typeof(InputController))]
    [RequireComponent(typeof(PlayerController))]
    public class CoinThrower : MonoBehaviour
    {
        [SerializeField] private CoinCatcher _coinCatcher;
        [Space]
        [SerializeField] private float _throwForce = 5f;
        [SerializeField] private float _defaultThrowAngle = 45f;
        [SerializeField] private float _upperAngleBound = 80f;
        [SerializeField] private float _lowerAngleBound = 20f;
        [SerializeField] private float _aimingSpeed = 3f;
        [SerializeField] private Transform _coinPivot;

        private InputController _inputController;
        private PlayerController _playerController;
        private float _throwAngle = 45f;
        private bool _isAiming;

        private void Awake()
        {
            _playerController = GetComponent<PlayerController>();
            _inputController = GetComponent<InputController>();
            
            _inputController.OnTargetingStart += HandleTargetingStart;
            _inputController.OnThrow += HandleThrow;
        }

        private void Update()
        {
            UpdateAimingAngle();
        }

        private void UpdateAimingAngle()
        {
            if(!_isAiming)
            {
                return;
            }

            // Scaled by frame time, so the aiming speed is in degrees per second at any frame
            // rate.
            float change = _inputController.VerticalInput * _aimingSpeed * Time.deltaTime;
            if (change == 0)
            {
                return;
            }
            _throwAngle += change;
            _throwAngle = Mathf.Clamp(_throwAngle, _lowerAngleBound, _upperAngleBound);
            // FacingDirection is the sign of the player's x scale, so the same angle tilts the
            // pivot the other way when the player faces left.
            _coinPivot.eulerAngles = _coinPivot.eulerAngles.With(z: _throwAngle * _playerController.FacingDirection);
        }

        private void HandleTargetingStart()
        {
            _throwAngle = _defaultThrowAngle;
            _coinPivot.eulerAngles = _coinPivot.eulerAngles.With(z: _defaultThrowAngle * _playerController.FacingDirection);
            _coinPivot.gameObject.SetActive(true);

            _isAiming = true;
        }

        private void HandleThrow()
        {
            _isAiming = false;
            _coinPivot.gameObject.SetActive(false);

            // ReleaseCoin hands out null when nothing is held.
            _coinCatcher.ReleaseCoin(out var coin);
            if (coin == null)
            {
                return;
            }

            Vector2 direction = CalculateThrowDirection();
            coin.GetComponent<Rigidbody2D>().AddForce(direction * _throwForce, ForceMode2D.Impulse);
        }

        private Vector2 CalculateThrowDirection()
        {
            Vector2 direction = Vector2.zero;

            // An angle of 45 while facing left gives a direction of about (-0.71, 0.71). This is a
            // unit vector, so the throw force alone sets the launch speed.
            direction.x = Mathf.Cos(_throwAngle * Mathf.Deg2Rad) * _playerController.FacingDirection;
            direction.y = Mathf.Sin(_throwAngle * Mathf.Deg2Rad);

            return direction;
        }

        private void OnDestroy()
        {
            if (_inputController == null) return;
            _inputController.OnTargetingStart -= HandleTargetingStart;
            _inputController.OnThrow -= HandleThrow;
        }
    }
}
