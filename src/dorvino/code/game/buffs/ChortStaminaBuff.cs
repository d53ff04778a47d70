/*
 * Keeps the buff only while the target stays inside the room of its current combat encounter.
 * OnApply finds the nearest DorvinoRoom above the encounter and stores that room's bounds, or
 * removes the buff at once when there is no encounter. Each Update then checks the target's
 * position and removes the buff the first time it is outside.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.buffs {
    class ChortStaminaBuff : BuffEffect {

        float LeftMargin;
        float RightMargin;
        float TopMargin;
        float BottomMargin;

        bool buffRemoved;

        BuffHolder ZaldezoBH;
        PlayerCharacter playerChar;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            ZaldezoBH = buffTarget.GetComponent<BuffHolder>();
            playerChar = buffTarget.GetComponent<PlayerCharacter>();

            if (playerChar.CurrentCombatEncounter) {
                var room = GetCurrentRoom(playerChar.CurrentCombatEncounter);
                // Without a room the margins stay at 0, so only the exact origin counts as inside.
                // The first Update anywhere else removes the buff.
                if (room) {
                    // Bounds are centered on the room's position. A room at (10, 0) with Size (20,
                    // 10) gives left 0, right 20, top 5 and bottom -5.
                    LeftMargin = room.transform.position.x - room.Size.x / 2;
                    RightMargin = room.transform.position.x + room.Size.x / 2;
                    TopMargin = room.transform.position.y + room.Size.y / 2;
                    BottomMargin = room.transform.position.y - room.Size.y / 2;
                }
                

            } else {
                ZaldezoBH.RemoveBuff(GetComponent<Buff>().Id);
            }
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if (eventId == BuffEvent.Update) {
                // buffRemoved makes RemoveBuff run only once, even if more Update events arrive
                // before the buff is gone.
                if (!ZaldezoIsInRoom() && !buffRemoved) {
                    buffRemoved = true;
                    ZaldezoBH.RemoveBuff(GetComponent<Buff>().Id);
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
        }
        /// <summary>
        /// Edges are inclusive, so a position exactly on a margin still counts as inside.
        /// </summary>
        bool ZaldezoIsInRoom() {
            if (ZaldezoBH.transform.position.x < LeftMargin) return false;
            if (ZaldezoBH.transform.position.x > RightMargin) return false;
            if (ZaldezoBH.transform.position.y < BottomMargin) return false;
            if (ZaldezoBH.transform.position.y > TopMargin) return false;
            return true;
        }

        DorvinoRoom GetCurrentRoom(CombatEncounter combatEncounter) {
            // The search starts at the encounter's parent and walks upward. The nearest DorvinoRoom
            // ancestor wins.
            for (Transform tr = combatEncounter.transform.parent; tr != null; tr = tr.parent) {
                var room = tr.GetComponent<DorvinoRoom>();
                if (room) { return room; }
            }

            return null;
        }
    }
}
