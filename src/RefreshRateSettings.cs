using UnityEngine;

public class RefreshRateSettings : MonoBehaviour 
{
    public int minHzRate = 60;
    public int maxHzRate = 144;

    void Start () 
    {
        // find out what refresh rate the screen is
        Resolution res = Screen.currentResolution;

        // At 60 Hz or below the fixed step is left unchanged. At 144 Hz the step becomes about
        // 0.00694 s, and at 240 Hz it is clamped to 1/144.
        if (res.refreshRate > 60)
        {
            // keeps the fixed step between the min and max refresh rates

            float fixedStep = 1.0f / Screen.currentResolution.refreshRate;
            fixedStep = Mathf.Clamp(fixedStep, 1.0f / maxHzRate, 1.0f / minHzRate);

            Time.fixedDeltaTime = fixedStep;
        }
    }
}
