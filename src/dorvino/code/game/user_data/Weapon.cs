/*
 * Pairs a weapon's saved data with its definition. On construction it looks up the weapon's UI and
 * in-game sprites in the global content library, using ids built from the weapon id and ore id.
 * Display name and description texts are fetched from the definition on every access, passing the
 * ore id where the text depends on it.
 */
using dorvino.code.game.scriptableobjects.crafting;
using UnityEngine;
using dorvino.code.game.user_data.data;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects;
using System.Text;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.user_data
{
    [System.Serializable]
    public class Weapon 
    {
        public WeaponData Data;
        public WeaponDefinition Definition;
        public Sprite SpineSprite;
        public Sprite UISprite;
        public Sprite SpineBackwardHandle;
        public Sprite SpineBackwardHead;
        public Sprite SpineForwardHandle;
        public Sprite SpineForwardHead;
        public Sprite SpineTopHead;
        public bool IsLethal;
        
        /// <summary>
        /// Data and Definition must be assigned before SelectWeaponSprite, which reads Id, OreId
        /// and Definition.WeaponType.
        /// </summary>
        public Weapon(WeaponData data, WeaponDefinition definition) 
        {
            this.Data = data;
            this.Definition = definition;
            SelectWeaponSprite();
            SetLethalness();
        }

        public string Id { get { return this.Data.WeaponId; } }

        public string DisplayName
        {
            get { return this.Definition.GetNameWithOre(this.Data.OreId); }
        }

        public string Description
        {
            get { return this.Definition.GetDescription(); }
        }

        public string ExtraDescriptionText
        {
            get { return this.Definition.GetExtendedDescriptionText(this.Data.OreId); }
        }

        public string ExtraDescriptionTextKey
        {
            get { return this.Definition.GetExtendedDescriptionTextKey(this.Data.OreId); }
        }

        private void SelectWeaponSprite()
        {
            // Ids take the form prefix + weapon id + '_' + ore id; with id "axe" and ore "iron",
            // the lookups are "ui_axe_iron" and "spine_axe_iron".
            StringBuilder spriteName = new StringBuilder();
			char d = '_';
            spriteName.Append(this.Id);
            spriteName.Append(d);
            spriteName.Append(this.Data.OreId);
            string idUi = "ui_" + spriteName;
            string idSpine = "spine_" + spriteName;
            var contentLibrary = Globals.Instance.ContentLibrary;
            UISprite = contentLibrary.WeaponSprites.GetById(idUi);
            SpineSprite = contentLibrary.WeaponSprites.GetById(idSpine);

            // Only primary weapons get the five part sprites, such as
            // "spine_axe_iron_backward_handle"; for other weapons these fields stay null after
            // construction.
            if ( Definition.WeaponType == WeaponType.Primary)
            {
                SpineBackwardHandle = contentLibrary.WeaponSprites.GetById(idSpine + "_backward_handle");
                SpineBackwardHead = contentLibrary.WeaponSprites.GetById(idSpine + "_backward_head");
                SpineForwardHandle = contentLibrary.WeaponSprites.GetById(idSpine + "_forward_handle");
                SpineForwardHead = contentLibrary.WeaponSprites.GetById(idSpine + "_forward_head");
                SpineTopHead = contentLibrary.WeaponSprites.GetById(idSpine + "_top_head");
            }
        }

        private void SetLethalness()
        {
            // IsLethal is set to true for every weapon.
            IsLethal = true;
        }
    }
}
