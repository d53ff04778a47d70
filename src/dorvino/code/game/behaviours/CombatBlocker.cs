/*
 * Drives a single combat blocker. Raising enables the required Collider2D and raises each child
 * CombatBlockerVisuals. Lowering disables the collider, posts its bounds so the grid can be
 * refreshed, and lowers the visuals. Raising happens half a second after GetReferences or half a
 * second after OnUpdate picks up the LevelGenerationCompleted persistent event.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(Collider2D))]
    public class CombatBlocker : DorvinoBehaviour
    {
        public bool RaiseOnStart = false;
        public bool RaiseAfterLevelGenerated = false;

        Collider2D myCollider;
        CombatBlockerVisuals[] childVisuals;

        string UniqueID;
        
        public override void GetReferences()
        {
            base.GetReferences();
            myCollider = GetComponent<Collider2D>();
            // Name plus instance ID gives a key that differs between blockers sharing a name, and
            // it identifies this listener when persistent events are processed.
            UniqueID = name + GetInstanceID();
            // Visuals are collected only here, so children added later are not raised or lowered.
            childVisuals = GetComponentsInChildren<CombatBlockerVisuals>();

            if (RaiseOnStart) StartCoroutine(RaiseOnStartRoutine());
        }

        IEnumerator RaiseOnStartRoutine()
        {
            yield return new WaitForSeconds(0.5f);
            Raise();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (RaiseAfterLevelGenerated)
            {
                // This is checked on every update while the flag is set, with RaiseOnEvent handed
                // over as the callback.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueID, RaiseOnEvent);
            }
        }

        void RaiseOnEvent(DorvinoEventArgs eventArgs)
        {
            StartCoroutine(RaiseOnStartRoutine());
        }

        [ContextMenu("Raise")]
        public void Raise()
        {
            // Inactive blockers ignore both Raise and Lower, leaving the collider and visuals as
            // they were.
            if (!gameObject.activeInHierarchy) return;

            if (myCollider)
            {
                myCollider.enabled = true;
            }

            foreach(CombatBlockerVisuals childVisual in childVisuals)
            {
                childVisual.Raise(0.0f);
            }
        }

        [ContextMenu("Lower")]
        public void Lower()
        {
            if (!gameObject.activeInHierarchy) return;

            if (myCollider)
            {
                // disable collider first to remove units considered over mesh
                myCollider.enabled = false;

                //Send event that units need to be checked
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs{ ColliderBounds = myCollider.bounds });
            }

            foreach(CombatBlockerVisuals childVisual in childVisuals)
            {
                childVisual.Lower(0.0f);
            }
        }
    }
}
