/*
 * Sets the alignment of the TextMeshProUGUI on this object to Right every frame, so any other
 * alignment lasts at most one frame.
 */
using TMPro;
using UnityEngine;

public class ForceRightAlignment : MonoBehaviour
{
    private TextMeshProUGUI tmPro;

    private void Start()
    {
        tmPro = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        if (tmPro)
        {
            tmPro.alignment = TextAlignmentOptions.Right;
        }
    }
}
