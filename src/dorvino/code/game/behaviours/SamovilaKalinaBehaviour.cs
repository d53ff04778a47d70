/*
 * Records that the entity was destroyed: a Destroyed event sets isAlive to false. The CombatMoves
 * reference is cached in GetReferences.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using DG.Tweening;
using dorvino.code.game.ui;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.combat;
using Spine.Unity;

namespace dorvino.code.game.behaviours
{
    public class SamovilaKalinaBehaviour : DorvinoBehaviour
    {
        private CombatMoves cm;

        /// <summary>
        /// Starts true and, within this class, only ever changes from true to false.
        /// </summary>
        private bool isAlive = true;

        public override void GetReferences()
        {
            base.GetReferences();
            cm = GetComponent<CombatMoves>();
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if(eventId == DorvinoEvents.Destroyed)
            {
              isAlive = false;
            }
        }
    }
}
