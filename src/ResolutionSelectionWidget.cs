/*
 * Arrow selector over the screen's supported resolutions: the first Update lists them as width x
 * height and selects the current one, and each selection parses the shown text back into a
 * resolution, keeping the full-screen state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class ResolutionSelectionWidget : SelectionWithArrowsWidget
{
    private Resolution [] resolutions;
    private void Update()
    {
        if (resolutions == null)
        {
            resolutions = Screen.resolutions;
            OptionsStrings.Clear();
            foreach (var resolution in resolutions)
            {
                OptionsStrings.Add(resolution.width + "x" + resolution.height);
            }

            int resIndex = GetIndexOfCurrentResolutin();
            CurrentSelectionText.text = OptionsStrings[resIndex];
            CurrentIndex = resIndex;
        }
    }

    public override void HandleSelection()
    {
        // For example "1920x1080" splits into "1920" and "1080".
        string []res =  CurrentSelectionText.text.Split('x');
        Screen.SetResolution(int.Parse(res[0]), int.Parse(res[1]), Screen.fullScreen);
    }

    private int GetIndexOfCurrentResolutin()
    {
        Resolution currRes = Screen.currentResolution;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == currRes.width && resolutions[i].height == currRes.height)
            {
                return i;
            }
        }

        // Falls back to the first entry when the current resolution is not listed.
        return 0;
    }
}
