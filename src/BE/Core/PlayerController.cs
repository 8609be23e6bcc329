/*
 * Drives a player's rigidbody from input on each physics step: the gravity scale is set first,
 * then horizontal velocity and facing, then the animator values. Jumps come from the input's
 * OnJump event and apply only when grounded. Carrying a coin cuts run speed to a fraction and
 * swaps the jump force for a separate, carrying value.
 */
using UnityEngine;
using BE.PlayerInput;

namespace BE.Core
{
	/// <summary>
	/// Handles player's movement based on the input.
	/// </summary>
	[RequireComponent(typeof(InputController))]
	[RequireComponent(typeof(Rigidbody2D))]
	[RequireComponent(typeof(GroundChecker))]
	public class PlayerController : MonoBehaviour
	{
		[Header("Movement settings")]
		[Space]
		[SerializeField] private float _movementSpeed = 1f;
		[Range(0, 1f)]
		[SerializeField] private float _carryingMovementPercentage = 0.3f;
		
		[Header("Jump settings")]
		[Space]
		[SerializeField] private CoinCatcher _coinCatcher;
		[SerializeField] private float _jumpForce = 15f;
		[SerializeField] private float _carryingJumpForce = 5f;
		[SerializeField] private float _fallGravityScale = 2.5f;
		[SerializeField] private float _jumpGravityScale = 2f;
		[SerializeField] private float _maxFallSpeed = -5f;
		[SerializeField] private Animator _animator;

		private InputController _inputController;
		private Rigidbody2D _rigidbody;
		private GroundChecker _groundChecker;
		private AudioSource _audioSource;

		private bool HasCoin => _coinCatcher.HasCoin;
		/// <summary>
		/// UpdateMovement sets the x scale to 1 or -1 once input leaves the dead zone, so this acts
		/// as a facing sign that the thrower reads.
		/// </summary>
		public float FacingDirection => transform.localScale.x;

		private void Awake()
		{
			// Jump is subscribed only if the input component exists; OnDestroy unsubscribes under
			// the same condition.
			if(TryGetComponent(out _inputController))
			{
				_inputController.OnJump += HandleJump;
			}
			_rigidbody = GetComponent<Rigidbody2D>();
			_groundChecker = GetComponent<GroundChecker>();
			_audioSource = GetComponent<AudioSource>();
		}

		private void FixedUpdate()
		{
			UpdateGravityScale();
			UpdateMovement();
			UpdateAnimator();
		}

		/// <summary>
		/// Changes the gravity scale of the player based on some conditions.
		/// </summary>
		private void UpdateGravityScale()
		{
			// If player is moving towards ground
			bool gravityAlreadyChanged = _rigidbody.gravityScale == _fallGravityScale;
			// Falling takes priority: a heavier gravity while moving down makes the descent faster
			// than the rise.
			if (_rigidbody.velocity.y < 0)
			{
				if (!gravityAlreadyChanged)
					_rigidbody.gravityScale = _fallGravityScale;
				return;
			}

			// If player is holding jump button
			if(_inputController.JumpPressed)
			{
				// Holding jump while rising keeps normal gravity, so a longer press gives a higher
				// jump. Letting go switches to the jump scale, default 2, and cuts the rise short.
				gravityAlreadyChanged = _rigidbody.gravityScale == 1f;
				if (!gravityAlreadyChanged)
				{
					_rigidbody.gravityScale = 1f;
				}

				return;
			}

			// If player is not holding jump button
			if(_rigidbody.gravityScale == _jumpGravityScale)
			{
				return;
			}
			_rigidbody.gravityScale = _jumpGravityScale;
		}

		/// <summary>
		/// Handles the movement by using both input and the ground check.
		/// </summary>
		private void UpdateMovement()
		{
			// Facing direction
			float xValue = _inputController.HorizontalInput;
			// Inputs within 0.1 of zero keep the current facing.
			if (xValue > 0.1f)
			{
				transform.localScale = transform.localScale.With(x: 1f);
			}
			else if (xValue < -0.1f)
			{
				transform.localScale = transform.localScale.With(x: -1f);
			}
			
			// Movement
			Vector2 velocity = _rigidbody.velocity;
			float movementPercentage = HasCoin ? _carryingMovementPercentage : 1f;
			// Horizontal speed is overwritten on every step: full input 1 with speed 1 while
			// carrying at 0.3 gives 0.3.
			velocity.x = xValue * _movementSpeed * movementPercentage;
			velocity.y = _rigidbody.velocity.y;
			// Fall speed is capped: with the default -5, any faster downward speed is clamped to
			// -5.
			if (velocity.y < _maxFallSpeed) velocity.y = _maxFallSpeed;

			_rigidbody.velocity = velocity;
		}
		private void UpdateAnimator()
		{
			_animator.SetFloat("absoluteVelocityX", Mathf.Abs(_rigidbody.velocity.x));
			_animator.SetFloat("velocityY", _rigidbody.velocity.y);
			_animator.SetBool("hasCoin", HasCoin);
		}

		private void HandleJump()
		{
			if (!_groundChecker.IsGrounded)
			{
				return;
			}

			float force = HasCoin ? _carryingJumpForce : _jumpForce;
			_rigidbody.AddForce(Vector2.up * force, ForceMode2D.Impulse);
			_audioSource.Play();
		}

		private void OnDestroy()
		{
			if (_inputController == null) return;

			_inputController.OnJump -= HandleJump;
		}
	}
}
