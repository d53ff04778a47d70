using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows "Loading" followed by 1 to 3 dots, cycling every half second; the bare "Loading" appears
/// on the fourth step.
/// </summary>
public class AnimatedLoadingText : MonoBehaviour
{
    private Text loadingText;
    private string dotsString;
    private float timer;

    private void Start()
    {
        // Get the Text component attached to this GameObject
        loadingText = GetComponent<Text>();
        dotsString = string.Empty;
        timer = 0f;
    }

    private void Update()
    {
        // The timer starts at zero, so the first dot appears on the first frame.
        timer -= Time.deltaTime;
        // Check if half a second has passed
        if (timer < 0)
        {
            // Add a dot to the text
            timer = 0.5f;
            dotsString += ".";

            // Reset the text after 4 dots are added
            if (dotsString == "....")
            {
                dotsString = string.Empty;
            }

            // Update the text to show "Loading" followed by the dots
            loadingText.text = "Loading" + dotsString;
        }
    }
}
