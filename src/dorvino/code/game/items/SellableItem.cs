/*
 * Shared base for sellable items. It holds tags, price and a 0–100 spawn chance, and it uses the
 * GameObject's name as the item Id. Localization keys are built by appending ".name" or ".desc" to
 * that Id, so renaming the object changes which strings are found.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.content;
using dorvino.code.game.utils;


namespace dorvino.code.game.items
{
	public class SellableItem : MonoBehaviour
	{
		public TagList Tags;
		public int MonetaryValue;
		[Range(0, 100)]
		public int SpawnProbability;

        public string Id
        {
            get { return this.name; }
        }

        //Locale

        public string DisplayName
        {
            get
            {
                return GetLocalizedProperty(".name");
            }
        }

        public string DisplayHint
        {
            get
            {
                return GetLocalizedProperty(".desc");
            }
        }


        public string DisplayHintKey
        {
            get
            {
                return Id + ".desc";
            }
        }




        /// <summary>
        /// The key is Id + prop. For example, an object named potion with prop ".name" looks up
        /// "potion.name".
        /// </summary>
        protected string GetLocalizedProperty(string prop)
        {
            return LocalizedStrings.GetString(Id + prop);
        }

        protected string GetLocalizedPropertyId(string prop)
        {
            return Id + prop;
        }


        //I2 - locale

        [ContextMenu("Copy WIP Data To I2")]
        public void CopyToI2()
        {
            // Exports both the name and the description terms first, then saves the sources once
            // after both.
            LocalizationUtils.TryExportTermToI2wip(GetLocalizedPropertyId(".name"), Id);
            LocalizationUtils.TryExportTermToI2wip(GetLocalizedPropertyId(".desc"), Id);

            LocalizationUtils.SaveSources();
        }
    }
}
