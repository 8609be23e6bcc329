/*
 * Reports each frame whether an unrotated box of the set size at this position overlaps any
 * collider on the ground layers.
 */
using UnityEngine;

namespace BE.Core
{
    public class GroundChecker : MonoBehaviour
    {
        [SerializeField] private Vector2 _checkBoxSize = Vector2.zero;
        [SerializeField] private LayerMask _groundCheckMask;

        public bool IsGrounded { get; private set; }

        private void Awake()
        {
            // Run at wake as well, so IsGrounded is correct before the first Update.
            CheckForGround();
        }

        private void Update()
        {
            CheckForGround();
        }

        /// <summary>
        /// Checks whether the ground is under the player.
        /// </summary>
        private void CheckForGround()
        {
            Collider2D collider = Physics2D.OverlapBox(transform.position, _checkBoxSize, 0f, _groundCheckMask);
            IsGrounded = collider != null;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            // Draws the same box in the editor so its size can be tuned.
            Gizmos.DrawWireCube(transform.position, _checkBoxSize);
        }
    }
}
