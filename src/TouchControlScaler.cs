/*
 * Scales a touch-control UI element once at Start so it keeps about the same physical size as on a
 * reference screen. It compares the window height in inches at the current dpi with the reference
 * height in inches, caps the ratio at maxScale, and applies it to a LayoutElement's sizes or else
 * to the transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchControlScaler : MonoBehaviour
{
    /// <summary>
    /// Screen.dpi is read on first access and cached in statics shared by every instance; 0 means
    /// the platform reported no dpi.
    /// </summary>
    private static float currentDPI
    {
        get
        {
            if (!dpiInitialized)
            {
                dpiInitialized = true;
                _currentDPI = Screen.dpi;
            }
            return _currentDPI;
        }
    }
    private static float _currentDPI;
    private static bool dpiInitialized = false;

    [SerializeField]
    private bool printReport = false;
    [SerializeField]
    private float referenceDPI = 264;
    [SerializeField]
    private int referenceHeightPx = 1536;
    // For computing real size, we only need to take into account the height of the window.
    // If reference and current device differ in orientation, use the window's width.
    [SerializeField]
    private bool referenceIsLandscape = true;
    [SerializeField]
    private float maxScale = 2;

    private void Start()
    {
        bool currentIsLandscape = Screen.width >= Screen.height;
        // When reference and current orientations differ, the width stands in for the height: a
        // portrait 1080x1920 screen against a landscape reference uses 1080.
        int currentHeightPx = (referenceIsLandscape != currentIsLandscape) ? Screen.width : Screen.height;

        // With an unknown dpi no scaling is applied; only the optional report is logged.
        if (currentDPI != 0)
        {        
            // The reference height in inches is 1536 / 264 ≈ 5.82.
            float referenceHeightInches = referenceHeightPx / referenceDPI;
            float currentHeightInches = currentHeightPx / currentDPI;

            // Example: 1080 px at 400 dpi is 2.7 in, so the reference's 5.82 in gives about 2.16,
            // which is capped at 2. There is no lower bound, so larger screens scale below 1.
            float scale = Mathf.Min(referenceHeightInches / currentHeightInches, maxScale);

            if (printReport)
            {
                Debug.LogErrorFormat("Ref height [{0}], ref dpi [{1:0.00}], height [{2}], dpi [{3:0.00}], scale [{4:0.00}]", referenceHeightPx, referenceDPI, currentHeightPx, currentDPI, scale);
            }

            LayoutElement layoutElement = GetComponent<LayoutElement>();
            if (layoutElement != null)
            {
                layoutElement.minWidth = layoutElement.minWidth * scale;
                layoutElement.preferredWidth = layoutElement.preferredWidth * scale;

                layoutElement.minHeight = layoutElement.minHeight * scale;
                layoutElement.preferredHeight = layoutElement.preferredHeight * scale;
            }
            else
            {
                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        else
        {
            if (printReport)
            {
                Debug.LogErrorFormat("Ref height [{0}], ref dpi [{1:0.00}], height [{2}], dpi [{3:0.00}]", referenceHeightPx, referenceDPI, currentHeightPx, currentDPI);
            }
        }
    }
}
