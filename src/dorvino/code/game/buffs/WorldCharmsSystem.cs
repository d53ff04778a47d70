/*
 * Keeps the list of world charms active in the current level and forwards entity spawns to them.
 * Each update drains four persistent bus events under the name "charms_holder". Level generation
 * completion arms a flag. The next gameplay start then replaces the list with the map transition's
 * charm queue and shows a notification at the first player for each charm not hidden in the UI.
 * Charms that arrive through AddWorldCharm events are activated immediately, and the list is
 * emptied when the director reports a chapter end.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    public class WorldCharmsSystem : DorvinoSystem
    {
        /// <summary>
        /// Created in OnStart, so nothing may use it before that runs; charms are held in
        /// activation order and duplicates are not filtered.
        /// </summary>
        public List<WorldCharmDefinition> ActiveCharms;
        
        const string UniqueName = "charms_holder";
        /// <summary>
        /// Set by LevelLoaded and consumed by GameplayStart, so the charm queue is applied only on
        /// the first gameplay start after a level is generated, not on every start.
        /// </summary>
        private bool AppleCharmsOnNextGameplayStart;
        /// <summary>
        /// These delegates are built once in OnStart so each frame passes the same instances to
        /// ProcessPersistentEvents instead of converting the method groups, and allocating new
        /// delegates, every update.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback EntitySpawned_cb;
        private DorvinoBusSystem.FrameEventCallback OnWorldCharmAdded_cb;
        private DorvinoBusSystem.FrameEventCallback GameplayStart_cb;
        DorvinoBusSystem.FrameEventCallback LevelLoaded_cb;

        protected override void OnStart()
        {
            EntitySpawned_cb = EntitySpawned;
            OnWorldCharmAdded_cb = OnWorldCharmAdded;
            GameplayStart_cb = GameplayStart;
            LevelLoaded_cb = LevelLoaded;

            ActiveCharms = new List<WorldCharmDefinition>();

            // The director may not exist yet at this point; OnUpdate keeps retrying the
            // subscription.
            if (DorvinoGame.Director)
            {
                DorvinoGame.Director.OnChapterEnd += OnChapterEnd;
            }

            base.OnStart();
        }

        private void AddCharm(WorldCharmDefinition newCharm)
        {
            ActiveCharms.Add(newCharm);
            newCharm.OnActivated();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Subscribes again whenever the director reports its chapter-end handler as unset,
            // covering a director created after OnStart.
            if (DorvinoGame.Director && !DorvinoGame.Director.OnChapterEndIsSet())
            {
                DorvinoGame.Director.OnChapterEnd += OnChapterEnd;
            }

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntitySpawned, UniqueName, EntitySpawned_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.AddWorldCharm, UniqueName, OnWorldCharmAdded_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, UniqueName, GameplayStart_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, LevelLoaded_cb);
        }

        private void LevelLoaded(DorvinoEventArgs eventArgs)
        {
            AppleCharmsOnNextGameplayStart = true;
        }

        private void GameplayStart(DorvinoEventArgs eventArgs)
        {
            if (!AppleCharmsOnNextGameplayStart)
            {
                return;
            }

            AppleCharmsOnNextGameplayStart = false;
            // The list is emptied before the queue is read, so after this it holds exactly the
            // queued charms and any charm added by an AddWorldCharm event earlier in the level is
            // dropped.
            ActiveCharms.Clear();
            var transition = DorvinoGame.CurrentGame.MapTransition;

            // A null queue leaves the list empty for the whole level.
            if (transition.CharmsQueue != null)
            {
                foreach (var charm in transition.CharmsQueue)
                {
                    AddCharm(charm);
                    if (!charm.HideInUI)
                    {
                        Globals.Instance.GameActions.ShowNotification(Globals.Instance.CurentGameState.Players[0].transform.position, NotificationType.CharmReceived, 0f, charm.GetDisplayName());
                    }
                }
            }
        }

        public void EntitySpawned(DorvinoEventArgs eventArgs)
        {
            // The bus must deliver EntityRefEventArgs for this event; the as-cast yields null for
            // any other argument type.
            EntityRefEventArgs entityEventArgs = eventArgs as EntityRefEventArgs;
            foreach (var charm in ActiveCharms)
            {
                // Every active charm receives the spawn with the spawned entity and a null third
                // argument, in the order the charms were added.
                charm.OnEvent(BuffEvent.EntitySpawned, entityEventArgs.entity, null);
            }
        }

        private void OnWorldCharmAdded(DorvinoEventArgs eventArgs)
        {
            // The arguments must be WorldCharmArgs; the charm is activated at once, without a UI
            // notification.
            WorldCharmArgs fromNPC = eventArgs as WorldCharmArgs;
            AddCharm(fromNPC.worldCharm);
        }

        private void OnChapterEnd()
        {
            ActiveCharms.Clear();
        }
    }
}
