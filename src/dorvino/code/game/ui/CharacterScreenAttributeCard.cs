/*
 * Holds the avatar image and the two text fields shown on one attribute card.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace dorvino.code.game.ui
{
    public class CharacterScreenAttributeCard : MonoBehaviour
    {
        public Image Avatar;
        public TextMeshProUGUI TextValue;
        public TextMeshProUGUI AttributeValue;
    }
}
