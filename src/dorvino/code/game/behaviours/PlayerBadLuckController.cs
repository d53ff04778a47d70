/*
 * Keeps the player's bad luck stat in step with play. Each frame it charges bad luck over time
 * while the player is in a bad-luck area and charges per blessing at a fixed interval. It also
 * swaps the lucky and unlucky state buffs when the value reaches or leaves 0 or the maximum.
 * Combat and tool self events lower weapon durability through ProcessWeaponUsed, which adds bad
 * luck when a weapon breaks, while hammer events add fixed or per-second amounts.
 */
using PixelCrushers.DialogueSystem;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.user_data;
using dorvino.code.game.buffs;
using dorvino.code.game.enums;
using dorvino.code.game.user_data.data;
using UnityEngine;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.behaviours {
    public class PlayerBadLuckController : DorvinoBehaviour {
        #region View Fields
        [Header("Bad Luck Mode")]
        public float BadLuckModeCostPerSecond = 0.1f;

        [Header("Blessings")]
        public float BlessingsUpdateInterval = 5.0f;
        public float BadLuckCostPerBlessing = 0.5f;

        [Header("Hammer Enhancements")]
        public float BadLuckPerHammerCall = 3.0f;
        public float BadLuckPerHammerCallPerSecond = 1.0f;
        public float BadLuckPerHammerEffect = 1.0f;

        [Header("Durability")]
        public float BadLuckPerWeaponBreak = 30f;

        [Header("Bad Luck State Buffs")]
        public Buff LuckyStateBuff;
        public Buff UnluckyStateBuff;
        #endregion View Fields

        #region Private Fields
        private float blessingsUpdateTimer;
        float timeToNextBadLuckHint;
        private CharacterStats playerStats;
        private BuffHolder playerBuffs;
        private string BuffSourceId = "PlayerBadLuckController";
        private bool isInBadLuckArea = false;
        /// <summary>
        /// Value seen on the previous frame. It starts at 0, which the initialization branch relies
        /// on.
        /// </summary>
        private float lastFrameBadLuck;
        #endregion Private Fields
        
        #region Initialization and Updating
        public override void GetReferences() {
            base.GetReferences();
            playerStats = GetComponent<CharacterStats>();
            playerBuffs = GetComponent<BuffHolder>();
        }

        #region updating states

        /// <summary>
        /// Bad luck is changed before the base update, and the state buffs are checked last so they
        /// see this frame's charges.
        /// </summary>
        public override void OnUpdate() {
            UpdateBadLuckMode();
            UpdateBadLuckFromBlessings();
            UpdateBadLuckStateBuffs();

            base.OnUpdate();
        }

        void UpdateBadLuckMode() {
            if (!isInBadLuckArea) {
                return;
            }

            // Per-second rate scaled by game time: 0.1 per second over 0.5 seconds adds 0.05.
            float amountToAdd = BadLuckModeCostPerSecond * DorvinoTime.GetElapsedGameTime(entity);
            playerStats.IncreaseBadLuck(amountToAdd, "Undefined");
        }

        void UpdateBadLuckStateBuffs() {
            float currentBadLuck = playerStats.CurrentBadLuck;
            // Buffs change only when the value differs from last frame's. Several checks can fire
            // together, e.g. going from max straight to 0 removes Unlucky and adds Lucky.
            if (currentBadLuck != lastFrameBadLuck) {
                if (currentBadLuck == 0) { // Just transitioned to 0
                    playerBuffs.RemoveBuff(UnluckyStateBuff.Id);
                    playerBuffs.AddBuff(LuckyStateBuff, BuffSourceId);
                }
                if (currentBadLuck >= playerStats.MaxBadLuck) { // Just transitioned to max bad luck
                    playerBuffs.AddBuff(UnluckyStateBuff, BuffSourceId);
                }
                if (lastFrameBadLuck == playerStats.MaxBadLuck) { // Just got out of max bad luck
                    playerBuffs.RemoveBuff(UnluckyStateBuff.Id);
                }
                if (lastFrameBadLuck == 0) { // Just got out of 0
                    playerBuffs.RemoveBuff(LuckyStateBuff.Id);
                }
            } else if (currentBadLuck == 0 && !playerBuffs.HasBuff(LuckyStateBuff.Id)) { // Initialization
                // At start both current and last-frame values are 0, so no transition is seen and
                // the lucky buff would not be added. Writing 1 makes the next frame see 1 against
                // 0, so a later drop back to 0 adds LuckyStateBuff.
                playerStats.CurrentBadLuck = 1;
            }
            lastFrameBadLuck = currentBadLuck;
        }
        #endregion updating states

        #endregion Initialization and Updating

        #region Public Methods

        //Set by the AddBadLuckArea component
        public void SetBadLuckEnabledArea(bool value) {
            isInBadLuckArea = value;
        }

        void ShowBadLuckNotification() {
            if (playerStats.IsLucky) {
                return;
            }
            Globals.Instance.GameActions.ShowNotification(transform.position, NotificationType.BadLuckGained, 0f, null);
        }

        void UpdateBadLuckFromBlessings() {
            if (!isInBadLuckArea) {
                return;
            }

            // Blocking dialogues would increase bad luck
            if (DialogueManager.isConversationActive) {
                return;
            }

            // The interval runs on the entity's game time, while the hint cooldown uses
            // DorvinoTime.GetElapsedTime().
            blessingsUpdateTimer -= DorvinoTime.GetElapsedGameTime(entity);
            timeToNextBadLuckHint -= DorvinoTime.GetElapsedTime();

            // The timer starts at 0, so the first charge comes on the first frame in an area where
            // game time advances, then once per BlessingsUpdateInterval. Example: 3 blessings at
            // 0.5 each add 1.5 every 5 seconds.
            if (blessingsUpdateTimer < 0) {
                blessingsUpdateTimer = BlessingsUpdateInterval;
                int blessingsCount = DorvinoGame.CurrentGame.Player.Charms.BlessingsCount;
                float amount = blessingsCount * BadLuckCostPerBlessing;
                if (amount > 0) {
                    playerStats.IncreaseBadLuck(amount, "Undefined");
                    ShowBadLuckNotification();

                    // The hint shows at most once per 600 units of its clock, and only alongside a
                    // real charge. Its timer also starts at 0, so the first charge shows it.
                    if (timeToNextBadLuckHint < 0) {
                        DorvinoEventsHelper.ShowBadLuckHint(
                            "tutorial.bad_luck.blessing",
                            true,
                            5);
                        timeToNextBadLuckHint = 600f;
                    }
                }
            }
        }
        #endregion Public Methods

        #region Events



        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.HookHit:
                    OnHookHit(eventArgs);
                    break;
                case DorvinoEvents.ZaldezoBearPawFocusPushedOther:
                case DorvinoEvents.ZaldezoBearPawPushedOther:
                    OnBearpawPushed(eventArgs);
                    break;
                case DorvinoEvents.HasHitOther:
                    HasHitOtherHandler(eventArgs);
                    break;
                case DorvinoEvents.IncreaseBadLuck:
                    OnIncreaseBadLuckFromWeapon(eventArgs);
                    break;
                case DorvinoEvents.EnemyShieldHit:
                    OnShieldWasHit(eventArgs);
                    break;
                case DorvinoEvents.CombatMoveStarted:
                    OnCombatMoveStarted(eventArgs);
                    break;
                case DorvinoEvents.WeaponDurabilityHit:
                    OnWeaponDurabilityHit(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// Shovel use is counted whenever any secondary-weapon combat move starts, not on a hit.
        /// </summary>
        private void OnCombatMoveStarted(DorvinoEventArgs eventArgs) {
            CombatMoveEventArgs evArgs = eventArgs as CombatMoveEventArgs;
            if (evArgs.Settings.WeaponType == WeaponType.Secondary) {
                ProcessToolUseIfToolIs("tool_shovel");
            }
        }

        void OnIncreaseBadLuckFromWeapon(DorvinoEventArgs eventArgs) {
            BadLuckTriggerEventArgs args = eventArgs as BadLuckTriggerEventArgs;
            BadLuckIncreaseType type = args.triggerType;
            switch (type) {
                case BadLuckIncreaseType.HammerEffect:
                    playerStats.IncreaseBadLuck(BadLuckPerHammerEffect, "Undefined");
                    break;
                case BadLuckIncreaseType.HammerCall:
                    playerStats.IncreaseBadLuck(BadLuckPerHammerCall, "Undefined");
                    ShowBadLuckNotification();
                    break;
                case BadLuckIncreaseType.HammerCallPerSecond:
                    // Scaled by this frame's game time, so an event arriving every frame adds
                    // about BadLuckPerHammerCallPerSecond per second.
                    float amountToAdd = BadLuckPerHammerCallPerSecond * DorvinoTime.GetElapsedGameTime(entity);
                    playerStats.IncreaseBadLuck(amountToAdd, "Undefined");
                    break;
            }
        }

        void OnBearpawPushed(DorvinoEventArgs eventArgs) {
            ProcessToolUseIfToolIs("tool_bearpaw");
        }
        void OnHookHit(DorvinoEventArgs eventArgs) {
            ProcessToolUseIfToolIs("tool_chained_fork");
        }
        void OnShieldWasHit(DorvinoEventArgs eventArgs) {
            ProcessToolUseIfToolIs("tool_cartwheel");
        }
        /// <summary>
        /// Only the equipped tool loses durability, only when its WeaponId matches, and no hit
        /// results are passed on.
        /// </summary>
        private void ProcessToolUseIfToolIs(string weaponId) {
            Weapon currentTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (currentTool != null && currentTool.Data != null) {
                if (currentTool.Data.WeaponId == weaponId) {
                    ProcessWeaponUsed(currentTool.Data, null);
                }
            }
        }

        void OnWeaponDurabilityHit(DorvinoEventArgs eventArgs) {
            // Routed to the same handler, so this event must also carry HitResultsEventArgs.
            HasHitOtherHandler(eventArgs);
        }

        void HasHitOtherHandler(DorvinoEventArgs eventArgs) {
            HitResultsEventArgs args = eventArgs as HitResultsEventArgs;

            // These three tools are charged through their own events (hook hit, bear paw push,
            // secondary move start), so they are skipped here to keep one use from counting twice.
            if (args.SourceWeapon != null) {
                if (args.SourceWeapon.WeaponId == "tool_chained_fork") {
                    return;
                }
                if (args.SourceWeapon.WeaponId == "tool_shovel") {
                    return;
                }
                if (args.SourceWeapon.WeaponId == "tool_bearpaw") {
                    return;
                }
                if (args.IsMelee) {
                    // Primary melee hits count only while the hammer is in hand.
                    if (args.WeaponType == WeaponType.Primary && !DorvinoGame.CurrentGame.Player.Inventory.IsHammerInHand) {
                        return;
                    }
                }
            }
            ProcessWeaponUsed(args.SourceWeapon, args);
        }

        private void ProcessWeaponUsed(WeaponData weapon, HitResultsEventArgs hitResults = null) {
            if (weapon == null) {
                return;
            }
            if (weapon.Durability <= 0) { // Already broken
                return;
            }

            // Tooltip logic
            if (weapon.LowerDurability(1f)) {
                string strVal;
                // The key becomes weapon-specific, e.g. "tutorial.durability.fragile.tool_shovel",
                // and falls back to the generic key when no localized string exists for it.
                string weaponId = weapon.WeaponId;
                string tooltip = "tutorial.durability.fragile";
                if (!string.IsNullOrEmpty(weaponId)) {
                    tooltip += "." + weaponId;
                }
                if (!LocalizedStrings.TryGetString(tooltip, out strVal)) {
                    tooltip = "tutorial.durability.fragile";
                }
                DorvinoEventsHelper.ShowGameplayHintText(tooltip, UITipDisplayManager.HintType.DurabilityHint);
            }

            // A weapon breaks only when its durability is used up and the weapon allows it. A
            // successful break adds BadLuckPerWeaponBreak, while a refused one sets durability
            // back to 1 so the next use tries again.
            if (weapon.Durability <= 0 && weapon.CanBreak()) {
                if (Globals.Instance.GameActions.TryBreakWeapon(entity, weapon, hitResults, false)) {
                    playerStats.IncreaseBadLuck(BadLuckPerWeaponBreak, "Undefined");
                } else {
                    weapon.Durability = 1;
                }
            }
        }
        #endregion Events

        #region Constructor Declaration
        /// <summary>
        /// These values arrive in BadLuckTriggerEventArgs.triggerType and select the amount added
        /// in OnIncreaseBadLuckFromWeapon.
        /// </summary>
        public enum BadLuckIncreaseType : int {
            HammerEffect = 0,
            HammerCall = 1,
            HammerCallPerSecond = 2
        }
        #endregion Constructor Declaration
    }
}
