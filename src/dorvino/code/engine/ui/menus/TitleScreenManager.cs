/*
 * Steps through a sequence of title-screen pages and hands off to GameLoader after the last one.
 * Each TitleScreenPage decides when it is done, through a countdown, a wait for global content,
 * player input, or the end of its video in TitleScreenVideoPage. The manager plays a demo video
 * after TimeToAutoVideo seconds without input and hides it on the next input, which then does not
 * advance a page. ReturnToTitleScreen is a static coroutine that stops all FMOD events and reloads
 * the start scene. It also sets a static flag so the new manager opens on its last page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using DG.Tweening;
using dorvino.code.engine.audio;
using dorvino.code.game.utils;
using dorvino.code.game.enums;
using TMPro;
using dorvino.code.engine.ui.scenemanagers;

/// <summary>
/// Base page: finished once TimeToFinish has counted below zero and, if asked, global content has
/// loaded.
/// </summary>
public class TitleScreenPage : MonoBehaviour
{
	/// <summary>
	/// The manager advances this page only on input and never checks IsFinished.
	/// </summary>
	public bool WaitForPlayerInput;
    /// <summary>
    /// Input calls ForceSkip on this page.
    /// </summary>
    public bool SkipOnPlayerInput;
    public bool WaitOnGlobalContent;

    public bool SkipInEditor = true;
	/// <summary>
	/// Seconds left, decreased by Update on every frame the page is active.
	/// </summary>
	public float TimeToFinish = 1f;

    private CanvasGroup canvasGroup;
    
    /// <summary>
    /// canvasGroup is only looked up in Hide; the manager hides every page in Start, so it is
    /// cached before any Show.
    /// </summary>
    public virtual void Show()
    {
        this.gameObject.SetActive(true);
        if (this.canvasGroup)
        {
            this.canvasGroup.alpha = 1;
        }
    }

	public virtual void Hide(bool noTween = false)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        
        // noTween hides at once; otherwise the group fades over one second and the object stays
        // active until the fade completes.
        if(noTween)
        {
            canvasGroup.alpha = 0;
            this.gameObject.SetActive(false);
        }
        else
        {
            var tween = canvasGroup.DOFade(0f, 1f);

            tween.SetEase(DG.Tweening.Ease.InOutSine);
            tween.OnComplete(() =>
            {
                this.gameObject.SetActive(false);
            });
        }
    }

    public virtual void ForceSkip()
    {
        // A negative time makes the next IsFinished true unless the content gate still holds.
        TimeToFinish = -1;
    }

    public virtual bool IsFinished()
	{
        if (this.WaitOnGlobalContent)
        {
            if (dorvino.code.game.utils.Globals.Content == null || !dorvino.code.game.utils.Globals.Content.IsContentLoaded())
            {
                return false;
            }
        }

		// With TimeToFinish 1, this turns true after about one second of active frames.
		return (TimeToFinish < 0);
    }

    void Update()
	{
		TimeToFinish -= Time.deltaTime;
    }
}

namespace dorvino.code.engine.ui.menus
{
public class TitleScreenManager : MonoBehaviour
{
	public bool SkipThisScreen;
	public float TimeToAutoVideo;
    public GameLoader GameLoader;

	public TMPro.TextMeshProUGUI AppleTVControllerMessage;
	public TitleScreenPage[] Pages;
	public int currentPageIndex;
	
	private float delay;
	private bool demoVideoActive;
    private bool cachedCursorState;
    private float idleTime;
	private VideoPlayer demoVideoPlayer;

    /// <summary>
    /// Static, so it survives the scene reload; once set, later title-screen loads also open on the
    /// last page.
    /// </summary>
    private static bool returnToTitleScreen = false;

    public static IEnumerator ReturnToTitleScreen()
    {
        returnToTitleScreen = true;

        if (FMODUnity.RuntimeManager.HasBanksLoaded)
        {
            FMOD.Studio.Bus bus;
            // In FMOD Studio, "bus:/" is the master bus, so every playing event is stopped.
            if (FMODUnity.RuntimeManager.StudioSystem.getBus("bus:/", out bus) == FMOD.RESULT.OK)
            {
                bus.stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }

        AsyncOperation async = SceneManager.LoadSceneAsync("start");
        // With activation off, Unity holds loading at 0.9 progress, leaving time for the cleanup
        // below.
        async.allowSceneActivation = false;

        // Wait until we are done loading the scene
        while (async.isDone == false)
        {
            if (async.progress >= .9f)
            {
                DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack = new DorvinoScreenManagement.ScreenStack();

                yield return MandatoryPrefabsHandler.UnloadDependencies();

                string systemLanguage = I2.Loc.LocalizationManager.GetCurrentDeviceLanguage(false);

                string supportLanguage = I2.Loc.LocalizationManager.GetSupportedLanguage(systemLanguage);

                // An unsupported device language leaves the current language unchanged.
                if(!string.IsNullOrEmpty(supportLanguage))
                {
                    I2.Loc.LocalizationManager.SetLanguageAndCode(supportLanguage, I2.Loc.LocalizationManager.GetLanguageCode(supportLanguage), false, false);
                }

                async.allowSceneActivation = true;
            }
            yield return null;
        }

        // Runs after the scene has activated.
        yield return Globals.Instance.CameraTransitions.FromBlack();
    }

    void Start()
    {
        this.delay = 0.5f;
		this.idleTime = 0;
		this.demoVideoActive = false;
		AppleTVControllerMessage.gameObject.SetActive(false);
		// Every page is hidden instantly so only the chosen one appears.
		for (int i = 0; i < this.Pages.Length; i++)
        {
            this.Pages[i].Hide(true);
        }
		if (returnToTitleScreen)
		{
            ShowPage(this.Pages.Length - 1);
        }
		else
		{
            this.ShowPage(0);
        }
        this.demoVideoPlayer = GetComponent<VideoPlayer>();
    }

    private void ShowPage(int index)
    {
        // An index past the end is ignored here; Update then sees it and loads the game.
        if (index >= this.Pages.Length)
        {
            return;
        }

		this.currentPageIndex = index;
		this.Pages[index].Show();
	}

	void Update()
    {
        // Bypasses all pages and loads the game at once.
        if (this.SkipThisScreen)
		{
            this.GameLoader.Load();
            this.gameObject.SetActive(false);
            return;
        }
		if (this.demoVideoPlayer != null)
		{
			if(!this.demoVideoActive)
			{
				this.idleTime += Time.deltaTime;
			}
			// The idle time grows only while the video is off, and ShowGameplayVideo resets it to
			// 0.
			if(this.idleTime > this.TimeToAutoVideo)
			{
				this.ShowGameplayVideo();
			}
		}
		bool hasInputThisFrame = dorvino.code.game.utils.DorvinoInput.HasInputThisFrame();
		if (hasInputThisFrame)
		{
			this.idleTime = 0f;
			// Input during the demo only dismisses it; clearing the flag stops the same press from
			// also advancing a page.
			if(this.demoVideoActive)
			{
                this.HideGameplayVideo();
				hasInputThisFrame = false;
			}
		}
        if (this.currentPageIndex >= this.Pages.Length)
        {
            this.GameLoader.Load();
            this.gameObject.SetActive(false);
            return;
        }

		TitleScreenPage currentPage = this.Pages[currentPageIndex];
		if (currentPage.WaitForPlayerInput)
		{
			// Only switched on here, so the message stays on once Siri Remote input has been seen.
			if(!this.AppleTVControllerMessage.gameObject.activeSelf)
			{
                this.AppleTVControllerMessage.gameObject.SetActive(dorvino.code.game.utils.DorvinoInput.HasInputFromSiriRemote());
			}
            if (hasInputThisFrame)
            {
                dorvino.code.game.utils.DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuConfirm);
                currentPage.Hide();
                this.currentPageIndex += 1;
                ShowPage(this.currentPageIndex);
            }
            // Input-waiting pages return here and skip the finish check below.
            return;
        }
		if( currentPage.SkipOnPlayerInput)
		{
            if (hasInputThisFrame)
            {
                currentPage.ForceSkip();
            }
        }
        // Automatic advance also waits until the Apple Arcade splash reports finished.
        if (currentPage.IsFinished() && AppleArcadeSplash.AppleArcadeSplashFinished)
        {
            currentPage.Hide();
            this.currentPageIndex += 1;
            ShowPage(this.currentPageIndex);
        }
    }

    private void OnGUI()
    {
        // While the demo runs, its texture is drawn over the whole screen each GUI pass.
        if (this.demoVideoActive && this.demoVideoPlayer.texture)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), this.demoVideoPlayer.texture, ScaleMode.StretchToFill);
        }
    }

    private void ShowGameplayVideo()
    {
		this.idleTime = 0f;
        if (this.demoVideoPlayer == null)
		{
            return;
		}
        this.demoVideoActive = true;
        this.demoVideoPlayer.Play();
        Screen.fullScreen = true;
        // Saved so HideGameplayVideo can restore the cursor.
        this.cachedCursorState = Cursor.visible;
        Cursor.visible = false;
    }

    private void HideGameplayVideo()
    {
        this.idleTime = 0f;

        if (this.demoVideoPlayer == null)
        {
            return;
        }

		this.demoVideoActive = false;
        // Pausing keeps the position, so the next Play resumes the demo where it stopped.
        this.demoVideoPlayer.Pause();
        Cursor.visible = this.cachedCursorState;
    }
}
}

/// <summary>
/// A page that finishes when its clip reaches the end or is skipped; IsFinished ignores
/// TimeToFinish and the content gate.
/// </summary>
public class TitleScreenVideoPage : TitleScreenPage
{
    public VideoClip videoClip;
    public string switchVideoPath;
    public AudioSource audioSource;
    public AudioEventInstance audioEvent;

    public RenderTexture videoRenderTexture;
    public RawImage videoSurface;
    public RawImage switchVideoSurface;

    bool isVideoPlaying;
    bool isSwitchVideoPlaying;

    VideoPlayer videoPlayer;

    void StartPLayback()
    {
        // Any earlier cutscene audio fades out before a new event starts.
        if (audioEvent.isValid())
        {
            audioEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        // The audio event is looked up from the clip's name.
        var audioId = dorvino.code.game.utils.DorvinoAudioHelper.GetCutsceneEventId(videoPlayer.clip.name);

        this.audioEvent = dorvino.code.game.utils.DorvinoAudioHelper.TryPlaySoundWithID(audioId);

        this.videoPlayer.Play();
    }

    void StopPlayback()
    {
        isVideoPlaying = false;

        if (audioEvent.isValid())
        {
            audioEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    /// <summary>
    /// Sets up the player to render into the render texture and send audio to the AudioSource, then
    /// prepares it paused at time 0 so Show can start playback.
    /// </summary>
    void Awake()
    {
        isVideoPlaying = true;

        videoSurface.gameObject.SetActive(true);
        switchVideoSurface.gameObject.SetActive(false);
        videoSurface.texture = videoRenderTexture;
        
        if (this.videoPlayer == null)
        {
            this.videoPlayer = base.gameObject.AddComponent<VideoPlayer>();
        }

        this.videoPlayer.renderMode = VideoRenderMode.RenderTexture;
        this.videoPlayer.targetTexture = this.videoRenderTexture;
        this.videoPlayer.playOnAwake = false;
        this.videoPlayer.isLooping = false;
        // With looping off, this fires once at the end of the clip and ends the page.
        this.videoPlayer.loopPointReached += VideoPlayer_loopPointReached;
        this.videoPlayer.clip = videoClip;
        this.videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        this.videoPlayer.EnableAudioTrack(0, true);
        this.videoPlayer.SetTargetAudioSource(0, this.audioSource);
        this.videoPlayer.Prepare();

        this.videoPlayer.Pause();
        this.videoPlayer.time = 0;
    }
    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    public override void Show()
    {
        base.Show();

        StartPLayback();

        // Set after playback starts so a page shown again is not treated as finished.
        isVideoPlaying = true;
    }

    void VideoPlayer_loopPointReached(VideoPlayer source)
    {
        StopPlayback();
    }

    public override void ForceSkip()
    {
        // Ends the page through StopPlayback; TimeToFinish is not changed.
        this.StopPlayback();
    }
    public override bool IsFinished()
    {
        return !isVideoPlaying;
    }
}
