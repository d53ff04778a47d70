/*
 * Declares the payload classes that travel with engine events. Each class derives from
 * DorvinoEventArgs and holds only public fields, with no behaviour of its own. Senders fill the
 * fields in an object initializer, as AddPathfindingBlocker does with
 * ObstacleColliderBoundsEventArgs, and receivers cast the base args back to the concrete type. UI
 * request payloads derive from UIRequestedEventArgs, so they also carry the requesting player
 * controller, a menu name and a first-menu flag. A field left unset keeps its C# default (0,
 * false, null) unless a default is written here, such as ItemIndex of -1 or CloseOnGift of true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.items;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.UI;
using dorvino.code.game.utils;
using dorvino.code.engine.ui;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.engine
{
    /// <summary>
    /// Describes the outcome of one hit between an attacker and a defender. It combines the damage
    /// figures, the defender's remaining health, the contact geometry and the weapon and damager
    /// involved.
    /// </summary>
    public class HitResultsEventArgs : DorvinoEventArgs
    {
        public float DamageGiven;
        public float DamageTaken;
        public float DefenderHealth;
        public float PushbackDistance;
        /// <summary>
        /// Starts at 1 rather than 0, so a sender that never sets it still reports an intensity of
        /// 1.
        /// </summary>
        public int BloodSpillIntensity = 1;
        public DamageType DamageType;
        public Entity Attacker;
        public Entity Defender;
        public Vector2 DirectionOfAttack;
        public Vector2 PointOfContact;
        /// <summary>
        /// Defaults to true, so a sender of a non-melee hit must set it to false explicitly.
        /// </summary>
        public bool IsMelee = true;
        public bool Powershot;
        public bool IsCritical;
        public WeaponData SourceWeapon;
        public WeaponType WeaponType;
        public WeaponUsed WeaponUsed;
        public bool IsShieldImpact;
        public string DebugInfo;
        public DamagerAttackScript Damager;
    }

    /// <summary>
    /// Pairs the source and target transforms of a parry.
    /// </summary>
    public class ParryEffectArgs : DorvinoEventArgs
    {
        public Transform Source;
        public Transform Target;
    }

    public class OvenTeleportArgs : DorvinoEventArgs
    {
        public string ovenId;
    }

    /// <summary>
    /// Carries the amount of health regenerated and the duration it applies over.
    /// </summary>
    public class HealthRegenerationEventArgs : DorvinoEventArgs
    {
        public float HealthRegenerated;
        public float Duration;
    }

    public class ZaldezoCombatMoveChangingEventArgs : DorvinoEventArgs
    {
        public string CombatMoveName;
        /// <summary>
        /// Starts as the literal "Undefined", so an unset action reads as that text rather than
        /// null.
        /// </summary>
        public string CombatMoveAction = "Undefined";
        public bool ForceCancelCurrentMove;
        public Weapon CurrentMoveWeapon;
        public int CombatMoveLevel;
    }

    /// <summary>
    /// Carries the result of a level generation pass: the bounds of each node, the rooms spawned
    /// and the overall level bounds.
    /// </summary>
    public class LevelGenerationCompletedEventArgs : DorvinoEventArgs
    {
        public List<Bounds> NodeBounds;
        public List<SpawnedRoom> SpawnedRooms;
        public Bounds LevelBounds;
        /// <summary>
        /// Defaults to true, so the payload asks for player data to be recreated unless the sender
        /// turns this off.
        /// </summary>
        public bool RecreatePlayerData = true;
    }

    /// <summary>
    /// Carries the world-space bounds of one collider. AddPathfindingBlocker posts it with
    /// UpdateGridForObject whenever its collider is enabled or disabled.
    /// </summary>
    public class ObstacleColliderBoundsEventArgs : DorvinoEventArgs
    {
        public Bounds ColliderBounds;
    }

    /// <summary>
    /// Reports an attack result together with the owner's name, the combat move and the tags of the
    /// target.
    /// </summary>
    public class AttackResultEventArgs : DorvinoEventArgs
    {
        public AttackResult Result;
        public string OwnerName;
        public string CombatMove;
        public TagList TargetTags;
    }

    public class ChargedEventArgs : DorvinoEventArgs
    {
        public float Duration;
    }
    
    public class TiredEventArgs : DorvinoEventArgs
    {
        public float Duration;
    }

    public class CombatMoveEndedEventArgs : DorvinoEventArgs
    {
        public string Name;
    }

    /// <summary>
    /// Pairs a lifecycle state with an enabled flag. EntityKilledEventArgs reuses the same state
    /// type.
    /// </summary>
    public class LifecycleStateEventArgs : DorvinoEventArgs
    {
        public LifecycleState State;
        public bool Enabled;
    }

    /// <summary>
    /// Identifies a sensor contact by a tag list and the ids of the two entities involved.
    /// </summary>
    public class SensorEventArgs : DorvinoEventArgs
    {
        public TagList Tag;
        public int EntityId;
        public int OtherEntityId;
    }

    public class NewLevelEventArgs : DorvinoEventArgs
    {
        public string LevelData;
    }

    public class InputActionEnabledEventArgs : DorvinoEventArgs
    {
        public string Action;
        public bool Enabled;
    }

    /// <summary>
    /// Names the entity that moves, the spawn point it should arrive at by name, and the portal
    /// transform it used.
    /// </summary>
    public class TransitionToAnotherRoomEventArgs : DorvinoEventArgs
    {
        public Entity Entity;
        public string SpawnPointName;
        public Transform PortalUsed;
    }

    public class PlayerRefEventArgs : DorvinoEventArgs
    {
        public PlayerReference Player;
    }

    public class EntityRefEventArgs : DorvinoEventArgs
    {
        public Entity entity;
    }

    /// <summary>
    /// Describes an item appearing in the world by its id, position, direction and an animation
    /// name.
    /// </summary>
    public class ItemSpawnedEventArgs : DorvinoEventArgs
    {
        public string ItemId;
        public Vector2 Position;
        public Vector2 Direction;
        public string Animation;
    }

    public class ItemReceivedEventArgs : DorvinoEventArgs
    {
        public int EntityId;
        public string ItemId;
        public int SourceEntityId;
    }

    /// <summary>
    /// Carries an inventory action for one entity, with an optional target entity, forging slot and
    /// drop-direction flag.
    /// </summary>
    public class ItemInventoryActionEventArgs : DorvinoEventArgs
    {
        public int EntityId;
        /// <summary>
        /// Defaults to -1, which is never a valid list index, so an unset index cannot be mistaken
        /// for the first slot.
        /// </summary>
        public int ItemIndex = -1;
        public Item Item;
        public int TargetEntityId;
        public string ForgingSlot;
        public bool RandomDropDirection;
    }

    /// <summary>
    /// Carries the gifted item's id, the world point it came from, and the source and destination
    /// entity ids.
    /// </summary>
    public class ItemGiftedEventArgs : DorvinoEventArgs
    {
        public string ItemId;
        public Vector2 Source;
        public int SourceEntityId;
        public int DestinationEntityId;
    }

    public class GiftReceivedArgs : DorvinoEventArgs
    {
        public Entity SenderEntity;
        public string ItemId;
    }

    public class InventoryChangedEventArgs : DorvinoEventArgs
    {
        public int OnwerEntityId;
    }

    public class FormChangingEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// The attribute names, by type path, the set of values this string is meant to take.
        /// </summary>
        [Strings.DorvinoProperty("dorvino.code.game.Strings+ZaldezoForms.Values")]
        public string NewFormName;
    }

    /// <summary>
    /// Describes a floating thought: a text key, the thinker's name and origin, and the distance
    /// and time after which it is forgotten.
    /// </summary>
    public class ThinkOutLoudEventArgs : DorvinoEventArgs
    {
        public string TextKey;
        public string ThinkerName;
        public Vector2 ThoughtOrigin;
        public float DistanceToForget;
        public float TimeToForget;
        public bool StaticPosition;
        /// <summary>
        /// Defaults to 1, so an unset multiplier leaves the scale as it is.
        /// </summary>
        public float ScaleMultiplier = 1f;
    }

    public class NotificationEventArgs : DorvinoEventArgs
    {
        public string Text;
        public Vector2 WorldPosition;
        public string Type;
    }

    public class UISoundEventArgs : DorvinoEventArgs
    {
        public UISfx UiSoundID;
    }

    public class OpenSalvageUIEventArgs : DorvinoEventArgs
    {
        public PlayerReference Player;
    }

    /// <summary>
    /// HideSalvageUIEventArgs and GiftProcessClosedEventArgs each carry one flag telling the
    /// receiver whether the user cancelled.
    /// </summary>
    public class HideSalvageUIEventArgs : DorvinoEventArgs
    {
        public bool CanceledByUser;
    }

    public class GiftProcessClosedEventArgs : DorvinoEventArgs
    {
        public bool CanceledByUser;
    }

    /// <summary>
    /// Its defaults let a sender fill in only Player and RecipientId: CloseOnGift starts true and
    /// InventoryMode starts at InventoryModeAllGiftItems.
    /// </summary>
    public class GiftProcessStartedEventArgs : DorvinoEventArgs
    {
        public PlayerReference Player;
        public int RecipientId;
        public bool CloseOnGift = true;
        public TradeScreenType ScreenType;
        public InventoryMode InventoryMode = InventoryMode.InventoryModeAllGiftItems;
    }

    /// <summary>
    /// Base class for the UI request payloads in this file. Every subclass here inherits the
    /// requesting PlayerController, MenuName and IsFirstMenu.
    /// </summary>
    public class UIRequestedEventArgs : DorvinoEventArgs
    {
        public PlayerController PlayerController;
        public string MenuName;
        public bool IsFirstMenu;
    }

    public class PresentCharacterScreenEventArgs : UIRequestedEventArgs
    {
        public CharacterScreenType ScreenType;
    }

    public class CraftingUIRequestedArgs : UIRequestedEventArgs
    {
        /// <summary>
        /// Defaults to the simple forge type when the sender does not choose one.
        /// </summary>
        public ForgeType ForgeType = ForgeType.ForgeTypeSimple;
    }

    public class QuitMenuRequestedArgs : UIRequestedEventArgs
    {
        /// <summary>
        /// A UnityAction handed to the receiver, which can invoke it. It stays null if the sender
        /// does not set it.
        /// </summary>
        public UnityEngine.Events.UnityAction OnQuit;
    }

    /// <summary>
    /// Adds the entity that killed the player to a UI request.
    /// </summary>
    public class DeathMenuRequestedArgs : UIRequestedEventArgs
    {
        public Entity Killer;
    }

    public class PlayerEventArgs : DorvinoEventArgs
    {
        public Entity Player;
    }

    public class WeaponChangedEventArgs : DorvinoEventArgs
    {
        public Weapon NewWeapon;
    }

    public class MagicItemChangedEventArgs : DorvinoEventArgs
    {
        public string MagicItemId;
    }

    public class SwitchEventArgs : DorvinoEventArgs
    {
        public bool On;
    }

    public class RemovePickableObjectFromPoolEventArgs : DorvinoEventArgs
    {
        public Entity PickableEntity;
    }

    public class ItemPickedUpEventArgs : DorvinoEventArgs
    {
        public Vector2 PickedItemPosition;
    }

    /// <summary>
    /// CoinsChangedEventArgs and BodyPartsChangedEventArgs each carry a single integer delta.
    /// </summary>
    public class CoinsChangedEventArgs : DorvinoEventArgs
    {
        public int CoinsDelta;
    }

    public class BodyPartsChangedEventArgs : DorvinoEventArgs
    {
        public int BodyPartsDelta;
    }

    /// <summary>
    /// Carries no data; the event id alone is the message.
    /// </summary>
    public class ShouldClearQuadTreeEventArgs : DorvinoEventArgs { }

    public class WorldCharmArgs : DorvinoEventArgs
    {
        public WorldCharmDefinition worldCharm;
    }

    public class OpenStatsArgs : DorvinoEventArgs
    {
        public PlayerController PlayerController;
    }

    /// <summary>
    /// Describes one user choice by its index, its text, whether it is enabled and the player who
    /// made it.
    /// </summary>
    public class UserChoiceEventArgs : DorvinoEventArgs
    {
        public int ChoiceIndex;
        public bool ChoiceEnabled;
        public PlayerReference Player;
        public string Choice;
    }

    public class ArmDissapearedEventArgs : DorvinoEventArgs
    {
        public Entity Entity;
    }

    /// <summary>
    /// Records the killed entity, its killer and the lifecycle state it had just before death.
    /// </summary>
    public class EntityKilledEventArgs : DorvinoEventArgs
    {
        public Entity Entity;
        public Entity Killer;
        public LifecycleState StateBeforeDeath;
    }

    public class ZaldezoTouchedEnemyArgs : DorvinoEventArgs
    {
        public Entity TouchedEnemyEntity;
    }

    public class DorvinoRoomArgs : DorvinoEventArgs
    {
        public DorvinoRoom Room;
    }

    public class QuantityEventArgs : DorvinoEventArgs
    {
        public float Amount;
    }

    public class CombatMoveEventArgs : DorvinoEventArgs
    {
        public CombatMoveData Settings;
    }

    public class InvisibilityEventArgs : DorvinoEventArgs
    {
        public float Duration;
    }

    /// <summary>
    /// Bundles the target entity, the duration and an enabled flag for the fear effect.
    /// </summary>
    public class FearedEventArgs : DorvinoEventArgs
    {
        public float Duration;
        public Entity Entity;
        public bool Enabled;
    }

    public class ParryableEventArgs : DorvinoEventArgs
    {
        public bool Enabled;
    }

    /// <summary>
    /// Identifies a status effect by string name, target entity and source id.
    /// RemoveStatusEffectEventArgs below carries the same fields except Duration.
    /// </summary>
    public class StatusEffectEventArgs : DorvinoEventArgs
    {
        public string EffectName;
        public Entity Entity;
        public float Duration;
        public int SourceID;
    }

    public class RemoveStatusEffectEventArgs : DorvinoEventArgs
    {
        public string EffectName;
        public Entity Entity;
        public int SourceID;
    }

    public class UpdateMinLuckrequiredUIEventArgs : DorvinoEventArgs
    {
        public float LuckCost;
    }

    public class ShakeCameraEventArgs : DorvinoEventArgs
    {
        public ShakeParams ShakeParams;
    }

    public class EnterVendorZoneEventArgs : DorvinoEventArgs
    {
        public PlayerController PlayerController;
    }

    public class UserInteractionEventArgs : DorvinoEventArgs
    {
        public PlayerController PlayerController;
    }

    /// <summary>
    /// Carries the grid data, map bounds and region tag needed for a minimap.
    /// </summary>
    public class GenerateMinimapEventArgs : DorvinoEventArgs
    {
        public MapGridData MinimapGridData;
        public Bounds MapBounds;
        public string RegionTag;
    }

    public class CollisionEventArgs : DorvinoEventArgs
    {
        public Entity CollidedWith;
    }

    public class EnemyEncounteredEventArgs : DorvinoEventArgs
    {
        public GameObject Enemy;
    }

    public class CoinsAndBodyPartsUIEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Visible defaults to true and Explicit to false, so a bare payload asks for the counters
        /// to be shown.
        /// </summary>
        public bool Visible = true;
        public bool Explicit;
    }

    public class PresentCharmStackEventArgs : DorvinoEventArgs
    {
        public float Duration;
    }

    public class StartConversastionEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Defaults to -1, which cannot be a list position, marking that no entry id was chosen.
        /// The conversation is otherwise named by ConversationId.
        /// </summary>
        public int ConversationEntryId = -1;
        public PlayerController PlayerController;
        public ConversationUISettings Settings;
        public string ConversationId;
        public Transform actorTransform;
        public Transform conversantTransform;
    }

    /// <summary>
    /// Carries which bad-luck increase type fired, using the enum nested in
    /// PlayerBadLuckController.
    /// </summary>
    public class BadLuckTriggerEventArgs : DorvinoEventArgs { public PlayerBadLuckController.BadLuckIncreaseType triggerType; }

    public class BadLuckEventArgs : DorvinoEventArgs { public Entity Target; }

    public class RaltenexDialogOptionsSelectedEventArgs : DorvinoEventArgs
    {
        public int ChoiseIndex;
    }

    public class HideRaltenexOverlayEventArgs : DorvinoEventArgs
    {
        /// <summary>
        /// Defaults to true, so unless a sender clears it, the receiver is asked to pop the
        /// player's Rewired map.
        /// </summary>
        public bool PopPlayerRewiredMap = true;
    }

    /// <summary>
    /// Gives a boss health bar its entity, its character stats and the list of level indicators to
    /// draw.
    /// </summary>
    public class ShowBossHealthBarEventArgs : DorvinoEventArgs
    {
        public Entity Entity;
        public CharacterStats CharStats;
        public List<BossHPLvlIndicator> HPLvlIndicators;
    }

    /// <summary>
    /// Says whether to show the end conversation and which ChapterEndOptions value should follow.
    /// </summary>
    public class ChapterTransitionEventArgs : DorvinoEventArgs
    {
        public bool ShowEndConversation;
        public ChapterEndOptions NextAction;
    }

    public class WeatherEffectsEventArgs : DorvinoEventArgs
    {
        public WeatherConditions NewWeatherConditions;
    }

    public class CameraShakeEventArgs : DorvinoEventArgs
    {
        public ShakeType Type;
    }

    /// <summary>
    /// Neither field has a default, so a sender that omits them sends 0 for both the time scale and
    /// the duration.
    /// </summary>
    public class FrameFreezeEventArgs : DorvinoEventArgs
    {
        public float TimeScale;
        public float Duration;
    }

    public class UndergroundEventArgs : DorvinoEventArgs
    {
        public bool Enabled;
    }

    public class BreadDropedEventArgs : DorvinoEventArgs
    {
        public Entity BreadEntity;
    }

    public class CraftWeaponEventArgs : DorvinoEventArgs
    {
        public WeaponData Weapon;
    }

    /// <summary>
    /// Combines Rewired input data (an action id and a pole) with hint keys, a hint type, a button
    /// id and a prompt usage, all for one on-screen tip.
    /// </summary>
    public class TipIndicatorEventArgs : DorvinoEventArgs
    {
        public bool Fast;
        public PlayerController playerController;
        public UITipDisplayManager.HintType hintType;
        public string buttonId;
        public game.scriptableobjects.datatypes.PromptUsage Usage;
        public string hintPrefixKey;
        public string hintTextKey;
        public string ActionID;
        public Rewired.Pole ActionDirection;
    }

    public class SpawnDamagerEventArgs : DorvinoEventArgs
    {
        public Vector2 AttackDirection;
    }

    public class HammerHeadVFXEventArgs : DorvinoEventArgs
    {
        public bool EnableVFX;
    }

    public class StaggerEventArgs : DorvinoEventArgs
    {
        public bool StaggerState;
    }

    public class CoinsPickedUPEventArgs : DorvinoEventArgs
    {
        public int CoinsPickedUp;
    }

    /// <summary>
    /// Carries the attacker together with the attack data of the hit that struck the shield.
    /// </summary>
    public class IvansShieldWasHitEventArgs : DorvinoEventArgs
    {
        public Entity Attacker;
        public game.components.attackdata.AttackData AttackData;
    }

    public class HookStunedTargetEventArgs : DorvinoEventArgs
    {
        public Entity HookTarget;        
    }

    public class AddShieldDashEventArgs : DorvinoEventArgs
    {
        public bool ShieldDashEnabled;        
    }

    public class RoomRefEventArgs : DorvinoEventArgs
    {
        public DorvinoRoom room;
    }

    /// <summary>
    /// Ties a boss entity and its room to a movement type for dialogue.
    /// </summary>
    public class EnableBossDialogueArgs : DorvinoEventArgs
    {
        public Entity BossEntity;
        public DorvinoRoom room;
        public game.behaviours.dialogue.BossMovementType MovementType;
    }

    public class HookHitEventArgs : DorvinoEventArgs
    {
        public Entity Source;
        public Entity Target;        
    }

    public class ReputationChangedEventArgs : DorvinoEventArgs
    {
        public Entity Target;
        public string PersonalityID;     
    }

    public class BloodSpillIntensityEventArgs : DorvinoEventArgs {
        public int BloodSpillIntensity;
    }
    public class TouchSensorEventArgs : DorvinoEventArgs {
        public int entityID;
    }

    /// <summary>
    /// Lacks the EventArgs suffix but, like its neighbours, inherits UIRequestedEventArgs.
    /// </summary>
    public class ShowDifficultySelection : UIRequestedEventArgs {
        public DifficultySelectionManagerDelegate DifficultySelectionManagerDelegate; 
    }

    public class AnvilUpgradesArgs : UIRequestedEventArgs {
        public AnvilUpgradesManagerDelegate AnvilUpgradesManagerDelegate;  
    }

    public class LayoutRemappingArgs : UIRequestedEventArgs {
        public ControllerButtonsManager ControllerButtonsManager;
    }

    public class FlashRequestedEventArgs : UIRequestedEventArgs {
        public Entity TargetEntity;
    }

    /// <summary>
    /// Carries the inventory menu manager, a weapon and a magic item id to add, and the favourites
    /// screen type to show.
    /// </summary>
    public class FavouritesMenuEventArgs : UIRequestedEventArgs {
        public InventoryMenuManager InventoryMenuManager;
        public Weapon WeaponToBeAdded;
        public string MagictemToBeAddedID;
        public FavoritesScreenType FavoritesScreenType;
    }

    public class OozeReuniteEventArgs : UIRequestedEventArgs {
        public Entity OozeEntity;
    }
}
