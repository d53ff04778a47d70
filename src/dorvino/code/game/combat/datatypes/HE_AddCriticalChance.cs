/*
 * A hammer extension asset that raises a hammer's critical chance by CritChance when the hammer is
 * initialised. The inspector limits CritChance to the range 0 to 100.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/AddCriticalToRangedAttack")]
    public class HE_AddCriticalChance : HammerExtension
    {
        [Range(0f, 100f)]
        public float CritChance = 20f;

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            hammer.AddToCriticalChanceValue(CritChance);
        }
    }
}
