/*
 * Holds inspector-assigned references to a thumbnail image and a description text, with no
 * behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EhancementProperty : MonoBehaviour
{
    public Image EnhancementThumbnail;
    public TextMeshProUGUI EnhancementDescription;
}
