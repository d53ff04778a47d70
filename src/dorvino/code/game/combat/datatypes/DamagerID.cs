/*
 * Component that tags an object with a damager name chosen from the string list.
 */
using UnityEngine;


namespace dorvino.code.game.combat.datatypes
{
    public class DamagerID : MonoBehaviour
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+DamagerNames.Values")]
        public string DamagerName;
    }
}
