/*
 * Sequencer commands that let a conversation's sequence act on the game. They can award
 * achievements, change gold, body parts, buffs, charms, items and weapons, swap skins or weather,
 * spawn items or loot near a subject, play voice lines and make an entity attack. Commands derived
 * directly from SequencerCommand read their subject and positional parameters in Start, act
 * through Globals, the current game or events posted on an entity, then call Stop at once so the
 * sequence moves on. Commands derived from SequencerCommandDorvinoBase use OnStart, OnUpdate and
 * OnEnded instead, and stay running until EndCommand is called. This lets the attack and
 * voice-line commands wait for a combat move or an audio event to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using PixelCrushers.DialogueSystem;
using Spine.Unity;
using UnityEngine;
using dorvino.code.game.user_data.data;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.buffs;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using global::dorvino.code.game.items;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;
using dorvino.code.engine.UI.menus;
using Object = UnityEngine.Object;

using DorvinoDebug = dorvino.code.engine.DorvinoDebug;
using Item = dorvino.code.game.items.Item;


namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandAchievement : SequencerCommand
    {
        public SequencerCommandAchievement()
        {
        }

        public void Start()
        {
            string achievementUID = GetParameter(0, null);

            //autocompletes achievement. thing
            if (!achievementUID.StartsWith("achievement."))
            {
                // The id may be given with or without the "achievement." prefix; for example
                // "first_boss" becomes "achievement.first_boss", while "achievement.first_boss" is
                // kept as is.
                achievementUID = "achievement." + achievementUID;
            }

            DorvinoGame.CurrentGame.Achievements.AwardAchievement(achievementUID);
            Stop();
        }
    }


    public class SequencerCommandAddBodyParts : SequencerCommand
    {
        public SequencerCommandAddBodyParts()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            int bodyParts = GetParameterAsInt(1, 0);

            var entity = subject.GetComponent<Entity>();
            // A zero delta, or a subject without an Entity, posts nothing; otherwise the delta
            // goes out as an event on the entity itself, so the change is applied by whatever
            // handles BodyPartsChanged rather than here.
            if (entity && bodyParts != 0)
            {
                entity.PostSelfEvent(DorvinoEvents.BodyPartsChanged,
                    new BodyPartsChangedEventArgs {BodyPartsDelta = bodyParts});
            }

            Stop();
        }

    }
    
    public class SequencerCommandAddBuff : SequencerCommand
    {
        public SequencerCommandAddBuff()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            Entity entity = subject.GetComponent<Entity>();
            string buffId = GetParameter(1);
            // The second parameter is handed unchanged as the buff id to GameActions.AddBuff for
            // the subject's entity.
            Globals.Instance.GameActions.AddBuff(entity, buffId);
            Stop();
        }
    }
    
    public class SequencerCommandAddCharm : SequencerCommand
    {
        public SequencerCommandAddCharm()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            Entity entity = subject.GetComponent<Entity>();
            string itemId = GetParameter(1);
            // The second parameter is passed as the id to GameActions.AddBlessing for the
            // subject's entity.
            Globals.Instance.GameActions.AddBlessing(entity, itemId);
            Stop();
        }
    }
    
    public class SequencerCommandAddGold : SequencerCommand
    {
        public SequencerCommandAddGold()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            int amount = GetParameterAsInt(1, 0);
            
            var entity = subject.GetComponent<Entity>();

            // Only zero is filtered out, so negative amounts also go through; for example a
            // parameter of -50 posts CoinsChanged with CoinsDelta -50.
            if (entity && amount != 0)
            {
                entity.PostSelfEvent(DorvinoEvents.CoinsChanged,
                    new CoinsChangedEventArgs {CoinsDelta = amount});
            }
            
            Stop();

        }
    }

    public class SequencerCommandAddItem : SequencerCommand
    {
        public SequencerCommandAddItem()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            
            Entity entity = subject.GetComponent<Entity>();

            string item = GetParameter(1);

            // When Globals.Instance does not exist, no item is added, but the command still logs
            // and stops.
            if (Globals.Instance)
            {
                Globals.Instance.GameActions.AddItem(entity, item);
            }
            
            if (DialogueDebug.logInfo) DorvinoDebug.Log("Dorvino Dialogue: Remove item: " + item);
            
            Stop();
        }
    }

    public class SequencerCommandAddLuck : SequencerCommand
    {
        public SequencerCommandAddLuck()
        {
        }

        public void Start()
        {
            // The first parameter (default 0) is posted as a persistent AwardBadLuck event on the
            // global event hub rather than on an entity, so this command takes no subject.
            float amount = GetParameterAsFloat(0, 0);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AwardBadLuck, new QuantityEventArgs {Amount = amount});
            Stop();
        }
    }

    public class SequencerCommandAddWeapon : SequencerCommand
    {
        public SequencerCommandAddWeapon()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            
            Entity entity = subject.GetComponent<Entity>();

            string type = GetParameter(1);
            string modelId = GetParameter(2);
            // The fourth parameter is optional, and auto-equip stays off when it is missing.
            bool autoEquip = GetParameterAsBool(3,false);

            // Type and model id are wrapped in a WeaponData and given to the current game's player
            // inventory together with the subject's entity.
            var weaponSave = new WeaponData(type, modelId);
            
            DorvinoGame.CurrentGame.Player.Inventory.AddWeapon(entity, weaponSave, autoEquip);
            Stop();
        }
    }

    /// <summary>
    /// Makes the first subject perform the "ZaldezoMeleeInstant1" move against the Enemy layer,
    /// with its movement disabled, and keeps the command running until that move reports its end.
    /// </summary>
    public class SequencerCommandAttackNPC : SequencerCommandDorvinoBase
    {
        private Entity subjectEntity;

        public SequencerCommandAttackNPC()
        {
        }
        protected override void OnStart()
        {
            SetContinueBehaviour(true,true,false);
            subjectEntity = GetSubject(0).GetComponent<Entity>();

            // A subject without an Entity ends the command at once, before any layer change or
            // attack.
            if (subjectEntity == null)
            {
                EndCommand();
                return;
            }
            
            Transform sourceTransform = GetSubject(1);
            // The second subject is moved onto the Enemy layer so the move's layer mask below
            // includes it; for example, if NameToLayer("Enemy") returned 8, the mask would be 1 <<
            // 8 = 256.
            sourceTransform.gameObject.layer = LayerMask.NameToLayer("Enemy");

            // The listener is registered before the move starts, so the CombatMoveEnded event
            // cannot arrive unheard; OnEnded removes it again.
            subjectEntity.RegisterForEvents(OnSourceEvent);
            
            StartCoroutine(ExecuteCombatMove());
        }

        private IEnumerator ExecuteCombatMove()
        {
            yield return new WaitForEndOfFrame();
            var combat = subjectEntity.GetComponent<CombatMoves>();

            // Movement stays disabled until OnSourceEvent sees the move end and turns it back on.
            subjectEntity.MovementEnable(false);

            combat.ExecuteCombatMove("ZaldezoMeleeInstant1", "melee1", 
                1 << LayerMask.NameToLayer("Enemy"));
            DorvinoEventsHelper.ShakeCamera(ShakeType.Tiny);
        }

        /// <summary>
        /// Only the end of "ZaldezoMeleeInstant1" ends the command. Other combat moves that end on
        /// this entity are ignored.
        /// </summary>
        public void OnSourceEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if(eventId!= DorvinoEvents.CombatMoveEnded)
                return;

            var castedArgs = eventArgs as CombatMoveEndedEventArgs;

            if (castedArgs.Name != "ZaldezoMeleeInstant1")
                return;
            
            // Any leftover input direction is cleared before movement is re-enabled, so the entity
            // does not resume walking in the direction it had before the attack.
            var movement = subjectEntity.GetComponent<MovementData>();

            if (movement)
            {
                movement.InputDirection = Vector2.zero;
            }

            subjectEntity.MovementEnable(true);
            
            EndCommand();
        }
        protected override void OnEnded()
        {
            // subjectEntity is null when OnStart ended early, so there is then nothing to
            // unregister.
            if (subjectEntity != null)
            {
                subjectEntity.UnregisterFromEvents(OnSourceEvent);
            }
        }
    }

    class SequencerCommandBreakWeapons : SequencerCommand
    {
        public SequencerCommandBreakWeapons()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);

            Entity player = subject.GetComponent<Entity>();

            string name;
            PlayerState playerState = DorvinoGame.CurrentGame.Player;

            // The equipped hammer and then the equipped tool are destroyed. Each call is followed
            // by its own WeaponLost notification at the subject's position, with the localized
            // "Inventory.LostHammer" or "Inventory.LostTool" text.
            playerState.Inventory.DestroyEquipedHammer(player, out name);
            Globals.Instance.GameActions.ShowNotification(player.transform.position,
                NotificationType.WeaponLost, 0,
                LocalizedStrings.GetString("Inventory.LostHammer"));

            playerState.Inventory.DestroyEquipedTool(player, out name);
            Globals.Instance.GameActions.ShowNotification(player.transform.position,
                NotificationType.WeaponLost, 0,
                LocalizedStrings.GetString("Inventory.LostTool"));

            
            Stop();
        }
    }

    public class SequencerCommandChangeSkin : SequencerCommand
    {
        Entity subjectEntity;
        string skin;
        SkeletonAnimation skeleton;

        public SequencerCommandChangeSkin()
        {
        }

        public void Start()
        {
            subjectEntity = GetSubject(0).GetComponent<Entity>();
            // The SkeletonAnimation is looked for on the entity first, then in its children.
            skeleton = subjectEntity.GetComponent<SkeletonAnimation>();
            if (skeleton == null)
            {
                skeleton = subjectEntity.GetComponentInChildren<SkeletonAnimation>();
            }

            skin = GetParameter(1);
            
            // The skin name from the second parameter is applied to the Spine skeleton of that
            // animation.
            skeleton.skeleton.SetSkin(skin);

            Stop();
        }
    }

    public class SequencerCommandChangeWeather : SequencerCommand
    {
        public SequencerCommandChangeWeather()
        {
        }

        public void Start()
        {
            string weatherstr = GetParameter(0);

            // Parsing ignores case. A name that matches no WeatherConditions member makes
            // Enum.Parse throw before any event is posted.
            WeatherConditions condition = (WeatherConditions)Enum.Parse(typeof(WeatherConditions), weatherstr, true);
            
            WeatherEffectsEventArgs args = new WeatherEffectsEventArgs();
            args.NewWeatherConditions = condition;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartWeatherEffect, args);
            
            Stop();
        }
    }
    
    public class SequencerCommandConvertToFriendly : SequencerCommand
    {
        private const string BUFF_FRIENDLY_ID = "buff_friendly";
        
        public SequencerCommandConvertToFriendly()
        {
        }

        public void Start()
        {
            var enemy = GetSubject(0);
            var enemyEntity = enemy.GetComponent<Entity>();
            
            var friend = GetSubject(1);
            var friendEntity = friend.GetComponent<Entity>();

            var buff = Globals.Content.Buffs.GetById(BUFF_FRIENDLY_ID);

            var buffHolder = enemy.GetComponent<BuffHolder>();

            // The "buff_friendly" buff from content is added to the first subject. Its customize
            // callback points the FriendlyBuff leader at the second subject's entity and sets the
            // buff's Lifetime to 999999.
            buffHolder.AddAndCustomizeBuff(buff, customize: (Buff buff)=>
            {
                var friendlyBuff = buff.GetComponent<FriendlyBuff>(); 
                
                friendlyBuff.Leader = friendEntity;
                buff.Lifetime = 999999;
            });
            
            Stop();
        }
    }

    public class SequencerCommandCrowDropItemWithTags : SequencerCommand
    {
        public SequencerCommandCrowDropItemWithTags()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            
            string tag1 = GetParameter(1);
            string tag2 = GetParameter(2);

            var crow = subject.GetComponent<CrossroadCrow>();
            
            // Tags are split on '+', with empty entries dropped; for example "ore+rare" gives two
            // tags and "ore++" gives one. A second tag list is built only when the third parameter
            // is present, and otherwise null is passed.
            TagList searchTags = new TagList(tag1.Split(new[] {'+'}, StringSplitOptions.RemoveEmptyEntries));
            TagList searchTags2 = null;
            if (tag2 != null)
            {
                searchTags2 = new TagList(tag2.Split(new[] {'+'}, StringSplitOptions.RemoveEmptyEntries));
            }
            var filteredItems = Globals.Content.Items.GetItemsWithTags(searchTags, searchTags2);
            
            // When no item matches, the method stops without dropping anything.
            if (filteredItems.Count()<=0) 
            {
                Stop();
                return;
            }

            // One matching item is picked with UnityEngine.Random.Range as the random source.
            Item selectedItem = filteredItems.RandomElement(UnityEngine.Random.Range);

            // The drop point is the crow's DropHammerOrePosition plus a small random offset, not
            // the subject's own position.
            Vector3 target = crow.DropHammerOrePosition.transform.position + (Vector3)RandomTargetOffset();
            Globals.Instance.GameActions.SpawnItem(selectedItem.Id, target,"crow_drop");
            
            Stop();
        }

        private Vector2 RandomTargetOffset()
        {
            // insideUnitCircle returns a point in the unit disc, so after scaling the offset is at
            // most 0.2 units from the drop point.
            return 0.2f*UnityEngine.Random.insideUnitCircle;
        }
    }
    public class SequencerCommandDestroyItem : SequencerCommand
    {
        public SequencerCommandDestroyItem()
        {
        }

        public void Start()
        {
            Transform owner = GetSubject(0);
            var childName = GetParameter(1);

            // The child is searched for under the subject's parent, so parameter 1 names a sibling
            // of the subject rather than one of its own children.
            var item = owner.parent.Find(childName);

            Object.Destroy(item.gameObject);
            
            Stop();
        }
    }
     
    public class SequencerCommandDialogueLineVO : SequencerCommandDorvinoBase
    {
        AudioEventInstance currentAudioEvent;
        public SequencerCommandDialogueLineVO()
        {
        }

        protected override void OnStart()
        {
            string entrytag = GetParameter(0);
            TryPlaySoundEvent(entrytag);
        }

        protected void TryPlaySoundEvent(string entrytag)
        {
            // The voice event plays on the "speaker" subject, and its id is derived from the entry
            // tag by DorvinoAudioHelper.
            Transform speaker = GetSubject("speaker");
            string key = DorvinoAudioHelper.GetDialogueEventId(entrytag);

            currentAudioEvent = DorvinoAudioHelper.TryPlaySoundWithID(key, speaker);
            SetContinueBehaviour(false, false, false);
            // An invalid event ends the command at once. A valid one keeps it running until
            // OnUpdate sees the event stop.
            if (currentAudioEvent.isValid())
            {
                SetContinueBehaviour(false, true, false);
            }
            else
            {
                EndCommand();
            }
        }

        protected override void OnUpdate()
        {
            if (currentAudioEvent.isStopped())
            {
                // When the dialogue UI reports continue as disabled, EndCommand is called with
                // false instead of its default.
                if (DorvinoDialogueUIDSU.IsContinueDisabled() == true)
                {
                    EndCommand(false);
                    return;
                }
                
                EndCommand();
            }
        }

        protected override void OnEnded()
        {
            // If the event is still valid when the command ends, it is stopped with a fade-out, so
            // the line does not keep playing after the command is over.
            if (currentAudioEvent.isValid())
            {
                currentAudioEvent.stop(global::FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }
    
    public class SequencerCommandDisableDialogue : SequencerCommandDorvinoBase
    {
        public SequencerCommandDisableDialogue()
        {
        }

        protected override void OnStart()
        {
            SetContinueBehaviour(false, false);
            Transform actor = GetSubject(0);
            // Children of the actor's parent, including inactive ones, are searched for a
            // DialogueEncounter, and that encounter's object is deactivated.
            DialogueEncounter trigger = actor.parent.GetComponentInChildren<DialogueEncounter>(true);
            if (trigger)
            {
                trigger.gameObject.SetActive(false);
            }
            Stop();
        }
    }
    
    public class SequencerCommandDropItem : SequencerCommand
    {
        public SequencerCommandDropItem()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            
            string item = GetParameter(1);
            
            // With int arguments Random.Range excludes the maximum, so x is -1 or 0 and y is
            // always -1; the item lands one unit below the subject, either straight down or also
            // one unit left.
            Vector2 delta = new Vector2(UnityEngine.Random.Range(-1, 1), -1);
            
            Vector2 target = (Vector2) subject.position + delta;

            Globals.Instance.GameActions.SpawnItem(item, target, "drop");
            
            Stop();
        }
    }
    
    public class SequencerCommandDropItemWithTags : SequencerCommand
    {
        public SequencerCommandDropItemWithTags()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);
            
            string tag1 = GetParameter(1);
            string tag2 = GetParameter(2);
            
            string randomDeltaX = GetParameter(3);
            string randomDeltaY = GetParameter(4);

            TagList searchTags = new TagList(tag1.Split(new[] {'+'}, StringSplitOptions.RemoveEmptyEntries));
            TagList searchTags2 = null;
            if (tag2 != null)
            {
                searchTags2 = new TagList(tag2.Split(new[] {'+'}, StringSplitOptions.RemoveEmptyEntries));
            }
            var filteredItems = Globals.Content.Items.GetItemsWithTags(searchTags, searchTags2);

            if (filteredItems.Count() <= 0)
            {
                Stop();
                return;
            }

            Item selectedItem = filteredItems.RandomElement(UnityEngine.Random.Range);

            Vector2 delta = new Vector2(UnityEngine.Random.Range(-1, 1), -1);
            // The explicit offset is used only when both the fourth and fifth parameters are
            // given; for example "0.5" and "-2" drop the item at subject x + 0.5, y - 2.
            Vector2 dropOffset = (randomDeltaX != null && randomDeltaY != null) ? new Vector2(float.Parse(randomDeltaX), float.Parse(randomDeltaY)) : delta; 
            Vector2 target = (Vector2) subject.position + dropOffset;

            Globals.Instance.GameActions.SpawnItem(selectedItem.Id, target, "drop");
            
            Stop();
        }
    }
    
    public class SequencerCommandDropLoot : SequencerCommand
    {
        public SequencerCommandDropLoot()
        {
        }

        public void Start()
        {
            Transform subject = GetSubject(0);

            // GetParameters returns the whole parameter string. The first comma-separated entry
            // (the subject) is skipped, so parameters[0] is the loot config id; for example
            // "listener,loot_a" yields "loot_a".
            string[] parameters = GetParameters().Split(',').Skip(1).ToArray();

            
            LootDropConfig config = Globals.Content.LootConfigs.GetById(parameters[0]);
            
            config.DropItems(subject.position);
            
            Stop();
        }
    }
}
