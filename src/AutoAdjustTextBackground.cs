/*
 * Resizes the text and its background to the text's preferred size plus margins, and does so again
 * whenever the text's character count changes.
 */
using System.Linq;
using UnityEngine;

using TMPro;

public class AutoAdjustTextBackground : MonoBehaviour
{
    public bool yFlexibleHeight = true;
    public float xMargin;
    public float yMargin;

    public float yMaxSize = 25;
    public float MinWidth = 30;

    public TextMeshProUGUI Text;

    int currentCharCount = 0;
    // Use this for initialization
    void Start()
    {
        currentCharCount = Text.text.Length;
        UpdateSize();
    }

    // Update is called once per frame
    void Update()
    {
        if (currentCharCount != Text.text.Length)
        {
            currentCharCount = Text.text.Length;
            UpdateSize();
        }
    }

    void UpdateSize()
    {
        Vector2 idealSize = Text.GetPreferredValues();
        
        RectTransform TextRectTransform = Text.transform as RectTransform;
        RectTransform BackgroundRectTransform = transform as RectTransform;

        // Example: preferred size (40, 30), xMargin 10, yMargin 4, yMaxSize 25 and MinWidth 30
        // give width 50 for both rects; the text height clamps 30 to 25 and the background clamps
        // 34 to 25. With yFlexibleHeight off, both heights are yMaxSize.
        float x = Mathf.Max((idealSize.x + xMargin), MinWidth);
        float y = yFlexibleHeight ? Mathf.Clamp(idealSize.y, 0, yMaxSize) : yMaxSize;
        TextRectTransform.sizeDelta = new Vector2(x, y);

        y = yFlexibleHeight ? Mathf.Clamp((idealSize.y + yMargin), 0, yMaxSize) : yMaxSize;
        BackgroundRectTransform.sizeDelta = new Vector2(x, y);
    }
}
