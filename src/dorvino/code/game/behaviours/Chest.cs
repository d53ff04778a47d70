/*
 * Opens once, on the first Hit event that leaves the chest at zero health: it drops loot at a
 * spawn point, plays the "open" animation, moves to the Default layer and shows the opened-chest
 * effect.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class Chest : DorvinoBehaviour
    {
        private GameObject openedChestVFX;

        public LootDropConfig loot_config;
        public Transform spawnPos;
        private bool open;
        public override void GetReferences()
        {
            base.GetReferences();
            open = false;
            // A child named "opened_chest_vfx" is required; it is hidden here until the chest
            // opens.
            openedChestVFX = transform.Find("opened_chest_vfx").gameObject;
            openedChestVFX.SetActive(false);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Hit && !open)
            {
                var args = eventArgs as HitResultsEventArgs;
                // Hits that leave health above zero are ignored, so only the hit that breaks the
                // chest opens it.
                if (args.DefenderHealth > 0.0f)
                    return;

                // Falls back to a child named "spawn_pos_0"; if neither exists, loot is skipped
                // but the chest still opens.
                if(spawnPos == null)
                {
                    spawnPos = transform.Find("spawn_pos_0");
                }

                if(loot_config != null && spawnPos != null)
                {
                    loot_config.DropItems(spawnPos.position, null, 1f, 1f);
                }

                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
                {
                    AnimationName = "open",
                    Loop = false,
                    TimeScale = 1f
                });
                // Set after the drop so that later Hit events cannot drop loot again.
                open = true;
                ChangeLayerToDefault();
                EnableOpenedChestVFX();
            }
        }

        private void ChangeSortingLayerToGround()
        {
            MeshRenderer meshR = GetComponent<MeshRenderer>();
            meshR.sortingLayerName = "GroundFX";
            meshR.sortingOrder = 0;
        }
        private void EnableOpenedChestVFX()
        {
            openedChestVFX.SetActive(true);
        }

        private void ChangeLayerToDefault()
        {
            int newLayer = LayerMask.NameToLayer("Default");
            this.gameObject.layer = newLayer;
        }

        [ContextMenu("Test Drop")]
        void TestDrop()
        {
            // Editor-only test drop with no null checks, so both loot_config and spawnPos must be
            // set before using it.
            loot_config.DropItems(spawnPos.position, null, 1f, 1f);
        }
    }
}
