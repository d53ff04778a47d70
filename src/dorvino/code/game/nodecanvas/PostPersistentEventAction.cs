/*
 * Graph actions that each build one engine event and post it. GiveTrait, GiveAbility and SpawnItem
 * fill eventId and eventArgs in PrepareEvent and rely on PostPersistentEvent to post through the
 * global event system. RemoveBarrier relies on PostSelfEvent to post on the agent entity. Each
 * subclass must set both fields in PrepareEvent, because the base posts whatever they hold right
 * after that call.
 */
using ParadoxNotion.Design;
using UnityEngine.Serialization;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino/Gameplay")]
    [Name("Give Trait")]
    public class GiveTrait : PostPersistentEvent
    {
        public BBParameter<int> TargetEntityId;
        public BBParameter<string> TraitName;

        protected override bool PrepareEvent()
        {
            eventId = DorvinoEvents.TraitReceived;
            eventArgs = new TraitReceivedEventArgs
            {
                EntityId = TargetEntityId.value,
                TraitName = TraitName.value
            };
            return true;
        }

        protected override string info => $"Give {TraitName} to Target";
    }

    [Name("Give Ability")]
    [Category("Dorvino/Gameplay")]
    public class GiveAbility : PostPersistentEvent
    {
        public BBParameter<int> TargetEntityId;
        public BBParameter<string> AbilityName;

        protected override bool PrepareEvent()
        {
            // Abilities travel as NewWeaponReceived events, with the ability name in WeaponName.
            eventId = DorvinoEvents.NewWeaponReceived;
            eventArgs = new NewWeaponReceivedEventArgs
            {
                EntityId = TargetEntityId.value,
                WeaponName = AbilityName.value
            };
            return true;
        }

        protected override string info => $"Give {AbilityName} to Target";
    }

    [Name("Spawn Item")]
    [Category("Dorvino/Gameplay")]
    public class SpawnItem : PostPersistentEvent
    {
        public BBParameter<string> ItemId;
        public BBParameter<UnityEngine.Vector3> Position;
        public string Animation;
        public bool RandomDirection;
        public BBParameter<UnityEngine.Vector2> Direction;

        protected override string info => "Spawn Item: <b>" + ItemId + "</b>";

        protected override bool PrepareEvent()
        {
            eventId = DorvinoEvents.ItemSpawned;
            eventArgs = new ItemSpawnedEventArgs
            {
                ItemId = ItemId.value,
                Position = Position.value,
                Direction = RandomDirection ? UnityEngine.Random.insideUnitCircle.normalized : Direction.value,
                Animation = Animation
            };
            return true;
        }
        
        [Name("Remove Barrier")]
        [Category("Dorvino/Gameplay")]
        public class RemoveBarrier : PostSelfEvent
        {
            protected override void PrepareEvent()
            {
                eventId = DorvinoEvents.SkazkaPathRemoveBarrier;
                // The barrier event carries no arguments.
                eventArgs = null;
            }

            protected override string info => "Remove Barrier";
        }
    }

    /// <summary>
    /// DoNotList keeps this abstract base, like the two below, out of the editor's task list, so
    /// only concrete subclasses are offered.
    /// </summary>
    [DoNotList]
    public abstract class PostBusEvent : ActionTask<Entity>
    {
        protected uint eventId;
        protected DorvinoEventArgs eventArgs;

        protected abstract void PrepareEvent();

        protected override void OnExecute()
        {
        }
    }

    /// <summary>
    /// The agent type is Entity, so the task's agent is the entity that receives the event.
    /// </summary>
    [DoNotList]
    public abstract class PostSelfEvent : ActionTask<Entity>
    {
        protected uint eventId;
        protected DorvinoEventArgs eventArgs;

        protected abstract void PrepareEvent();

        protected override void OnExecute()
        {
            // PrepareEvent runs before posting, and the action succeeds right after the post.
            PrepareEvent();
            agent.PostSelfEvent(eventId, eventArgs);
            EndAction(true);
        }
    }

    [DoNotList]
    public abstract class PostPersistentEvent : ActionTask
    {
        protected uint eventId;
        protected DorvinoEventArgs eventArgs;

        /// <summary>
        /// Returning false skips the post, but the action still ends with success.
        /// </summary>
        protected abstract bool PrepareEvent();

        protected override void OnExecute()
        {
            if (PrepareEvent())
            {
                Globals.Instance.Events.PostPersistentEvent(eventId, eventArgs);
            }

            EndAction(true);
        }
    }
}
