/*
 * Inspector component that pairs a named damager with its DamagerData settings and an
 * AttackValuesMod of damage modifiers.
 */
using UnityEngine;
using dorvino.code.game.buffs;

namespace dorvino.code.game.combat.datatypes
{
    public class Damager : MonoBehaviour
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+DamagerNames.Values")]
        public string DamagerName;
        public DamagerData DamagerData;
        public AttackValuesMod DamageMods;
    }
}
