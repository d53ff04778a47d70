/*
 * Marks an option object with the settings value it stands for.
 */
using UnityEngine;

namespace dorvino.code.game.ui.utils
{
    public class OptionSelectionWidgetValue : MonoBehaviour
    {
        public SettingsValue SettingValue;
    }
}
