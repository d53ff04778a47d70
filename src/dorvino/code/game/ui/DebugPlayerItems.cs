/*
 * Debug UI component holding Text fields for one player's inventory, hammer and belt items, with a
 * helper that writes a list of strings into a Text, one entry per line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class DebugPlayerItems : MonoBehaviour
    {
        [Header("Tracked Player")]
        public int playerIndex = 0;

        [Header("UI References")]
        public Text inventoryItemsText;
        public Text hammerItemsText;
        public Text beltItemsText;

        // Update is called once per frame
        void Update()
        {
            
        }

        /// <summary>
        /// Skips a null destination and clears it first, so a null source leaves it empty; each
        /// entry ends with a newline.
        /// </summary>
        private void FillText(List<String> source, Text destination)
        {
            if (destination == null)
            {
                return;
            }

            destination.text = string.Empty;
            if (source != null)
            {
                foreach (var text in source)
                {
                    destination.text = destination.text + text + Environment.NewLine;
                }
            }
        }
    }
}
