/*
 * Turns a CraftWeapon persistent event into a forging move and then into the reward. OnCraftWeapon
 * stores the requested weapon and asks the entity to start the ZaldezoForgeAnvil move, cancelling
 * any current move. When that move's CombatMoveEnded event arrives, OnForgingComplete adds the
 * weapon to the inventory, reports the achievement, sets the weapon's unlock flag and shows a
 * notification. It then posts CraftingDone.
 */
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CraftingListener : DorvinoBehaviour
    {
        private const string UniqueName = "CraftingListener";
        private WeaponData weaponToBeCrafted;
        private PlayerController playerController;

        private DorvinoBusSystem.FrameEventCallback OnCraftWeapon_cb;

        private void Start()
        {
            playerController = GetComponent<PlayerController>();

            OnCraftWeapon_cb = OnCraftWeapon;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftWeapon, UniqueName, OnCraftWeapon_cb);
        }

        private void OnCraftWeapon(DorvinoEventArgs eventArgs)
        {
            var eventInfo = eventArgs as CraftWeaponEventArgs;
            // A second request that arrives before the forging move ends replaces the first, so
            // only the latest weapon is granted.
            weaponToBeCrafted = eventInfo.Weapon;

            entity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs()
            {
                CombatMoveName = "ZaldezoForgeAnvil",
                CombatMoveAction = "Undefined",
                ForceCancelCurrentMove = true
            });
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.CombatMoveEnded:
                    CombatMoveEndedEventArgs eventInfo = eventArgs as CombatMoveEndedEventArgs;
                    // Ends of other moves are ignored, so only the anvil move completes a craft.
                    if (eventInfo.Name != "ZaldezoForgeAnvil") { return; }

                    OnForgingComplete();
                    break;
                default:
                    break;
            }
        }

        private void OnForgingComplete()
        {
            // Does nothing when no weapon is pending, so an anvil move that ends with nothing
            // queued grants nothing.
            if (weaponToBeCrafted != null)
            {
                DorvinoGame.CurrentGame.Player.Inventory.AddWeapon(entity, weaponToBeCrafted, true);
                DorvinoGame.CurrentGame.Achievements.ToolCrafted(weaponToBeCrafted.WeaponId);

                var weaponDisplayName = weaponToBeCrafted.GetDisplayName();

                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(weaponToBeCrafted.GetUnlockFlag(), "true");
                Globals.Instance.GameActions.ShowNotification(entity.transform.position, enums.NotificationType.WeaponReceived, 0, weaponDisplayName);

                // The weapon is cleared before CraftingDone is posted, so a repeated end event
                // cannot grant it a second time.
                weaponToBeCrafted = null;

                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CraftingDone);
            }
        }
    }
}
