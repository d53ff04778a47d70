/*
 * Turns combat move requests for the player character into running moves. A request either names a
 * move, or gives an action that GetNextCombatMove resolves, preferring an entry chained to the
 * previous move and filtering by whether the hammer is in hand. If a move is already running, the
 * request cancels it (forced, past recovery start, dodge-cancellable, or ranged) or is kept as the
 * single buffered move that OnRecoveryStart launches. ExecuteCombatMove checks cooldown and
 * stamina, spawns the move from a pool and charges bad luck at once, unless the move belongs to
 * the equipped magic item. For such a move the item, its luck cost and its action stay cached
 * until the "Peak" animation event spends the item or CombatMoveEnded discards it, and new
 * requests are ignored meanwhile.
 */
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data;
using dorvino.code.game.items;

namespace dorvino.code.game.combat
{
    internal class ZaldezoCombatMoves : CombatMoves
    {
        /// <summary>
        /// Both lookups take the first matching declaration in list order, so the order of entries
        /// decides which combo or plain move wins.
        /// </summary>
        public ZaldezoCombatMovesMap CombatMovesMap;
        /// <summary>
        /// When false, TryLaunchBufferedMove does nothing, although TrySaveMoveForBuffering still
        /// stores requests.
        /// </summary>
        public bool InputBufferingOn;

        /// <summary>
        /// Holds at most one pending request, and a newer one overwrites it; a null MoveDeclaration
        /// marks the buffer as empty.
        /// </summary>
        CombatMoveCommand BufferedCombatMove;

        CharacterStats stats;
        dorvino.code.game.components.InputData inputData;
        /// <summary>
        /// Name of the last move started by ExecuteCombatMove; GetNextCombatMove matches it against
        /// PreviousCombatMove to pick combo follow-ups, and it is null before the first move.
        /// </summary>
        string previousMove = null;
        Inventory inventory;
        EquipmentUtility equipmentUtility;

        /// <summary>
        /// These three fields are non-default only while a magic-item move waits for its "Peak"
        /// event: the item id to remove, the bad luck to charge and the action passed along with
        /// it.
        /// </summary>
        string cachedMagicItem = null;
        float cachedLuckCost = 0;
        string cachedZaldezoAction = null;
        /// <summary>
        /// The inventory comes from the current game's player, so this must run once that player
        /// exists; the buffer is emptied before any move can be requested.
        /// </summary>
        public override void GetReferences()
        {
            base.GetReferences();
            BufferedCombatMove.Reset();
            stats = GetComponent<CharacterStats>();
            inputData = GetComponent<dorvino.code.game.components.InputData>();
            equipmentUtility = GetComponent<EquipmentUtility>();
            inventory = DorvinoGame.CurrentGame.Player.Inventory;
        }

        /// <summary>
        /// Runs at the active move's recovery start; the running move is ended with
        /// EndCombatMove(false) before the stored one starts. The reset after the call still clears
        /// the buffer when ExecuteCombatMove returns early on cooldown or stamina.
        /// </summary>
        void TryLaunchBufferedMove()
        {
            if (!InputBufferingOn)
                return;

            if (BufferedCombatMove.MoveDeclaration == null)
                return;

            ForceStopMove();
            ExecuteCombatMove(BufferedCombatMove);
            BufferedCombatMove.Reset();
        }

        public override void FlushBufferedMoves()
        {
            BufferedCombatMove.Reset();
        }

        /// <summary>
        /// Clearing ActiveCombatMove lets the next ExecuteCombatMove start with no active move,
        /// which the assert in OnCombatMoveRequested relies on.
        /// </summary>
        void ForceStopMove()
        {
            if (ActiveCombatMove != null)
                ActiveCombatMove.EndCombatMove(false);
            ActiveCombatMove = null;
        }


        protected override void OnCombatMoveRequested(DorvinoEventArgs eventArgs)
        {
            var combatMoveEventArgs = eventArgs as ZaldezoCombatMoveChangingEventArgs;
            ZaldezoCombatMoveDeclaration cmDeclaration = null;

            // A move name skips the combo lookup entirely; an unknown name or an action with no
            // matching declaration ends the request without effect.
            if (combatMoveEventArgs.CombatMoveName != null)
            {
                cmDeclaration = CombatMovesMap.CombatMoves.FirstOrDefault(x => x.MoveName == combatMoveEventArgs.CombatMoveName);
            }
            else
            {
                cmDeclaration = GetNextCombatMove(combatMoveEventArgs.CombatMoveAction);
            }

            if (cmDeclaration == null)
                return;

            // While a magic item move is active, every new request is dropped until the item is
            // spent or event CombatMoveEnded clears it.
            if (cachedMagicItem != null) // Currently performing a magic item move from zaldezo
                return;

            var moveCommand = new CombatMoveCommand
            {
                MoveDeclaration = cmDeclaration,
                Weapon = combatMoveEventArgs.CurrentMoveWeapon
            };

            // Tries to cancel current move if it's too late
            if (!TryCancelCurrentMoveOrBuffer(moveCommand, combatMoveEventArgs.ForceCancelCurrentMove))
                return;

            // A false return above means the request was buffered or dropped, so reaching here
            // implies the running move has been stopped.
            DorvinoDebug.Assert(ActiveCombatMove == null, "There is still an active move. Should not have reached this point");

            ExecuteCombatMove(moveCommand);
        } // OnCombatMoveRequested


        /// <summary>
        /// Returns true when nothing is running or the move was stopped. Without force, the move is
        /// stopped only once its state has passed recovery start; otherwise it keeps running and
        /// false is returned.
        /// </summary>
        public bool TryCancelCurrentMove(bool force = false)
        {
            if (!HasActiveMove())
                return true;

            if (force)
            {
                ForceStopMove();
                return true;
            }
            if (ActiveCombatMove.State.PassedRecoveryStart)
            {
                ForceStopMove();
                return true;
            }

            return false;
        } // TryCancelCurrentMove

        /// <summary>
        /// Called when the normal cancel fails: a dodge stops moves flagged CancellableByDodge, and
        /// any request stops "ZaldezoRanged". Otherwise the request is offered to the buffer and
        /// false tells the caller not to execute now. Example: an attack pressed mid-swing, before
        /// recovery, on a move that allows buffering is stored and then launched at recovery start.
        /// </summary>
        bool TryCancelCurrentMoveOrBuffer(CombatMoveCommand moveCommand, bool force = false)
        {
            if (!TryCancelCurrentMove(force))
            {
                var nextCMAction = moveCommand.MoveDeclaration.MoveName;
                if (nextCMAction == "ZaldezoDodge" && ActiveCombatMove.CancellableByDodge)
                {
                    ForceStopMove();
                    return true;
                }

                if (ActiveCombatMove.Settings.Name == "ZaldezoRanged") // dont buffer a close range move when shooting
                {
                    ForceStopMove();
                    return true;
                }
                // A request whose move has no name is dropped here without being buffered.
                if (nextCMAction != null) // // Moves that are not cancelable dont get to be buffered over
                {
                    TrySaveMoveForBuffering(moveCommand);
                    return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// If the active move does not allow buffering, the request is simply lost.
        /// </summary>
        void TrySaveMoveForBuffering(CombatMoveCommand cmoveCommand)
        {
            if (ActiveMoveAllowsInputBuffering())
                BufferedCombatMove = cmoveCommand;
        }

        /// <summary>
        /// Steps run in order: cooldown, magic-item caching, attack values, stamina, spawning and
        /// setup, bad luck, start cooldown, then bookkeeping. A cooldown or stamina failure returns
        /// before anything is spawned and posts a UI shake event instead.
        /// </summary>
        void ExecuteCombatMove(CombatMoveCommand moveCommand)
        {
            var combatMove = Globals.Content.CombatMoves.GetById(moveCommand.MoveDeclaration.MoveName);


            // Passed to TryUseStamina so dodges can be treated differently when stamina is spent.
            var isDodge = moveCommand.MoveDeclaration.MoveName.Equals("ZaldezoDodge", System.StringComparison.InvariantCultureIgnoreCase);
            if (IsCombatMoveInCooldown(combatMove.Settings.Name))
            {

                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeItemCooldownUI, null);
                return;
            }


            // The item is cached only when its CombatMoveName equals this move's name, but the
            // in-hand graphics update runs whenever any magic item id is equipped.
            if (!string.IsNullOrEmpty(inventory.EquippedMagicItem))
            {
                var magicItem = Globals.Content.Items.GetById(inventory.EquippedMagicItem);
                if (magicItem != null && magicItem.CombatMoveName == combatMove.Settings.Name)
                {
                    // Once set, this id blocks further requests in OnCombatMoveRequested and is
                    // the item removed at "Peak".
                    cachedMagicItem = string.Copy(inventory.EquippedMagicItem);
                }

                if (equipmentUtility)
                    equipmentUtility.SetMagicItemInHandGraphics(magicItem);
            }

            AttackValues attackValues = CombatRules.ComputeAttackValues(entity, combatMove.GetComponent<Damager>(), moveCommand.Weapon);

            cachedZaldezoAction = moveCommand.MoveDeclaration.ZaldezoAction;
            // Example: LuckCost 4 with LuckCostMultiplier 1.5 gives 6 bad luck; StaminaCost 20
            // with multiplier 1 and a dodge multiplier of 0.5 gives 10 stamina.
            cachedLuckCost = combatMove.Settings.LuckCost * attackValues.LuckCostMultiplier;
            var consumeStaminaValue = combatMove.Settings.StaminaCost * attackValues.StaminaCostMultiplier * GetCMMultiplier(combatMove.Settings.Name);
            if (!stats.TryUseStamina(consumeStaminaValue, isDodge))
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeStaminaBarUI, null);
                // Clearing the caches on failure keeps a magic item that never started from
                // blocking every later request.
                cachedMagicItem = null;
                cachedZaldezoAction = null;
                cachedLuckCost = 0;
                return;
            }

            ActiveCombatMove = ObjectPoolExtensions.Spawn<CombatMove>(combatMove);
            ActiveCombatMove.Setup(entity,
                                movementData,
                                moveCommand.MoveDeclaration.StartingAnimation,
                                moveCommand.MoveDeclaration.StartAnimLoop,
                                moveCommand.MoveDeclaration.TargetMask,
                                null,
                                moveCommand.Weapon,
                                attackValues);


            // Ordinary moves charge bad luck as soon as they start. Magic-item moves keep the
            // caches so OnSelfEvent can charge the cost at "Peak".
            if (cachedMagicItem == null)
            {
                if (cachedLuckCost > 0)
                {
                    stats.IncreaseBadLuck(cachedLuckCost, cachedZaldezoAction);
                    DorvinoEventsHelper.ShowBadLuckHint("tutorial.bad_luck.magic", true, 3);

                }
                cachedZaldezoAction = null;
                cachedLuckCost = 0;
            }

            // Only moves flagged ApplyCooldownOnStart receive their cooldown at this point.
            if (ActiveCombatMove.Settings.ApplyCooldownOnStart) {
                AddCooldown(combatMove.Settings.Name, combatMove.Settings.Cooldown);
            }
           
            // Clears a stored request so it cannot fire again after another move has already
            // started.
            BufferedCombatMove.Reset();
            previousMove = ActiveCombatMove.Settings.Name;
        }

        /// <summary>
        /// First pass looks for a combo entry whose PreviousCombatMove equals previousMove. The
        /// fallback pass takes the first entry for the action in list order, whatever its
        /// PreviousCombatMove; both passes apply the hammer condition. Example: after "Attack1", an
        /// entry with PreviousCombatMove "Attack1" wins over a plain entry for the same action.
        /// </summary>
        ZaldezoCombatMoveDeclaration GetNextCombatMove(string nextMoveAction, string currentMove = null)
        {
            ZaldezoCombatMoveDeclaration combatMoveDeclaration = null;
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;

            if (previousMove != null)
            {
                combatMoveDeclaration = CombatMovesMap.CombatMoves
               .FirstOrDefault(x =>
               x.ZaldezoAction == nextMoveAction &&
               x.PreviousCombatMove != null &&
               x.PreviousCombatMove == previousMove &&
               HammerCondition(x.HammerCondition, inventory.IsHammerInHand));
            }
            if (combatMoveDeclaration == null)

            {
                combatMoveDeclaration = CombatMovesMap.CombatMoves
              .FirstOrDefault(x =>
              x.ZaldezoAction == nextMoveAction &&
              HammerCondition(x.HammerCondition, inventory.IsHammerInHand));
            }
            return combatMoveDeclaration;
        }

        /// <summary>
        /// Enum values not listed here pass, like DoesntMatter.
        /// </summary>
        bool HammerCondition(HammerCondition hammerCondition, bool hasHammer)
        {
            switch (hammerCondition)
            {
                case datatypes.HammerCondition.MustHaveIt:
                    return hasHammer;
                case datatypes.HammerCondition.MustNotHaveIt:
                    return !hasHammer;
                case datatypes.HammerCondition.DoesntMatter:
                    return true;
                default: return true;
            }
        }

        #region Polling

        protected override void OnRecoveryStart(DorvinoEventArgs eventArgs)
        {
            base.OnRecoveryStart(eventArgs);

            TryLaunchBufferedMove();
        }

        #endregion

        bool ActiveMoveAllowsInputBuffering()
        {
            return ActiveCombatMove.AllowsInputBuffering;
        }

        /// <summary>
        /// Only the exact name "ZaldezoDodge" uses the dodge multiplier, and any name containing
        /// "Secondary" uses the secondary one. Every other move costs its base stamina times the
        /// attack multiplier.
        /// </summary>
        float GetCMMultiplier(string CMName)
        {
           
            if(CMName == "ZaldezoDodge")
            {
                return stats[Stat.DodgeStaminaCostMultiplier];
            }
            else if (CMName.Contains("Secondary"))
            {
                return stats[Stat.SecondaryAttackCostMultiplier];
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Does nothing unless a magic-item move is pending.
        /// </summary>
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (cachedMagicItem == null)
                return;
            
            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    var eventArgsConverted = eventArgs as AnimationEventArgs;
                    // Any other animation event leaves the item pending.
                    if (eventArgsConverted.AnimationEvent != "Peak")
                        return;
                    // Spends the item, charges the deferred bad luck, and clears the caches so new
                    // move requests are accepted again.
                    inventory.RemoveItem(cachedMagicItem, entity);
                    if (cachedLuckCost > 0)
                    {
                        stats.IncreaseBadLuck(cachedLuckCost, cachedZaldezoAction);
                        DorvinoEventsHelper.ShowBadLuckHint("tutorial.bad_luck.magic", true, 3);
                    }
                    cachedMagicItem = null;
                    cachedZaldezoAction = null;
                    cachedLuckCost = 0;

                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemConsumed, new MagicItemChangedEventArgs { MagicItemId = cachedMagicItem }); //handles the UI and equiped item count
                    break;
                // Event CombatMoveEnded drops the pending item without spending it and without charging bad
                // luck.
                case DorvinoEvents.CombatMoveEnded:
                    cachedMagicItem = null;
                    cachedZaldezoAction = null;
                    cachedLuckCost = 0;
                    break;
                default:
                    break;

                    
            }
        }
    } // ZaldezoCombatMoves
} // namespace dorvino.code.game.combat
