/*
 * Scales this object's RectTransform so the image covers the target canvas at the aspect ratio its
 * rect had when first set up. UpdateSize fits the image to the canvas width, but only when the
 * canvas sizeDelta differs from the size recorded at the last fit. Each frame, Update first fits
 * the height if the canvas is relatively narrower than the image, then calls UpdateSize.
 */
using UnityEngine;

public class FillCanvasWithImage : MonoBehaviour
{
    [Tooltip("Make sure that this RectTransform is set to center and W/H are the image's native size")]
    public Canvas TargetCanvas;

    /// <summary>
    /// Width divided by height of this rect at the first SetupVariables call; later resizes do not
    /// change it.
    /// </summary>
    private float imageAspectRatio;
    private RectTransform imageRectTransform;
    private RectTransform canvasRectTransform;
    private Vector2 lastUpdatedCanvasSize;

    // Start is called before the first frame update
    void Start()
    {
        SetupVariables();
        UpdateSize();
    }

    // Update is called once per frame
    void Update()
    {
        //Fit canvas Height:
        if (canvasRectTransform.rect.width / canvasRectTransform.rect.height < imageAspectRatio)
        {
            // Example: image ratio 2 and canvas 800x600 gives 800/600 = 1.33 < 2, so the size
            // becomes (1200, 600), which overflows sideways and leaves no vertical gap.
            imageRectTransform.sizeDelta = new Vector2(canvasRectTransform.rect.height * imageAspectRatio, canvasRectTransform.rect.height);
        }

        UpdateSize();
    }

    public void UpdateSize()
    {
        SetupVariables();

        if (!TheCanvasIsFilled())
        {
            imageRectTransform.sizeDelta = new Vector2(canvasRectTransform.rect.width, canvasRectTransform.rect.width / imageAspectRatio);
            // Records sizeDelta, not rect, because TheCanvasIsFilled compares sizeDelta values.
            lastUpdatedCanvasSize = canvasRectTransform.sizeDelta;
        }
    }

    private bool TheCanvasIsFilled()
    {
        return lastUpdatedCanvasSize == canvasRectTransform.sizeDelta;
    }

    private void SetupVariables()
    {
        if (imageRectTransform == null || canvasRectTransform == null)
        {
            imageRectTransform = transform as RectTransform;
            canvasRectTransform = TargetCanvas.transform as RectTransform;
            imageAspectRatio = imageRectTransform.rect.width / imageRectTransform.rect.height;
        }
    }
}
