/*
 * Shows subtitles in sync with video playback. Each frame it reads the time from whichever player
 * is assigned, and finds the first subtitle line whose time window contains that time. It writes
 * that line's localised text into the label, or the line's raw text if the lookup fails. Start
 * numbers the lines by their list position, which the localised lookup depends on. Stop drops the
 * data, so later frames find no line and keep the label empty.
 */
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.ui.utils;
using UnityEngine;
using UnityEngine.Video;
using System.Linq;
using TMPro;

public class SubtitleDisplay : MonoBehaviour
{
    public SubtitleData subtitlesData;
    public VideoPlayer unityPlayer;
    public DorvinoVideoPlayer videoPlayer;

    public TextMeshProUGUI subtitleDisplayText;

    SubtitleLine currentLine;

    void Start()
    {
        Reset();
    }

    public void Reset()
    {
        ResetSubtitleData();
    }

    public void Stop()
    {
        currentLine = null;
        subtitlesData = null;

        SetSubtitleText(string.Empty);


    }

    void SetSubtitleText(string text)
    {
        if(subtitleDisplayText)
            subtitleDisplayText.text = text;
    }

    void Update()
    {
        double currentTime = 0;

        if (videoPlayer != null)
        {
            currentTime = videoPlayer.time;
        }

        // When both players are assigned, the Unity VideoPlayer's time wins because it is read
        // last. With neither player, the time stays 0.
        if (unityPlayer != null)
        {
            currentTime = unityPlayer.time;
        }

        var currentLine = FetchLine(currentTime);
        if (currentLine == null)
        {
            SetSubtitleText(string.Empty);
        }
        else
        {
            // The lookup uses the Index that ResetSubtitleData assigned, so it only matches when
            // Reset ran after the current data was set.
            var success = this.subtitlesData.TryGetLocalisedText(currentLine.Index, out var text);
            if (success)
            {
                SetSubtitleText(text);
            }
            else
            {
                //fallback to the subtitle text, if localised text fails
                SetSubtitleText(currentLine.SubtitleText);
            }
        }
    }

    void ResetSubtitleData()
    {
        if (subtitlesData == null)
        {
            currentLine = null;

            SetSubtitleText(string.Empty);

            return;
        }

        if (subtitlesData.SubtitleLines != null)
        {
            // ToList forces the lambda to run on every line; its result is discarded. Each line
            // gets its list position as Index, so a list of three lines gets 0, 1 and 2.
            subtitlesData.SubtitleLines.Select(x =>
            {
                x.Displayed = false;
                x.Index = subtitlesData.SubtitleLines.IndexOf(x);

                return x;
            }).ToList();
        }
    }

    SubtitleLine FetchLine(double currentTime)
    {
        if (subtitlesData == null)
        {
            return null;
        }

        if (subtitlesData.SubtitleLines == null)
        {
            return null;
        }

        for (int i = 0; i < this.subtitlesData.SubtitleLines.Count; i++)
        {
            var line = this.subtitlesData.SubtitleLines[i];
            // The window excludes the start and includes the finish. A line from 1.0 to 3.0 shows
            // at 3.0 but not at 1.0. When windows overlap, the earliest line in the list wins.
            if (currentTime <= line.FinishTimeSeconds && line.StartTimeSeconds < currentTime)
            {
                return line;
            }
        }

        return null;
    }
}
