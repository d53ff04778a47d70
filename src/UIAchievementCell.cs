/*
 * Fills one achievement row. The name and description come from the key with ".name" and ".desc"
 * appended, the optional checkmark and frame follow the finished state, and the given image is
 * shown. A hidden achievement that is not yet finished shows a generic description and the hidden
 * thumbnail instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game;

public class UIAchievementCell : MonoBehaviour
{
    [Header("References")]
    public GameObject FinishedCheckmark;

    public GameObject FinishedFrame;
    public RawImage Thumbnail;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Description;

    [Header("Assets")]
    public Texture HiddenThumbnail;

    private bool isFinished;

    public void SetAchievementData(string achievementKey, bool isHidden, bool isFinished, Texture2D image)
    {
        this.isFinished = isFinished;
        Name.text = LocalizedStrings.GetString(achievementKey + ".name");
        Description.text = LocalizedStrings.GetString(achievementKey + ".desc");

        if (FinishedCheckmark)
        {
            FinishedCheckmark.SetActive(isFinished);
        }

        if (FinishedFrame)
        {
            FinishedFrame.SetActive(isFinished);
        }

        Thumbnail.texture = image;
        // These overrides run after the normal fill, so a finished hidden achievement keeps its
        // real text and image.
        if (isHidden && !isFinished)
        {
            Description.text = LocalizedStrings.GetString("achievement.hidden.desc");
            Thumbnail.texture = HiddenThumbnail;
        }
    }
}
