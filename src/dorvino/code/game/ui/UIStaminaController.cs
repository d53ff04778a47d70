/*
 * Keeps a stamina bar and its current/max number labels in step with a player's CharacterStats.
 * Update polls the stats, redraws the fill when the ratio or maximum changes, and rewrites each
 * label only when its rounded source value changed. It also handles persistent bus events: a newly
 * spawned player retargets the bar to that player's stats, and a shake request plays a sound and
 * shakes the bar unless a shake is already running.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class UIStaminaController : MonoBehaviour
    {
        public TextMeshProUGUI StaminaCurrentValue;
        public TextMeshProUGUI StaminaMaxValue;
        public Image ZaldezoStaminaBar;

        // Events
        private DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;
        private DorvinoBusSystem.FrameEventCallback ShakeStaminaBar_cb;

        private CharacterStats characterStats;
        private bool uiAvailable = false;
        private bool isDuringStaminaFlashing = false;

        /// <summary>
        /// -1 marks the last shown values as unknown so the next change always rewrites both
        /// labels; SetStats sets them back to -1 when the target player changes.
        /// </summary>
        private float lastStamina = -1;
        private float lastMaxStamina = -1;

        private float maxStamina;
        private float currentStamina;

        /// <summary>
        /// Writes the fill and both labels immediately from the new stats, so the bar is correct
        /// before the next Update comparison.
        /// </summary>
        public void SetStats(CharacterStats stats)
        {
            lastStamina = -1;
            lastMaxStamina = -1;

            characterStats = stats;
            ZaldezoStaminaBar.fillAmount = characterStats.StaminaRatio;
            // Labels show values rounded up, so 12.1 stamina displays as 13.
            StaminaCurrentValue.text = Mathf.Ceil(characterStats.CurrentStamina).ToString();
            StaminaMaxValue.text = Mathf.Ceil(characterStats[Stat.MaxStamina]).ToString();
        }

        private void Start()
        {
            OnNewPlayerSpawned_cb = OnNewPlayerSpawned;
            ShakeStaminaBar_cb = ShakeStaminaBar;
        }

        private void Update()
        {
            if (ZaldezoStaminaBar && characterStats)
            {
                // Doesn't make sense to calculate it every frame for every player switch.
                if (ZaldezoStaminaBar.fillAmount != characterStats.StaminaRatio
                    || maxStamina != characterStats[Stat.MaxStamina])
                {
                    maxStamina = characterStats[Stat.MaxStamina];

                    ZaldezoStaminaBar.fillAmount = characterStats.StaminaRatio;
                    currentStamina = characterStats.CurrentStamina;

                    if (lastStamina != currentStamina)
                    {
                        StaminaCurrentValue.text = Mathf.Ceil(characterStats.CurrentStamina).ToString();
                        lastStamina = currentStamina;
                    }

                    if (lastMaxStamina != maxStamina)
                    {
                        StaminaMaxValue.text = Mathf.Ceil(characterStats[Stat.MaxStamina]).ToString();
                        lastMaxStamina = maxStamina;
                    }
                }
            }

            // Events are processed after the bar update, so a player spawned this frame is picked
            // up on the next frame's refresh.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, "stamina_bar", OnNewPlayerSpawned_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShakeStaminaBarUI, "stamina_bar", ShakeStaminaBar_cb);
        }

        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as PlayerRefEventArgs;

            var statsComp = args.Player.GetComponent<CharacterStats>();

            // SetStats only runs when the spawned player's stats differ from the current ones, so
            // a repeated spawn event for the same player does not reset the labels.
            if (statsComp != characterStats)
            {
                SetStats(statsComp);
            }
        }

        private void ShakeStaminaBar(DorvinoEventArgs eventArgs)
        {
            // The sound plays on every shake request, even when the shake itself is skipped below.
            DorvinoEventsHelper.PostUISoundEvent(UISfx.LuckNotAvailable);

            if (isDuringStaminaFlashing)
                return;

            isDuringStaminaFlashing = true;

            // A one-second position shake; ShakeDone clears the flag on completion so the next
            // request can shake again.
            Tween tween = ShortcutExtensions.DOShakePosition(ZaldezoStaminaBar.transform, 1.0f);
            tween.OnComplete(ShakeDone);
        }

        private void ShakeDone()
        {
            isDuringStaminaFlashing = false;
        }
    }
}
