/*
 * Shows one item on a pedestal and publishes its id to the Lua variable placed_item and to a quest
 * flag keyed by questId and the parent object's name. Every read and every change goes through
 * RefreshItem, so the published id always matches what is shown.
 */
using PixelCrushers.DialogueSystem;

using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;



namespace dorvino.code.game.behaviours.dialogue.actors
{
    class Pedestal : DorvinoBehaviour
    {



        [SerializeField]
        string questId;

        [SerializeField]
        string itemId;

        public SpriteRenderer ItemView;

        const string PlacedItemVariable = "placed_item";

        public override void Initialize()
        {
            base.Initialize();
            RefreshItem();
        }

        public string GetItemId()
        {
            // Reading the id also refreshes it, which clears an id that no longer resolves to an
            // item.
            RefreshItem();
            return itemId;
        }

        public void TakeItem(Entity player)
        {
            itemId = null;
            RefreshItem();
        }

        public void PlaceItem(Entity player, string newItemId)
        {
            itemId = newItemId;
            RefreshItem();
        }

        void RefreshItem()
        {
            // An empty string is treated like null, and both end up stored as null.
            if(itemId != null && itemId != string.Empty)
            {
                var item = Globals.Content.Items.GetById(itemId);
                if(item != null)
                {
                    ItemView.sprite = item.UISprite;
                    ItemView.enabled = true;
                }
                else
                {
                    // An id that matches no item is dropped, so the pedestal shows nothing and
                    // publishes null.
                    itemId = null;
                    ItemView.sprite = null;
                    ItemView.enabled = false;
                }
            }
            else
            {
                itemId = null;
                ItemView.sprite = null;
                ItemView.enabled = false;
            }
            DialogueLua.SetVariable(PlacedItemVariable, itemId);
            // The flag key is the parent's name, so two pedestals under parents with the same name
            // in one quest overwrite each other's flag.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag(questId, transform.parent.name, itemId);
        }

    }
}
