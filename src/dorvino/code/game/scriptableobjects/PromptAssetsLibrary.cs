/*
 * Holds the prompt visuals for every controller type and user action. Three editor context-menu
 * commands sort the list by different key orders. After sorting, each command rewrites every
 * DisplayName so its fields read in that same order. The names then show each entry's position in
 * the sort at a glance in the inspector.
 */
using System.Collections.Generic;
using dorvino.code.game.scriptableobjects.datatypes;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class PromptAssetsLibrary : ScriptableObject
    {
        [Header("Prompt visual assets for all controller types and user actions")]
        public List<PromptAsset> Assets;

        [ContextMenu("Sort by Button and Usage")]
        public void SortByButton()
        {
            // List.Sort is not stable, so entries with identical keys may swap places.
            Assets.Sort((a, b) => {
                int actionComparison = a.Action.CompareTo(b.Action);
                if (actionComparison != 0)
                    return actionComparison;

                int usageComparison = a.Usage.CompareTo(b.Usage);
                if (usageComparison != 0)
                    return usageComparison;

                return a.Type.CompareTo(b.Type);
            });

            foreach (PromptAsset a in Assets)
            {
                // Produces names such as "<action> | <usage> | <type>", matching the sort order
                // above.
                a.DisplayName = $"{a.Action} | {a.Usage.ToString()} | {a.Type.ToString()}";
            }
        }

        [ContextMenu("Sort by InputDevice and Button")]
        public void SortByController()
        {
            Assets.Sort((a, b) =>
            {
                int typeComparison = a.Type.CompareTo(b.Type);
                if (typeComparison != 0)
                    return typeComparison;

                int actionComparison = a.Action.CompareTo(b.Action);
                if (actionComparison != 0)
                    return actionComparison;

                int usageComparison = a.Usage.CompareTo(b.Usage);
                return usageComparison;
            });

            foreach (PromptAsset a in Assets)
            {
                // The name fields follow the sort keys: type, then action, then usage.
                a.DisplayName = $"{a.Type.ToString()} | {a.Action} | {a.Usage.ToString()}";
            }
        }

        [ContextMenu("Sort by InputDevice and Usage")]
        public void SortByControllerUsage()
        {
            Assets.Sort((a, b) => {
                int typeComparison = a.Type.CompareTo(b.Type);
                if (typeComparison != 0)
                    return typeComparison;

                int usageComparison = a.Usage.CompareTo(b.Usage);
                if (usageComparison != 0)
                    return usageComparison;

                int actionComparison = a.Action.CompareTo(b.Action);
                return actionComparison;
            });

            foreach (PromptAsset a in Assets)
            {
                // The name fields follow the sort keys: type, then usage, then action.
                a.DisplayName = $"{a.Type.ToString()} | {a.Usage.ToString()} | {a.Action}";
            }
        }
    }
}
