/*
 * Defines the game's event vocabulary: DorvinoEventArgs is an empty base class, DorvinoEvents
 * holds each event id as a uint constant, and the other classes are payloads that extend the base
 * with public fields. A handler such as DorvinoBehaviour.OnSelfEvent receives an id together with
 * an args instance typed only as the base class, so it must cast to the payload it expects for
 * that id. The payloads have no constructors or checks, so their fields are set directly and any
 * field left unset keeps its default.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptable_objects;
using dorvino.code.game.utils;

namespace dorvino.code.engine
{
    /// <summary>
    /// Carries no data; because it is public and constructible, events that need no payload can
    /// pass a plain instance, and every payload below derives from it so that one handler signature
    /// serves all ids.
    /// </summary>
    public class DorvinoEventArgs
    {
        public DorvinoEventArgs()
        {

        }
    }

    /// <summary>
    /// Event ids are uint constants grouped by hundreds per area: 1 to 23 miscellaneous, 101 world,
    /// 401 combat, 801 UI, 1001 Zaldezo state, and so on. One number names one event, so each id must
    /// be unique across every group. As constants, the values are compiled into every caller.
    /// </summary>
    public class DorvinoEvents
    {
        // Reserved
        public const uint Undefined = 0;
        
        // Miscelaneous
        public const uint AStarGridCreated = 1;
        /// <summary>
        /// The miscellaneous constants in this class reach up to 28, past the range named in the
        /// class summary, so check the whole list before taking a low number.
        /// </summary>
        public const uint LevelGenerationCompleted = 2;
        public const uint NewLevelRequested = 3;
        public const uint NewPlayerSpawned = 4;
        public const uint PlayerDied = 5;
        public const uint ShouldClearQuadTree = 6;
        public const uint EntitySpawned = 7;
        public const uint EntityKilled = 8;
        public const uint StartTransitionToNewScene = 9;
        public const uint EnemyEncountered = 10;
        public const uint CombatEncounterCleared = 11;
        public const uint FreezeTime = 12;
        public const uint UnfreezeTime = 13;
        public const uint CrossroadsExit = 14;
        /// <summary>
        /// No constant uses 15: CrossroadsExit is 14 and GameplayStart jumps to 16, so the
        /// miscellaneous ids run 1 to 14 and then 16 to 28.
        /// </summary>
        public const uint GameplayStart = 16;
        public const uint SpawnDorvino = 17;
        public const uint RevivePlayersOnNextGameplayStart = 18;
        public const uint KnockedOut = 19;
        public const uint ResetCoinsDisplay = 20;
        public const uint CombatEncounterStarted = 21;
        public const uint GoToCutscene = 22;
        /// <summary>
        /// KeyRemappingEvent ends the first run of miscellaneous ids; 24 to 28 follow it and 29 to
        /// 100 are not used by any constant here.
        /// </summary>
        public const uint KeyRemappingEvent = 23;
        public const uint ChapterTransition = 24;
        public const uint SaveGame = 25;
        public const uint EndGameDone = 26;
        public const uint ApplicationLanguageChanged = 27;
        public const uint CheatBrezhnevEnd = 28;
        
        // Game world
        public const uint InteractedWith = 101;
        public const uint SensorEnter = 102;
        public const uint SensorExit = 103;
        public const uint TransitionToAnotherRoom = 104;
        public const uint ThinkOutLoud = 105;
        public const uint PlayerTriedToPickupObject = 106;
        public const uint SwitchToggled = 107;
        public const uint UserSelectedChoice = 108;
        public const uint PlayerEnteredRoom = 109;
        public const uint PlayerExitedRoom = 110;
        /// <summary>
        /// World ids skip 111 to 113: PlayerExitedRoom is 110 and the next constant is 114, so the
        /// world group is 101 to 110 plus 114 to 121.
        /// </summary>
        public const uint EnableBossDialogue = 114;
        public const uint TresureDigged = 115;
        public const uint InteractionPromptShown = 116;
        public const uint SecretRoomPortalFound = 117;
        public const uint OvenTeleport = 118;
        public const uint EnteredHiddenRoom = 119;
        public const uint ExitedHiddenRoom = 120;
        public const uint OreMined = 121;

        // Position
        public const uint PositionChanged = 201;
        /// <summary>
        /// The position group holds only 201 and 202; no constant here uses 203 to 300.
        /// </summary>
        public const uint ZaldezoTouchedMe = 202;

        // Hammer and stamina state events
        public const uint HammerReleased = 301;
        public const uint HammerReturned = 302;
        public const uint AttackResult = 303;
        public const uint TiredStarted = 304;
        public const uint ChargedStarted = 305;
        public const uint StateEnded = 306;
        public const uint DrinkUsed = 307;
        public const uint DrinkGained = 308;
        /// <summary>
        /// No constant uses 309 or 310: DrinkGained is 308 and CoinsChanged jumps to 311.
        /// </summary>
        public const uint CoinsChanged = 311;
        public const uint SpawnPointActivated = 312;
        public const uint StartFlying = 313;
        public const uint EndFlying = 314;
        public const uint PowershotReady = 315;
        public const uint ReputationChanged = 316;
        public const uint TriggerLuckEvent = 317;
        public const uint BadLuckVFXPeak = 318;
        public const uint StaminaUsed = 319;
        public const uint RestoreStamina = 320;
        public const uint Underground = 321;
        public const uint CraftWeapon = 322;
        public const uint StartDodge = 323;
        public const uint EndDodge = 324;
        public const uint StartDeflecting = 325;
        public const uint EndDeflecting = 326;
        public const uint IvansShieldWasHit = 327;
        public const uint HookStunedTarget = 328;
        public const uint AddShieldDash = 329;
        /// <summary>
        /// No constant uses 330; it falls between AddShieldDash (329) and BodyPartsChanged (331).
        /// </summary>
        public const uint BodyPartsChanged = 331;
        public const uint FlashRequested = 332;
        public const uint StartBlinded = 333;
        public const uint EndBlinded = 334;
        public const uint VileTongueEquiped = 335;
        public const uint VileTongueUnequiped = 336;
        public const uint MagicItemUseDisabled = 337;
        /// <summary>
        /// This is the last hammer and stamina id, so the group spans 301 to 338 and leaves 339 to
        /// 400 open before combat starts at 401.
        /// </summary>
        public const uint MagicItemUseEnabled = 338;

        // Combat 
        public const uint Hit = 401;
        /// <summary>
        /// Combat ids run 401 to 436, with 412 unused, so the next id above the group would be 437.
        /// </summary>
        public const uint Destroyed = 402;
        public const uint StunnedEvent = 403;
        public const uint PushbackEvent = 404;
        public const uint UpdateGridForObject = 405;
        public const uint HasHitOther = 406;
        public const uint RemoveStunState = 407;
        public const uint FearedEvent = 408;
        public const uint NewStatusEffect = 409;
        public const uint RemoveStatusEffect = 410;
        public const uint TriggerCooldown = 411;
        public const uint CollisionEvent = 413;
        public const uint ParryableEvent = 414;
        public const uint ParryEffect = 415;
        public const uint HasKilledOther = 416;
        public const uint StaggeredEvent = 417;
        public const uint FocusedPushbackEvent = 418;
        public const uint EnemyShieldHit = 419;
        public const uint WeaponDestroyedByLikho = 420;
        public const uint ZaldezoHookReleased = 421;
        public const uint ZaldezoBearPawAimingDone = 422;
        public const uint HookHit = 423;
        public const uint HasKilledEnemy = 424;
        public const uint ZaldezoBearPawFocusPushedOther = 425;
        public const uint WeaponDurabilityHit = 426;
        public const uint ZaldezoBearPawPushedOther = 427;
        public const uint FightActor = 428;
        public const uint HatchlingSpawn = 429;
        public const uint OozeBossReunite = 430;
        public const uint OozeReunite = 431;
        public const uint LeshyArmDissapeared = 432;
        public const uint LeshyWasKilled = 433;
        public const uint ReadyMilitiaLeaderForBattle = 434;
        public const uint GrapplingHookActivated = 435;
        public const uint AttackStop = 436;
        
        // Combat movements
        public const uint CombatMoveRequested = 501;
        public const uint CombatMoveEnded = 502;
        public const uint CombatMoveStarted = 503;
        public const uint HurtboxChanged = 504;
        public const uint CollidersChanged = 505;
        public const uint SpawnDamager = 506;
        public const uint InvisibilityEnabled = 507;
        public const uint Targeted = 508;
        /// <summary>
        /// Combat-move ids run 501 to 509 with no gaps; no constant here uses 510 to 600.
        /// </summary>
        public const uint IncreaseBadLuck = 509;

        // Animation
        public const uint AnimationChanging = 601;
        public const uint AnimationReachedRecoveryStart = 602;
        public const uint AnimationEvent = 603;
        public const uint QueueAnimation = 604;
        public const uint PlayDefaultAnimation = 605;
        /// <summary>
        /// Animation ids run 601 to 606 with no gaps.
        /// </summary>
        public const uint PlayCurrentAnimation = 606;

        // Entity
        public const uint EntityDamaged = 701;
        public const uint SkeletonChanging = 702;
        public const uint GraphicsChanging = 703;
        public const uint EntityHealthRegeneration = 704;
        public const uint FormChanging = 705;
        public const uint ShakeCameraCustom = 706;
        public const uint FrameFreeze = 707;
        public const uint BloodSpillIntensity = 708;
        public const uint ZaldezoAttackMiss = 709;
        /// <summary>
        /// Entity ids fill 701 to 710 with no gaps.
        /// </summary>
        public const uint ZaldezoGoldBonusDamage = 710;



        // UI/UX
        public const uint AddMenu = 801;
        public const uint RemoveMenu = 802;
        
        public const uint ShowIvansStats = 803;
        /// <summary>
        /// No constant uses 804: ShowIvansStats is 803 and PlayUISound jumps to 805.
        /// </summary>
        public const uint PlayUISound = 805;
        public const uint RefreshBanner = 806;
        public const uint HideZaldezoUI = 807;
        public const uint ShowZaldezoUI = 808;
        public const uint ShakeCoinsUI = 809;
        public const uint ShakeStaminaBarUI = 810;
        public const uint UpdateMinLuckrequiredUI = 811;
        public const uint ShakeItemCooldownUI = 812;
        public const uint ShakeCamera = 813;
        public const uint GenerateMinimap = 814;
        public const uint EnlargeMinimap = 815;
        /// <summary>
        /// No constant uses 816; it falls between EnlargeMinimap (815) and PresentCharmStack (817).
        /// </summary>
        public const uint PresentCharmStack = 817;
        public const uint StartDialogueConversation = 818;
        public const uint HideDialogueUI = 819;
        
        public const uint ShowBossHealthBar = 820;
        public const uint HideBossHealthBar = 821;
        
        public const uint ShowMinimap = 822;
        public const uint HideMinimap = 823;

        public const uint UpdateItemsUIDisplay = 824;

        public const uint DisplayCharmSelectionRaltenex = 825;
        public const uint HideGiftUI = 826;
        public const uint PresentXPDisplay = 827;
        public const uint HideXPDisplay = 828;
        public const uint DialogueUIWasHidden = 829;
        public const uint UpdateWeaponsDisplay = 830;
        public const uint StartTradeStackAnimation = 831;
        public const uint ShowGameTip = 832;
        public const uint HideGameTip = 833;
        public const uint ShowGameplayUI = 834;
        public const uint HideGameplayUI = 835;
        public const uint CoinsAndBodyPartsUI = 836;
        public const uint CraftingDone = 837;
        public const uint CraftingCancelled = 838;
        public const uint BadLuckChanged = 839;
        public const uint OpenSalvageUI = 840;
        public const uint HideSalvageUI = 841;
        public const uint AddMinimapIcon = 842;
        public const uint ShowDifficultySelection = 843;
        public const uint HideAnvilUpgradesUI = 844;
        public const uint RedrawMinimap = 845;
        public const uint RevealSecretRoomEntrances = 846;
        public const uint SilentlyCloseAllMenus = 847;
        public const uint FavouritesMenuOpen = 848;
        public const uint FavouritesMenuClose = 849;
        public const uint FadeToBlackStart = 850;
        public const uint FadeToBlackPitchBlack = 851;
        public const uint FadeToBlackBackToNormal = 852;
        public const uint HideCutsceneGameplayUI = 853;
        /// <summary>
        /// This is the last UI id: the UI group spans 801 to 854 with only 804 and 816 open, so the
        /// next free id above it is 855.
        /// </summary>
        public const uint ClearWillpowerBarAnimation = 854;

        // Inventory Events
        public const uint InventoryChanged = 1201;
        public const uint GiftProcessStarted = 1202;
        public const uint OpenOrCloseInventoryUI = 1203;
        public const uint GiftProcessCanceled = 1204;
        public const uint OpenOrCloseQuickActionUI = 1205;
        public const uint InventoryRefreshed = 1206;

        // Zaldezo state
        public const uint TraitReceived = 1001;
        /// <summary>
        /// Zaldezo state ids occupy 1001 to 1010 without gaps.
        /// </summary>
        public const uint NewWeaponReceived = 1002;
        public const uint SecondaryWeaponChanged = 1003;
        public const uint HammerChanged = 1004;
        public const uint MagicItemChanged = 1005;
        public const uint PersonalityMod = 1006;
        public const uint AwardXP = 1007;
        public const uint ResetXP = 1008;
        public const uint ResetBadLuck = 1009;
        public const uint AwardBadLuck = 1010;

        //item events
        public const uint ItemSpawned = 1101;
        public const uint ItemReceived = 1102;
        public const uint ItemDrop = 1103;
        /// <summary>
        /// No constant uses 1104: ItemDrop is 1103 and ItemForged jumps to 1105.
        /// </summary>
        public const uint ItemForged = 1105;
        public const uint ItemGift = 1106;
        /// <summary>
        /// No constant uses 1107 either; it falls between ItemGift (1106) and ItemConsumed (1108).
        /// </summary>
        public const uint ItemConsumed = 1108;
        public const uint GoldSpent = 1109;
        public const uint BreadDroped = 1110;
        public const uint CoinsPickedUP = 1111;
        public const uint ItemBought = 1112;
        /// <summary>
        /// This is the last item id; no constant here uses 1114 to 1200, and 1201 onward belongs to
        /// the inventory group declared above.
        /// </summary>
        public const uint PricesChanged = 1113;
        
        //Skazka level
        public const uint SkazkaLevelExit = 1401;
        /// <summary>
        /// No constant uses the 1300s, so the Skazka level group starts at 1401.
        /// </summary>
        public const uint SkazkaPathRemoveBarrier = 1402;
        /// <summary>
        /// No constant uses 1403; it falls between SkazkaPathRemoveBarrier (1402) and AddWorldCharm
        /// (1404).
        /// </summary>
        public const uint AddWorldCharm = 1404;
        public const uint RemoveWorldCharm  = 1405;
        public const uint RefreshCharmUI = 1406;
        /// <summary>
        /// No constant uses 1407: RefreshCharmUI is 1406 and ChickenReachedDestination jumps to
        /// 1408.
        /// </summary>
        public const uint ChickenReachedDestination = 1408;
        public const uint HenGuardianGotMad = 1409;
        public const uint BukavacSpared = 1410;
        public const uint BukavacKilled = 1411;
        public const uint HelpedOthers = 1412;
        
        //Objects and pickup events
        public const uint RemovePickableObjectFromPool = 1601;
        /// <summary>
        /// No constant uses the 1500s, so objects and pickups start at 1601 and end at 1602.
        /// </summary>
        public const uint ItemPickedUp = 1602;
        
        // Navigation
        public const uint ReachedTarget = 1701;
        
        // Raltenex Dialog events
        public const uint StartRaltenexDialog = 1801;
        /// <summary>
        /// Raltenex dialog ids run 1801 to 1804 with no gaps, so Selected, Deselected and Confirmed
        /// take consecutive values.
        /// </summary>
        public const uint RaltenexDialogOptionsSelected = 1802;
        public const uint RaltenexDialogOptionsDeselected = 1803;
        public const uint RaltenexDialogOptionsConfirmed = 1804;
        
        // Weathers effects
        public const uint StartWeatherEffect = 2001;
        /// <summary>
        /// Start and stop of a weather effect are a consecutive pair at 2001 and 2002.
        /// </summary>
        public const uint StopWeatherEffect = 2002;
        
        //Using 3000 state for more detailed physics touch events
        public const uint TouchSensorEnter = 3102;
        /// <summary>
        /// Together with TouchSensorEnter, this equals SensorEnter and SensorExit plus 3000 (102
        /// becomes 3102 and 103 becomes 3103), which keeps the touch ids apart from the world
        /// group.
        /// </summary>
        public const uint TouchSensorExit = 3103;
        
        //PC controller disconnected event
        public const uint ControllerDisconnected = 4001;
    }
    
    /// <summary>
    /// Arguments for death and revive of players.
    /// </summary>
    public class DeathReviveEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Left unset, this holds the enum's zero value, while HealthPercentage starts at 1f, so a
        /// sender that sets only ReviveType still passes 1.
        /// </summary>
        public DeathReviveType ReviveType;
        public float HealthPercentage = 1f;
    }
    
    /// <summary>
    /// Arguments for button change event.
    /// </summary>
    public class ButtonChangeEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Both fields are references that stay null unless the sender sets them.
        /// </summary>
        public string newButtonTextKey;
        public Sprite newButtonSprite;
    }

    #region Common

    /// <summary>
    /// Carries one float, one int and one string parameter beside the three names; any of them left
    /// unset stays 0 or null.
    /// </summary>
    public class AnimationEventArgs : DorvinoEventArgs
    {
        public string AnimationName;
        public string AnimationRawName;
        public string AnimationEvent;
        public float FloatParam;
        public int IntParam;
        public string StringParam;
    }

    public class MinimapIconEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Position is a full Vector3, although most other payloads here use Vector2; iconType
        /// holds the enum's zero value if left unset.
        /// </summary>
        public Vector3 position;
        public MinimapIconType iconType;
    }

    /// <summary>
    /// Arguments of the NewAudioListener event.
    /// </summary>
    public class NewAudioListenerEventArgs : DorvinoEventArgs {
        /// <summary>
        /// Names the entity by its int id, the same value DorvinoBehaviour exposes as EntityId,
        /// rather than by reference.
        /// </summary>
        public int EntityId;
    }
    
    /// <summary>
    /// Event args sent by characters that interact with world
    /// </summary>
    public class InteractedWithEventArgs : DorvinoEventArgs {
        /// <summary>
        /// Holds the Entity reference itself, unlike the payloads below that pass an int EntityId.
        /// </summary>
        public Entity SourceEntity;
    }

    /**
     * Relationship system
     */
    public class ReputationModEventArgs : DorvinoEventArgs {
        /// <summary>
        /// Value is a signed int, so negative amounts can be sent; ReputationId is a string key.
        /// </summary>
        public int EntityId;
        public string ReputationId;
        public int Value;
    }

    /// <summary>
    /// Both this payload and NewWeaponReceivedEventArgs name the entity by int id and the received
    /// thing by string.
    /// </summary>
    public class TraitReceivedEventArgs : DorvinoEventArgs {
        public int EntityId;
        public string TraitName;
    }

    public class NewWeaponReceivedEventArgs : DorvinoEventArgs {
        public int EntityId;
        public string WeaponName;
    }

    /// <summary>
    /// Unlike the two payloads above, this carries no entity id, only the ability's name.
    /// </summary>
    public class AbilityPillarChangedEventArgs : DorvinoEventArgs {
        public string AbilityName;
    }

    #endregion

    #region Combat

    /// <summary>
    /// The explicit Vector2.zero for PushDirection is the same as the struct's default; Distance
    /// and PusherWeight start at 0.
    /// </summary>
    public class PushbackEventArgs : DorvinoEventArgs
    {
        public float Distance;
        public Vector2 PushDirection = Vector2.zero;
        public Vector2 PusherPosition;
        public float PusherWeight;
        public ScaledCurve PushbackCurve;
        public PushbackType PushbackType;
    }

    /// <summary>
    /// Duration is 0 unless set, and Entity is a reference that stays null unless the sender fills
    /// it in.
    /// </summary>
    public class StunnedEventArgs : DorvinoEventArgs
    {
        public float Duration;
        public Entity Entity;
    }

    #endregion

    #region Combat moves
    
    /// <summary>
    /// Arguments of the CollidersChanged event.
    /// </summary>
    public class CollidersChangedEventArgs : DorvinoEventArgs {
        /// <summary>
        /// Enabled is false when unset, so a sender must set it to true to report colliders turning
        /// on.
        /// </summary>
        public bool Enabled;
    }

    #endregion

    #region Animation

    /// <summary>
    /// A payload that sets only AnimationName carries false for all three flags and a TimeScale of
    /// 1.
    /// </summary>
    public class AnimationChangingEventArgs : DorvinoEventArgs {
        public string AnimationName;
        public bool Loop;
        public bool DoNothingIfSameAnimation;
        public bool OverrideDeathAnimation;
        public float TimeScale = 1;
    }

    /// <summary>
    /// Skeleton is a Spine runtime SkeletonAnimation component; LoopFirstAnim defaults to true here
    /// and in GraphicsChangingEventArgs, unlike Loop in AnimationChangingEventArgs.
    /// </summary>
    public class SkeletonChangingEventArgs : DorvinoEventArgs {
        public Spine.Unity.SkeletonAnimation Skeleton;
        public bool LoopFirstAnim = true;
    }

    /// <summary>
    /// EnableColliders is false and Duration is 0 unless the sender sets them.
    /// </summary>
    public class GraphicsChangingEventArgs : DorvinoEventArgs {
        public string GraphicsName;
        public float Duration;
        public bool EnableColliders;
        public bool LoopFirstAnim = true;
    }

    #endregion

    #region Entity

    public class MovementChangedEventArgs : DorvinoEventArgs {
        public Vector2 Position;
    }
    
    /// <summary>
    /// GoldDamage is a float, so fractional bonus amounts pass through unchanged.
    /// </summary>
    public class GoldBonusDamageEventArgs : DorvinoEventArgs {
        public float GoldDamage;
    }

    #endregion
}
