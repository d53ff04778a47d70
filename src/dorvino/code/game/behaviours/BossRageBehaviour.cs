/*
 * Speeds up a boss once, when its health ratio first drops below HealthTarget while still above
 * zero, by raising the entity's base time scale to TimeScaleTarget and, if chosen, adding a speed
 * stat modifier of the same value.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    class BossRageBehaviour : DorvinoBehaviour
    {
        [Header("Below this target boss will become enraged")]
        [Range(0f, 1f)]
        public float HealthTarget;
        public float TimeScaleTarget = 1.5f;
        public bool AlsoIncreaseMovementSpeed;


        private CharacterStats stats;
        private bool enraged;

        public override void GetReferences()
        {
            base.GetReferences();

            stats = GetComponent<CharacterStats>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            TryToRage();
        }

        private void TryToRage()
        {
            // With HealthTarget 0.5 a ratio of 0.49 triggers, but a ratio of 0 does not; enraged
            // is never reset here, so the boost is applied a single time.
            if (!enraged && stats.HealthRatio < HealthTarget && stats.HealthRatio > 0f)
            {
                enraged = true;

                SetRageState();
            }
        }

        private void SetRageState()
        {
            entity.TimeScaleBase = TimeScaleTarget;

            if (AlsoIncreaseMovementSpeed)
            {
                stats.AddStatMod("rage_state_speed_increase", Stat.Speed, TimeScaleTarget, 0);
            }            
        }
    }
}
