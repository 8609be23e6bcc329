/*
 * Switches a coin between a free physics body and a held object. Holding turns off its colliders
 * and gravity, releasing turns them back on, and both reset its velocity and pick the matching
 * animation.
 */
using UnityEngine;

namespace BE.Core
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class CoinController : MonoBehaviour
    {
        private Collider2D _collider;
        private Rigidbody2D _rigidbody;
        private Collider2D _soundTrigger;
        private Animator _animator;

        public bool IsCatched { get; private set; }

        private void Awake()
        {
            _collider = GetComponent<Collider2D>();
            _rigidbody = GetComponent<Rigidbody2D>();
            _soundTrigger = transform.Find("SoundCtrl").GetComponent<Collider2D>();
            _animator = GetComponent<Animator>();
            IsCatched = false;
        }

        public void SetCatched(bool catched)
        {
            _collider.enabled = !catched;
            _soundTrigger.enabled = !catched;
            _rigidbody.gravityScale = catched ? 0 : 1f;
            // Velocity is zeroed either way, so a released coin starts at rest until a thrower
            // adds force.
            _rigidbody.velocity = Vector2.zero;
            IsCatched = catched;

            if(catched)
            {
                _animator.Play("CoinIdle");
            }
            else
            {
                _animator.Play("CoinSpinning");
            }
        }
    }
}
