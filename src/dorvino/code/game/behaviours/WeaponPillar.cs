/*
 * Hands out a weapon on interaction: it posts a persistent NewWeaponReceived event with the weapon
 * asset's name and the interacting entity's id, then hides its ability icon and interaction
 * prompt.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(InteractionPrompt))]
    class WeaponPillar : DorvinoBehaviour
    {
        public WeaponDefinition Weapon;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.InteractedWith:
                    var args = eventArgs as InteractedWithEventArgs;
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewWeaponReceived, new NewWeaponReceivedEventArgs { WeaponName = this.Weapon.name, EntityId = args.SourceEntity.Id });
                    // Disabling after the grant means the pillar offers its weapon only until it
                    // is re-enabled through Enable.
                    Enable(false);
                    break;
            }
        }

        public void Enable(bool enabled)
        {
            EnableAbilityIcon(enabled);
            EnableInteractionPrompt(enabled);
        }

        private void EnableInteractionPrompt(bool enabled)
        {
            var prompt = GetComponent<InteractionPrompt>();
            prompt.Activate(enabled);
        }

        private void EnableAbilityIcon(bool enabled)
        {
            // Needs a direct child named ability; Find returns null otherwise and this line
            // throws.
            var ability_icon = transform.Find("ability").gameObject;
            ability_icon.SetActive(enabled);
        }
    }
}
