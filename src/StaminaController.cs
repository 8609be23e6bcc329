/*
 * Tracks a player's stamina from 0 to 1. Once a second it drains while the linked catcher holds
 * the coin and regenerates otherwise, raising OnStaminaDepleted when it reaches zero. The bar
 * shows the value every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BE.Core;

public class StaminaController : MonoBehaviour
{
    public float DamageSpeed = 0.05f;
    public float RegenSpeed = 0.05f;
    public Slider StaminaBar;
    public CoinCatcher Catcher;

    private const float MAX_STAMINA = 1.0f;

    public float StaminaPercentage => _stamina / MAX_STAMINA;
    public event Action<StaminaController> OnStaminaDepleted;

    private bool _hasCoin = false;
    private float _stamina;

    private void Start()
    {
        _hasCoin = false;
        _stamina = MAX_STAMINA;
        Catcher.OnCoinCatched += OnCoinCatched;
        Catcher.OnCoinReleased += OnCoinThrown;
        // Starts at once and repeats every second, so DamageSpeed 0.05 empties full stamina in 20
        // seconds.
        InvokeRepeating(nameof(AdjustStamina), 0f, 1f);
    }

    private void Update()
    {
        StaminaBar.value = _stamina;
    }

    private void AdjustStamina()
    {
        if (_hasCoin && _stamina > 0)
        {
            // Clamped at 0 so that the exact-zero check below can fire.
            _stamina = Mathf.Max(_stamina - DamageSpeed, 0f);
            if(_stamina == 0)
            {
                OnStaminaDepleted?.Invoke(this);
            }
        }
        else
        {
            if (_stamina <= MAX_STAMINA)
            {
                _stamina = Mathf.Min(_stamina + RegenSpeed, MAX_STAMINA);
            }
        }
    }

    private void OnCoinCatched()
    {
        _hasCoin = true;
    }

    private void OnCoinThrown()
    {
        _hasCoin = false;
    }
}
