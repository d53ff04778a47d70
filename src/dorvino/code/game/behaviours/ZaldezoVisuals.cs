/*
 * Keeps Zaldezo's hand, hammer, tool and magic item graphics and the hammer-head trail in step
 * with equipment events. Each self event goes to a handler that passes the matching item to
 * EquipmentUtility. Hammer release and return hide or show the hammer with a trail fade, and an
 * animation event toggles the trail instantly. Changed weapons and magic items also post
 * persistent events so displays outside this entity update.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data;
using dorvino.code.game.items;
using Spine.Unity;
namespace dorvino.code.game.behaviours {
    class ZaldezoVisuals : DorvinoBehaviour {
        [Header("Hammer VFX")]
        public GameObject BoneTransform = default;
        /// <summary>
        /// Created the first time a non-null hammer is set, under BoneTransform; its children are
        /// the spawned enhancement visuals.
        /// </summary>
        private GameObject trailRoot = default;
        private EquipmentUtility equipment;

        public override void GetReferences() {
            base.GetReferences();
            equipment = GetComponent<EquipmentUtility>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.HammerReturned:
                    HammerReturnedHandler(eventArgs);
                    break;
                case DorvinoEvents.HammerReleased:
                    HammerReleasedHandler(eventArgs);
                    break;
                case DorvinoEvents.SecondaryWeaponChanged:
                    OnSecondaryWeaponChanged(eventArgs);
                    break;
                case DorvinoEvents.HammerChanged:
                    OnHammerChanged(eventArgs);
                    break;
                case DorvinoEvents.MagicItemChanged:
                    OnMagicItemChanged(eventArgs);
                    break;
                case DorvinoEvents.AnimationEvent:
                    OnAnimationEvent(eventArgs);
                    break;
            }
        }

        public void ShowOldHand()
        {
            // The tool is unequipped first, so the graphics update below reads the inventory's
            // tool after unequipping.
            DorvinoGame.CurrentGame.Player.Inventory.UnequipTool(entity);
            equipment.SetOldHandVisibility(true);
            UpdateToolGraphics(null);
        }

        public void RefreshToolGraphics()
        {
            equipment.SetOldHandVisibility(false);
            UpdateToolGraphics(null);
        }

        private void OnAnimationEvent(DorvinoEventArgs eventArgs) {
            var args = eventArgs as AnimationEventArgs;
            if(args.AnimationEvent == Strings.AnimationEvents.HammerTrailEnabled) {
                // IntParam 1 shows the trail and any other value hides it, both without fading.
                var visibility = args.IntParam == 1;
                ToggleHammerTrailVisibility(visibility, quick: true);
            }
        }

        private void OnSecondaryWeaponChanged(DorvinoEventArgs eventArgs) {
            var args = eventArgs as WeaponChangedEventArgs;
            UpdateToolGraphics(args.NewWeapon);

            // Posted with null arguments, as a signal only.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateWeaponsDisplay, null);
        }

        private void OnHammerChanged(DorvinoEventArgs eventArgs) {
            var args = eventArgs as WeaponChangedEventArgs;
            SetHammerGraphics(args.NewWeapon);
            // The hammer is shown after its graphics and trail are rebuilt, so the new trail is
            // the one that fades in.
            ShowHammerInHand();

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateWeaponsDisplay, null);
        }

        private void OnMagicItemChanged(DorvinoEventArgs eventArgs) {
            var args = eventArgs as MagicItemChangedEventArgs;
            UpdateMagicItemGraphics(args.MagicItemId);

            // The same arguments are posted again as a persistent event, so listeners outside this
            // entity also see the change.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.MagicItemChanged, eventArgs);
        }

        private void HideHammerInHand() {
            equipment.SetHammerVisibility(false);
            ToggleHammerTrailVisibility(false, quick: false);
        }

        private void ShowHammerInHand() {
            var hammer = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            // With no hammer equipped, neither the hammer nor its trail is shown.
            if (hammer == null)
                return;

            equipment.SetHammerVisibility(true);
            ToggleHammerTrailVisibility(true, quick: false);
        }

        private void SetHammerGraphics(Weapon hammer) {
            equipment.SetHammerGraphics(hammer);
            CreateHammerTrail(hammer);
        }

        private void UpdateToolGraphics(Weapon weapon = null) {
            // A null weapon falls back to the inventory's equipped tool.
            if (weapon == null) weapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;

            equipment.SetToolGraphics(weapon);
        }

        private void UpdateMagicItemGraphics(string magicItemId = null) {
            Item item;
            // A null id means the inventory's equipped magic item.
            if (magicItemId == null)
                item = GetMagicItem();
            else
                item = Globals.Content.Items.GetById(magicItemId);

            equipment.SetMagicGraphics(item);
        }

        private void HammerReleasedHandler(DorvinoEventArgs eventArgs) {
            HideHammerInHand();
        }

        private void HammerReturnedHandler(DorvinoEventArgs eventArgs) {
            ShowHammerInHand();
        }
        
        private Item GetMagicItem() {
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            // A null or empty id means no magic item, so null is passed on to the graphics.
            if (string.IsNullOrEmpty(inventory.EquippedMagicItem))
                return null;
            else {
                return Globals.Content.Items.GetById(inventory.EquippedMagicItem);
            };
        }
                
        #region Hammer VFX

        private void CreateHammerTrail(Weapon hammer) {
            // Old visuals are recycled first, even when the new hammer is null.
            ClearTrail();

            if (hammer == null)
                return; // No hammer no trail

            if (!trailRoot) {
                trailRoot = new GameObject("hammer_head_vfx");
                // Parented to the bone so the visuals follow it in animation.
                trailRoot.transform.parent = BoneTransform.transform;
                trailRoot.transform.localPosition = Vector2.zero;
            }

            if(hammer != null) {
                // There is one visual for each forged enhancement whose definition exists and has
                // WeaponHeadVisuals; the others add nothing.
                foreach(string enchantment in hammer.Data.ForgedEnhancements) {
                    var def = Globals.Content.Enhancements.GetById(enchantment);
                    if (def && def.WeaponHeadVisuals != null) {
                        def.WeaponHeadVisuals.Spawn(trailRoot.transform);
                    };
                }
            }
        }

        private void ToggleHammerTrailVisibility(bool visibility, bool quick = false) {
            if (!trailRoot)
                return;

            // Quick mode switches the whole root on or off, while the fade mode leaves the root's
            // active state unchanged.
            if (quick) {
                trailRoot.SetActive(visibility);
            }
            else {
                foreach (Transform child in trailRoot.transform) {
                    // Every child under the root must carry a HammerTrail for the fades to run.
                    var trail = child.GetComponent<HammerTrail>();
                    if (visibility) {
                        trail.FadeIn();
                    }
                    else {
                        trail.FadeOut();
                    }
                }
            }
        }

        private void ClearTrail() {
            if (!trailRoot)
                return;

            foreach (Transform child in trailRoot.transform) {
                // The root object itself is kept and reused.
                child.Recycle();
            }
        }
        #endregion
    }
}
