/*
 * Fills a TextMeshPro label from the legacy LocalizedStrings table using StringKey, refreshing it
 * on initialisation or when the key changes. An editor context-menu action swaps the component for
 * an I2 Localize component that uses the same term.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using TMPro;

namespace dorvino.code.game.ui
{
    public class DorvinoText : DorvinoBehaviour
    {
        [Header("String key for lookup in language file")]
        public string StringKey;

        // cache
        private TextMeshProUGUI text;

        [ContextMenu("Replace With i2")]
        public void ReplaceWithI2()
        {
            // The new I2 component receives StringKey as its term before this component and its
            // entity are destroyed immediately.
            var i2Localize = gameObject.AddComponent<I2.Loc.Localize>();
            i2Localize.Term = StringKey;

            DestroyImmediate(this.entity);
            DestroyImmediate(this);
        }

        public override void GetReferences()
        {
            base.GetReferences();

            // The text component is cached here, so UpdateLocalizedText does nothing if it runs
            // before GetReferences or on an object without a TextMeshProUGUI.
            text = GetComponent<TextMeshProUGUI>();
        }

        public void UpdateLocalizedText()
        {
            if (text != null)
            {
                text.text = LocalizedStrings.GetString(StringKey);
            }
        }

        public void SetNewStringKey(string key)
        {
            StringKey = key;
            // Setting a new key refreshes the label immediately.
            UpdateLocalizedText();
        }

        public override void Initialize()
        {
            base.Initialize();

            UpdateLocalizedText();
        }
    }
}
