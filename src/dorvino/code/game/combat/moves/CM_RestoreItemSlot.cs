/*
 * When the move is canceled, makes the source entity's hammer visible again through its
 * EquipmentUtility.
 */
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    internal class CM_RestoreItemSlot : CombatMoveScript
    {
        public override void OnCanceled()
        {
            base.OnCanceled();
            EquipmentUtility equipment = sourceEntity.GetComponent<EquipmentUtility>();
            equipment.SetHammerVisibility(true);
        }
    }
}
