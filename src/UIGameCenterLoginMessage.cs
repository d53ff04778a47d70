/*
 * Shows a Game Center login message; once more than 20 seconds of real time have passed since the
 * object was enabled, it switches once to a longer text, and re-enabling restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIGameCenterLoginMessage : MonoBehaviour
{
    private const float MESSAGE_CHANGE_TIME_S = 20f;

    [SerializeField]
    private TextMeshProUGUI message;

    private float startTimeS;
    private bool firstMessage = true;

    private void OnEnable()
    {
        startTimeS = Time.realtimeSinceStartup;
        firstMessage = true;
        message.text = "Logging in to Game Center...";
    }

    private void Update()
    {
        if (firstMessage && Time.realtimeSinceStartup - startTimeS > MESSAGE_CHANGE_TIME_S)
        {
            firstMessage = false;
            message.text = "Logging in to Game Center (this may take several minutes...)";
        }
    }
}
