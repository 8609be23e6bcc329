/*
 * Jumps the squat animation to a point set by lost stamina: full stamina plays it from the start,
 * and stamina 0.25 starts it three quarters in.
 */
using UnityEngine;

namespace BE.Core
{
    public class PlayerAnimationFunctions : MonoBehaviour
    {
        [SerializeField] private StaminaController _staminaController;
        [SerializeField] private Animator _animator;

        public void SetSquatAnimationTime()
        {
            _animator.Play("HubertSquat", -1, 1 - _staminaController.StaminaPercentage);
        }
    }
}
