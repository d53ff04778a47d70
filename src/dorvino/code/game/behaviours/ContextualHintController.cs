/*
 * Shows tutorial prompts that fit the player's equipped tool and magic item. Events on this entity
 * (burrowing, tool change, magic item change) are handled in OnSelfEvent. Bus events (shield hits,
 * combat start, room entry) are polled every OnUpdate through ProcessPersistentEvents under
 * UniqueName. Tool ids select hint methods from dictionaries built in Initialize, so Initialize
 * must run before any event arrives. The alreadyShown flags let the stamina and disarm hints
 * appear once, until the matching combat hint method clears the flag at the next encounter.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class ContextualHintController : DorvinoBehaviour
    {        
        /// <summary>
        /// Key under which this controller reads persistent bus events in OnUpdate.
        /// </summary>
        const string UniqueName = "ContextualHintController";
        const string UseItemAction = "Item";
        const string SecondaryAttackAction = "SecondaryAttack";
        /// <summary>
        /// Passed as the last argument of every hint helper call in this class.
        /// </summary>
        const int TimesShown = 3;

        public Rewired.Pole AxisContribution;

        PlayerController playerController;
        string toolAction;
        /// <summary>
        /// Alternates 0 and 1 so that successive combat encounters with the bearpaw show its two
        /// prompts in turn; cartwheelHintIndex works the same way for the cartwheel.
        /// </summary>
        int bearpawHintIndex;
        int cartwheelHintIndex;
        bool alreadyShownCartwheelStaminaHint;
        bool alreadyShownDisarmHint;
        bool alreadyShownShovelStaminaHint;
        /// <summary>
        /// Maps a tool id to the quest tag a room must carry for that tool's treasure hint. It has
        /// the same four keys as offhandTreasureHints, so any key found here also has a hint
        /// method.
        /// </summary>
        Dictionary<string, string> offhandTreasureRoomTags;
        Dictionary<string, System.Action> offhandTreasureHints;
        /// <summary>
        /// Also holds the cartwheel, which has no treasure entry, so the cartwheel only gets combat
        /// hints.
        /// </summary>
        Dictionary<string, System.Action> offhandCombatHints;
        /// <summary>
        /// The callbacks are stored in fields once in Initialize. Passing a method group directly
        /// would create a new delegate on every OnUpdate call.
        /// </summary>
        DorvinoBusSystem.FrameEventCallback OnZaldezoShieldWasHit_cb;
        DorvinoBusSystem.FrameEventCallback OnEnemyShieldWasHit_cb;
        DorvinoBusSystem.FrameEventCallback OnCombatEncounterStarted_cb;
        DorvinoBusSystem.FrameEventCallback OnPlayerEnteredRoom_cb;

        public override void Initialize()
        {
            base.Initialize();

            OnZaldezoShieldWasHit_cb = OnZaldezoShieldWasHit;
            OnEnemyShieldWasHit_cb = OnEnemyShieldWasHit;
            OnCombatEncounterStarted_cb = OnCombatEncounterStarted;
            OnPlayerEnteredRoom_cb = OnPlayerEnteredRoom;
            playerController = GetComponent<PlayerController>();
            toolAction = Strings.UIInteractionsSet.BButton;
            offhandTreasureRoomTags = new Dictionary<string, string>()
            {
                { "tool_bearpaw", "chest_bearpaw" },
                { "tool_chained_fork", "chest_chainedfork" },
                { "tool_shovel", "dig_spot" },
                { "tool_sickle", "chest_sickle" }
            };
            offhandTreasureHints = new Dictionary<string, System.Action>()
            {
                { "tool_bearpaw", ShowBearpawTreasureHints },
                { "tool_chained_fork", ShowChainforkTreasureHints },
                { "tool_shovel", ShowShovelTreasureHints },
                { "tool_sickle", ShowSickleTreasureHints }
            };
            offhandCombatHints = new Dictionary<string, System.Action>()
            {
                { "tool_bearpaw", ShowBearpawCombatHints },
                { "tool_cartwheel", ShowCartwheelCombatHints },
                { "tool_chained_fork", ShowChainforkCombatHints },
                { "tool_shovel", ShowShovelCombatHints },
                { "tool_sickle", ShowSickleCombatHints }                
            };
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.Underground: OnBurrow(eventArgs); break;
                case DorvinoEvents.SecondaryWeaponChanged:
                    {
                        // A new secondary weapon shows the tool hint only when the player can use
                        // tools at this point.
                        if (playerController.CanZaldezoUseTools) { ShowToolHint(); }
                        break;
                    }
                case DorvinoEvents.MagicItemChanged:
                    {
                        MagicItemChangedEventArgs args = eventArgs as MagicItemChangedEventArgs;
                        // A null MagicItemId (the item was removed) shows no hint.
                        if (args.MagicItemId != null && playerController.CanZaldezoUseMagic) { ShowMagicHint(); }
                        break;
                    }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // All four bus events are read every frame; each callback does its own filtering.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.IvansShieldWasHit, UniqueName, OnZaldezoShieldWasHit_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EnemyShieldHit, UniqueName, OnEnemyShieldWasHit_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatEncounterStarted, UniqueName, OnCombatEncounterStarted_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerEnteredRoom, UniqueName, OnPlayerEnteredRoom_cb);
        }

        void OnBurrow(DorvinoEventArgs eventArgs)
        {
            // Cleared again by ShowShovelCombatHints, so this hint appears at most once per combat
            // encounter with the shovel.
            if (alreadyShownShovelStaminaHint) { return; }

            UndergroundEventArgs undergroundEventArgs = eventArgs as UndergroundEventArgs;
            if (undergroundEventArgs.Enabled)
            {
                // Shown only when the entity goes underground, not when it comes back up.
                DorvinoEventsHelper.ShowGameplayHintText("tutorial.action.shovelmove", UITipDisplayManager.HintType.GenericHint, TimesShown);
                alreadyShownShovelStaminaHint = true;
            }
        }

        void OnZaldezoShieldWasHit(DorvinoEventArgs eventArgs)
        {
            if (alreadyShownCartwheelStaminaHint) { return; }

            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            // Only a cartwheel shows the block stamina hint. Hits with any other tool leave the
            // flag unset, so a later hit checks again.
            if (tool != null && tool.Id == "tool_cartwheel")
            {
                DorvinoEventsHelper.ShowGameplayHintText("tutorial.action.blockstamina", UITipDisplayManager.HintType.GenericHint, TimesShown);
                alreadyShownCartwheelStaminaHint = true;
            }
        }

        void OnEnemyShieldWasHit(DorvinoEventArgs eventArgs)
        {
            if (alreadyShownDisarmHint) { return; }

            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool == null) { return; }

            var hitResult = eventArgs as HitResultsEventArgs;
            if (hitResult == null) { return; }

            // Unity's bool conversion also treats a destroyed defender as missing.
            if (!hitResult.Defender) { return; }

            var parryBehaviour = hitResult.Defender.GetComponent<ParryBehaviour>();
            if (parryBehaviour == null) { return; }
            // The disarm hint only makes sense against a parry whose shield can be detached.
            if (!parryBehaviour.IsDetachable) { return; }

            // Only the chained fork and the sickle have disarm hints. They share one flag, so
            // showing either hint blocks the other until a combat hint method clears it.
            switch (tool.Id)
            {
                case "tool_chained_fork":
                    {
                        DorvinoEventsHelper.ShowGameplayHintText("tutorial.action.chainforkdisarm", UITipDisplayManager.HintType.GenericHint, TimesShown);
                        alreadyShownDisarmHint = true;
                        break;
                    }
                case "tool_sickle":
                    {
                        DorvinoEventsHelper.ShowGameplayHintText("tutorial.action.whirlwinddisarm", UITipDisplayManager.HintType.GenericHint, TimesShown);
                        alreadyShownDisarmHint = true;
                        break;
                    }
            }
        }

        void OnCombatEncounterStarted(DorvinoEventArgs eventArgs)
        {
            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool == null) { return; }

            var toolId = tool.Id;
            // Tools with no entry in offhandCombatHints get no combat hint.
            if (!offhandCombatHints.ContainsKey(toolId)) { return; }

            offhandCombatHints[toolId]();
        }

        void OnPlayerEnteredRoom(DorvinoEventArgs eventArgs)
        {
            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool == null) { return; }

            var toolId = tool.Id;
            if (!offhandTreasureRoomTags.ContainsKey(toolId)) { return; }

            DorvinoRoomArgs roomArgs = eventArgs as DorvinoRoomArgs;
            // GetComponentInParent result is dereferenced directly; the room must sit under a
            // DorvinoQuest.
            var quest = roomArgs.Room.GetComponentInParent<DorvinoQuest>().QuestTags;
            // A quest without tags shows no treasure hint.
            if (quest == null) { return; }


            // Example: with the shovel equipped, entering a room whose quest has the tag dig_spot
            // calls ShowShovelTreasureHints.
            if (quest.HasTag(offhandTreasureRoomTags[toolId]))
            {
                offhandTreasureHints[toolId]();
            }
        }

        void ShowBearpawTreasureHints()
        {
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.hold", "tutorial.action.bearpawfocus", AxisContribution, TimesShown);
        }
        void ShowChainforkTreasureHints()
        {
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.hold", "tutorial.action.tool", AxisContribution, TimesShown);
        }
        void ShowShovelTreasureHints()
        {
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.shoveltreasure", AxisContribution, TimesShown);
        }
        void ShowSickleTreasureHints()
        {
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.tool", AxisContribution, TimesShown);
        }
        void ShowBearpawCombatHints()
        {
            switch (bearpawHintIndex)
            {
                case 0: DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.bearpawpushback", AxisContribution, TimesShown); break;
                case 1: DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.bearpawdeflect", AxisContribution, TimesShown); break;
            }
            // The index is incremented and then wrapped, so it goes 0 to 1 and 1 back to 0,
            // alternating the pushback and deflect prompts.
            bearpawHintIndex = (++bearpawHintIndex) % 2;
        }
        void ShowCartwheelCombatHints()
        {
            // Clears the flag so the block stamina hint can be shown once more during this
            // encounter.
            alreadyShownCartwheelStaminaHint = false;

            switch (cartwheelHintIndex)
            {
                case 0: DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.hold", "tutorial.action.block", AxisContribution, TimesShown); break;
                case 1: DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.parry", AxisContribution, TimesShown); break;
            }
            cartwheelHintIndex = (++cartwheelHintIndex) % 2;
        }
        void ShowChainforkCombatHints()
        {
            // The chained fork has no combat prompt; starting combat only clears the disarm hint
            // flag.
            alreadyShownDisarmHint = false;
        }
        void ShowShovelCombatHints()
        {
            // Clears the flag so burrowing shows the shovel movement hint again in this encounter.
            alreadyShownShovelStaminaHint = false;
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.hold", "tutorial.action.shovelburrow", AxisContribution, TimesShown);
        }
        void ShowSickleCombatHints()
        {
            // Also clears the disarm flag, which the chained fork shares.
            alreadyShownDisarmHint = false;
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.hold", "tutorial.action.whirlwind", AxisContribution, TimesShown);
        }

        void ShowToolHint()
        {
            DorvinoEventsHelper.ShowPromptHint(playerController, toolAction, SecondaryAttackAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.tool", AxisContribution, TimesShown);
        }

        void ShowMagicHint()
        {
            // Unlike the tool hints, this prompt uses the literal "RB" label and the Item action.
            DorvinoEventsHelper.ShowPromptHint(playerController, "RB", UseItemAction, PromptUsage.World, "tutorial.action.press", "tutorial.action.magic", AxisContribution, TimesShown);
        }
    }
}
