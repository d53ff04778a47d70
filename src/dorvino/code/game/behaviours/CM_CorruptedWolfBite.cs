using UnityEngine;
using UnityEngine.Serialization;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// summary: Class designed to describe attack behaviour of Wolf.
    /// </summary>
    public class CM_CorruptedWolfBite : CombatMoveScript
    {
        /// <summary>
        /// summary: The spawn offset from the source entity towards the target.
        /// </summary>
        public float SpawnOffset = .8f;
        /// <summary>
        /// summary: The objects to be spawned.
        /// </summary>
        public GameObject SpawnPrefab;
        private Vector3 targetPos;
        /// <summary>
        /// summary: Determines what happens on every animation event. Start stores current target position, Peak spawns bite.
        /// </summary>
        public override void OnAnimationEvent(string animationName, string eventName,
            float floatParam, int intParam, string stringParam)
        {
            switch (eventName)
            {
                case "Start":
                    // The target position is captured at "Start", so a target that moves before
                    // "Peak" is not tracked.
                    targetPos = state.CurrentTarget.position;
                    break;
                case "Peak":
                    // If the stored position equals the source position, Normalize returns zero
                    // and the bite spawns on the source itself.
                    var spawnPos = sourceEntity.transform.position + Vector3.Normalize(targetPos - sourceEntity.transform.position) * SpawnOffset;
                    SpawnPrefab.Spawn(spawnPos);
                    break;
            }
        }
    }
}
