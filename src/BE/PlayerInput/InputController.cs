using UnityEngine;

namespace BE.PlayerInput
{
    /// <summary>
    /// An input class that we'll use for handling input events in our gameplay.
    /// </summary>
    public class InputController : MonoBehaviour
    {
        /// <summary>
        /// The name of the horizontal axis.
        /// </summary>
        [SerializeField] private string _horizontalAxisName = "";
        /// <summary>
        /// The name of the vertical axis.
        /// </summary>
        [SerializeField] private string _verticalAxisName = "";
        /// <summary>
        /// The name of the jump button.
        /// </summary>
        [SerializeField] private string _jumpButtonName = "";
        /// <summary>
        /// The name of the target throw button.
        /// </summary>
        [SerializeField] private string _throwButtonName = "";

        /// <summary>
        /// Fires once on the frame the jump button goes down, not while it is held.
        /// </summary>
        public event System.Action OnJump;
        /// <summary>
        /// Pressing throw starts aiming; OnThrow follows on release.
        /// </summary>
        public event System.Action OnTargetingStart;
        public event System.Action OnThrow;

        /// <summary>
        /// The horizontal input for the player.
        /// </summary>
        public float HorizontalInput { get; private set; }
        /// <summary>
        /// The vertical input for the player.
        /// </summary>
        public float VerticalInput { get; private set; }

        /// <summary>
        /// Whether the player is currently pressing the jump key.
        /// </summary>
        public bool JumpPressed { get; private set; }

        /// <summary>
        /// Whether the player is currently pressing the throw coin key.
        /// </summary>
        public bool ThrowPressed { get; private set; }

        private void Awake()
        {
            HorizontalInput = 0f;
            VerticalInput = 0f;
            JumpPressed = false;
            ThrowPressed = false;
        }

        /// <summary>
        /// An empty axis or button name from the inspector makes the Input calls fail, so each name
        /// must be set per player.
        /// </summary>
        private void Update()
        {
            // Raw axes give -1, 0 or 1 with no smoothing.
            HorizontalInput = Input.GetAxisRaw(_horizontalAxisName);
            VerticalInput = Input.GetAxisRaw(_verticalAxisName);
            JumpPressed = Input.GetButton(_jumpButtonName);
            ThrowPressed = Input.GetButton(_throwButtonName);

            if (Input.GetButtonDown(_jumpButtonName))
            {
                OnJump?.Invoke();
            }

            if(Input.GetButtonDown(_throwButtonName))
            {
                OnTargetingStart?.Invoke();
            }

            // GetButtonUp fires on release, so a throw always follows a prior targeting start
            // unless input was disabled in between.
            if(Input.GetButtonUp(_throwButtonName))
            {
                OnThrow?.Invoke();
            }
        }
    }
}
