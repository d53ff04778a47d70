/*
 * Keeps a willpower bar and its current/max labels bound to a player's CharacterStats. Update sets
 * the fill from WillpowerRatio every frame, rewrites each label only when its source value
 * changed, and then handles new-player-spawned events, which always rebind to the spawned player's
 * stats. The labels are built with reused StringBuilders rounded up with Mathf.Ceil.
 */
using System.Text;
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
    class UIWillpowerController : MonoBehaviour
    {
        public TextMeshProUGUI HPCurrentValue;
        public TextMeshProUGUI HPMaxValue;
        public Image ZaldezoHealthBar;

        private CharacterStats zaldezoStats;
        private StringBuilder hpSBuilder;
        private StringBuilder hpMaxSBuilder;
        /// <summary>
        /// Last raw values written to the labels; -1 forces the next comparison to rewrite them.
        /// </summary>
        private float lastHP;
        private float lastMHP;

        // Events
        private DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;

        /// <summary>
        /// The builders are created here, so SetStats can be called before Start, but Update's text
        /// refresh needs Start to have run first.
        /// </summary>
        private void Start()
        {
            hpSBuilder = new StringBuilder();
            hpMaxSBuilder = new StringBuilder();
            lastHP = -1;
            lastMHP = -1;

            OnNewPlayerSpawned_cb = OnNewPlayerSpawned;
        }

        /// <summary>
        /// Applies the bar and both labels immediately and resets the cached values so UpdateTexts
        /// rewrites them on the next frame.
        /// </summary>
        public void SetStats(CharacterStats stats)
        {
            lastHP = -1;
            lastMHP = -1;

            zaldezoStats = stats;
            ZaldezoHealthBar.fillAmount = zaldezoStats.WillpowerRatio;
            HPCurrentValue.text = Mathf.Ceil(zaldezoStats.CurrentWillpower).ToString();
            HPMaxValue.text = Mathf.Ceil(zaldezoStats[Stat.MaxWillpower]).ToString();
        }

        private void Update()
        {
            if (zaldezoStats && ZaldezoHealthBar)
            {
                ZaldezoHealthBar.fillAmount = zaldezoStats.WillpowerRatio;
                UpdateTexts();
            }

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, "UIWillpowerController", OnNewPlayerSpawned_cb);
        }

        private void UpdateTexts()
        {
            // The comparison uses the unrounded value, so 10.2 to 10.4 rewrites the label even
            // though both display 11.
            if (lastHP != zaldezoStats.CurrentWillpower)
            {
                // Setting Length to 0 empties the builder so it can be reused without allocating a
                // new one.
                hpSBuilder.Length = 0;
                hpSBuilder.Append(Mathf.Ceil(zaldezoStats.CurrentWillpower));
                lastHP = zaldezoStats.CurrentWillpower;
                HPCurrentValue.text = hpSBuilder.ToString();
            }
            float max = zaldezoStats[Stat.MaxWillpower];
            if (lastMHP != max)
            {
                hpMaxSBuilder.Length = 0;
                hpMaxSBuilder.Append(Mathf.Ceil(max));
                lastMHP = max;
                HPMaxValue.text = hpMaxSBuilder.ToString();
            }
        }

        /// <summary>
        /// Unlike the stamina bar, this always calls SetStats, even when the spawned player's stats
        /// are the ones already bound.
        /// </summary>
        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as PlayerRefEventArgs;

            var statsComp = args.Player.GetComponent<CharacterStats>();
            SetStats(statsComp);
        }
    }
}
