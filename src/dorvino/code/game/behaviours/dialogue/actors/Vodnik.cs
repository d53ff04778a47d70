/*
 * Handles the outcomes of the Vodnik conversation in its area. Trigger checks its first parameter
 * for several substrings. "fight" starts the area's combat encounter, then plays a disappear
 * effect, disables the Vodnik and destroys its parent object. "giveRealWater" and "giveFakeWater"
 * point the area's portal at the chosen spawn point and lower the combat blocker; "lowerBlocker"
 * only lowers the blocker. The encounter and blocker are found under the grandparent object when
 * not set in the inspector.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using System.Collections;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class Vodnik : DorvinoComponent, ITriggeredActor
    {
        public CombatEncounter CombatEncounter;
        public GameObject DisappearVFX;
        public CombatBlocker blocker;

        /// <summary>
        /// Spawn point name written into the portal when the real water is given.
        /// </summary>
        [Strings.DorvinoPropertyAttribute("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string realWater;

        [Strings.DorvinoPropertyAttribute("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string fakeWater;

        IEnumerator CallToArms()
        {
            if (CombatEncounter == null)
            {
                // Searched under transform.parent.parent; if nothing is found, combat is skipped
                // and the Vodnik still disappears.
                CombatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
            }

            if (CombatEncounter != null)
            {
                CombatEncounter.StartCombat();
            }

            yield return new WaitForSeconds(0.5f);

            // The extra 0.1 second wait only happens when the effect actually spawned.
            if (DisappearVFX.SpawnAsVFX(transform) != null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            var vodnikEntity = GetComponent<Entity>();
            vodnikEntity.DisableEntity();
            // Destroys the parent, which takes this object with it.
            Destroy(transform.parent.gameObject);
        }

        public void Trigger(params string[] parameters)
        {
            // Matches on substrings, so one parameter containing several keywords runs every
            // matching branch.
            if (parameters[0].Contains("fight"))
            {
                StartCoroutine(CallToArms());
            }

            if (parameters[0].Contains("giveRealWater"))
            {
                SetPortal(realWater);
                LowerBlocker();
            }

            if (parameters[0].Contains("giveFakeWater"))
            {
                SetPortal(fakeWater);
                LowerBlocker();
            }

            if (parameters[0].Contains("lowerBlocker"))
            {
                LowerBlocker();
            }
        }

        private void LowerBlocker()
        {
            if (blocker == null)
            {
                // Looked up lazily and cached in the field; a missing blocker is skipped.
                blocker = transform.parent.parent.GetComponentInChildren<CombatBlocker>();
            }

            if (blocker != null)
            {
                blocker.Lower();
            }
        }

        private void SetPortal(string newPortal)
        {
            var portal = transform.parent.parent.GetComponentInChildren<Portal>();
            if (portal != null)
            {
                // The portal is searched again on each call rather than cached.
                portal.TargetSpawnPoint = newPortal;
            }
            else
            {
                DorvinoDebug.Log($"Trying to set portal to {newPortal}, but portal obj not found!");
            }
        }
    }
}
