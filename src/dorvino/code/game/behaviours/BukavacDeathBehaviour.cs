/*
 * Resolves the spare-or-kill choice for a yielding Bukavac. Each update it polls the persistent
 * BukavacKilled and BukavacSpared events under a fixed name; for whichever arrives, it plays the
 * matching yield animation, records a world flag on the interacting entity and rolls the matching
 * drop list. After the yield_success animation completes, the object recycles itself.
 */
using System.Linq;
using dorvino.code.engine;
using UnityEngine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class BukavacDeathBehaviour : DorvinoBehaviour
    {
        public GameObject DialogueEncounter;

        [Header("List of drops on Spare")]
        public ItemDropProbability[] OnSpareItems;

        [Header("List of drops on Kill")]
        public ItemDropProbability[] OnKillItems;
        private const string UniqueName = "BukavacDeathBehaviour";

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Both events are processed every frame under the same name, and both handlers read
            // the args as InteractedWithEventArgs.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.BukavacKilled,
                                                               UniqueName, OnUserSelectedKill);

            Globals.Instance.Events.ProcessPersistentEvents( DorvinoEvents.BukavacSpared,
                                                               UniqueName, OnUserSelectedSpare);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }
            var animationArgs = eventArgs as AnimationEventArgs;
            if (animationArgs.AnimationName == "yield_success" && animationArgs.AnimationEvent == "Complete")
            { 
                gameObject.Recycle();
            }
        }

        private void OnUserSelectedSpare(DorvinoEventArgs eventArgs)
        {
            DorvinoEventsHelper.ChangeAnimation(entity, "yield_success");

            var args = eventArgs as InteractedWithEventArgs;

            Globals.Instance.GameActions.AddWorldFlag("bukavac_encounter", "spared", args.SourceEntity.transform);
            
            // The notification appears at the first player's position and fills the localized
            // WillRemember text with the creature's name.
            Globals.Instance.GameActions.ShowNotification(Globals.Instance.CurentGameState.Players[0].transform.position, 
                NotificationType.QuestLogReceived, 0f, string.Format(LocalizedStrings.GetString("Notification.WillRemember"), "Bukavak"));
            TrySpawnAnItem(OnSpareItems);
        }

        private void OnUserSelectedKill(DorvinoEventArgs eventArgs)
        {
            DorvinoEventsHelper.ChangeAnimation(entity, "yield_failure");

            var args = eventArgs as InteractedWithEventArgs;

            Globals.Instance.GameActions.AddWorldFlag("bukavac_encounter", "killed", args.SourceEntity.transform);

            TrySpawnAnItem(OnKillItems);

        }

        private void TrySpawnAnItem(ItemDropProbability[] items)
        {
            // Each entry is rolled on its own, so several items can drop at once. Random.Range
            // with integers excludes 100, giving a roll of 0 to 99, so a DropProbability of 30
            // passes on rolls 0 to 30.
            for(int i=0;i<items.Length;i++)
            {
                var rnd = Random.Range(0, 100);

                if (rnd <= items[i].DropProbability)
                {
                    // Picks uniformly among all content items that carry the entry's required
                    // tags, then spawns that item here, passing "drop".
                    var availableItems = Globals.Content.Items
                        .GetItemsWithTags(items[i].RequiredTags, null)
                        .ToList();

                    var selectedItem = Random.Range(0, availableItems.Count);

                    Globals.Instance.GameActions.SpawnItem(availableItems[selectedItem].Id,
                        transform.position, "drop");
                }
            }
        }

        private void EnableDialogue()
        {
            DialogueEncounter.SetActive(true);
        }
    }
}
