/*
 * Ends a round and reloads the scene after a delay. It finds every stamina component at wake and
 * reacts to one running out by setting the other player raging. RestartLevel handles a win or a
 * loss: it picks the animation and, on a win, freezes and animates the coin. Both paths turn off
 * movement and input on every player before waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BE.LevelManagement;
using BE.PlayerInput;

namespace BE.Core
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private float _restartDelay = 2.5f;

        private StaminaController[] _playersStamina;
        private CoinController _coinController;

        private void Awake()
        {
            // Found once here, so only the players present when this object wakes are tracked.
            _playersStamina = FindObjectsOfType<StaminaController>();
            foreach (var stamina in _playersStamina)
            {
                stamina.OnStaminaDepleted += HandleStaminaDepleted;
            }

            _coinController = FindObjectOfType<CoinController>();
        }

        public void RestartLevel(bool win)
        {
            foreach (var stamina in _playersStamina)
            {
                if(!win)
                {
                    stamina.GetComponentInChildren<Animator>().SetTrigger("goRage");
                }
                else
                {
                    stamina.GetComponentInChildren<Animator>().SetTrigger("goCelebrate");
                }
                stamina.GetComponent<PlayerController>().enabled = false;
                stamina.GetComponent<InputController>().enabled = false;
            }
            if(win)
            {
                // Freezing the body keeps the coin in place while its insert animation plays.
                _coinController.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
                _coinController.GetComponent<Animator>().Play("CoinInsert");
            }
            StartCoroutine(RestartLevelWithDelay(_restartDelay));
        }

        private IEnumerator RestartLevelWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            LevelLoader.RestartLevel();
        }

        private void HandleStaminaDepleted(StaminaController stamina)
        {
            // Picks the other player: if the depleted one is first, the index is 1, otherwise it
            // is 0.
            int index = stamina == _playersStamina[0] ? 1 : 0;
            _playersStamina[index].GetComponentInChildren<Animator>().SetTrigger("goRage");
            foreach (var s in _playersStamina)
            {
                s.GetComponent<PlayerController>().enabled = false;
                s.GetComponent<InputController>().enabled = false;
            }
            StartCoroutine(RestartLevelWithDelay(_restartDelay));
        }
    }
}
