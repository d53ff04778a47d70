/*
 * Plays a cutscene clip into a RenderTexture shown on a RawImage, sends the clip's audio to the
 * object's AudioSource, and starts a separate audio event and music override keyed to the
 * cutscene. PlayVideo is a coroutine that activates the object, creates one VideoPlayer the first
 * time, waits for it to prepare and then sets videoIsPlaying. The flag is cleared when Unity
 * reports the loop point, when the user confirms the skip prompt, or by StopVideo, which also
 * deactivates the object and undoes the audio. The skip prompt stays hidden until Update sees the
 * first input.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Video;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui.utils {
    public class DorvinoVideoPlayer : MonoBehaviour
    {
        public const string SWITCH_VIDEO_FOLDER = "switch_videos";
        public const string PS4_VIDEO_FOLDER = "ps4_videos";

        public ControllerAwarePrompt skipPrompt;
        public RenderTexture videoRT;

        public event Action loopPointReached;
        
        [SerializeField]
        private bool isLooping;
        private PlayerController playerController;
        public SubtitleDisplay subtitlePlayer;
        public UnityEngine.UI.RawImage videoSurface;
        public UnityEngine.UI.RawImage switchVideoSurface;
        AudioEventInstance videoAudioEvent;
        public bool videoIsPlaying { get; private set; }
        private VideoPlayer videoPlayer;

        /// <summary>
        /// Reports the VideoPlayer's playback position in seconds, or 0 before PlayVideo has
        /// created the player.
        /// </summary>
        public double time {
            get {
                if (videoPlayer != null) {
                    return videoPlayer.time;
                }
                return 0;
            }
        }
        
        public void SetPlayerController(PlayerController pc) {
            playerController = pc;
            // The controller is forwarded to the skip prompt only when one is assigned.
            if (skipPrompt) {
                skipPrompt.SetPlayerController(pc);
            }
        }

        private void Update() {
            // Shows the prompt on the first frame any input arrives while it is hidden, and
            // subscribes each time it does so; SkipPrompt_OnUserAction removes that subscription.
            if (!skipPrompt.gameObject.activeInHierarchy && DorvinoInput.HasInputThisFrame()) {
                skipPrompt.gameObject.SetActive(true);
                skipPrompt.OnUserAction += SkipPrompt_OnUserAction;
            }
        }

        private void SkipPrompt_OnUserAction(ControllerAwarePrompt sender) {
            // Unsubscribes before hiding so that the next reveal in Update attaches the handler
            // again; the video is not stopped here, only the flag is cleared.
            skipPrompt.OnUserAction -= SkipPrompt_OnUserAction;
            skipPrompt.gameObject.SetActive(false);
            videoIsPlaying = false;
            DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.no_time_to_read");
        }

        private void StartAudioPlayback(string videoId) {
            // Stop previous one
            if (videoAudioEvent.isValid()) {
                videoAudioEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            
            // Start new one
            string id = DorvinoAudioHelper.GetCutsceneEventId(videoId);
            videoAudioEvent = DorvinoAudioHelper.TryPlaySoundWithID(id);
        }

        void StopAudioPlayback() {
            if (videoAudioEvent.isValid()) {
                videoAudioEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }
        
        public IEnumerator PlayVideo(CutsceneData cutscene, Camera targetCamera)
        {
            gameObject.SetActive(true);
            skipPrompt.gameObject.SetActive(false);

            AudioSource audioSource = GetComponent<AudioSource>();
            subtitlePlayer = GetComponent<SubtitleDisplay>();
            // Subtitles are set up only when the component exists and the cutscene has subtitle
            // data; the display is given this player as its source.
            if (subtitlePlayer && cutscene.Subtitle != null) {
                subtitlePlayer.subtitlesData = cutscene.Subtitle;
                subtitlePlayer.videoPlayer = this;
            }
            
            // Stays false until preparation finishes, so anything polling the flag does not treat
            // an earlier playback as current.
            videoIsPlaying = false;
            
            videoSurface.gameObject.SetActive(true);
            if(switchVideoSurface)
	            switchVideoSurface.gameObject.SetActive(false);
            videoSurface.texture = videoRT;

            // The VideoPlayer is added once and reused; isLooping and the loop-point handler are
            // applied only when it is created, so changing isLooping after the first PlayVideo
            // does not reach the player.
            if (videoPlayer == null)
            {
                this.videoPlayer = gameObject.AddComponent<VideoPlayer>();
                
                videoPlayer.isLooping = isLooping;
               
                videoPlayer.loopPointReached += VideoPlayer_loopPointReached;
            }
            
            // Render mode and target are set on every call, so a swapped videoRT is picked up by
            // the reused player.
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            videoPlayer.targetTexture = videoRT;


            if (cutscene != null && cutscene.Video != null)
            {
                var clip = cutscene.Video;
                this.videoPlayer.clip = clip;
                
                // Sends audio track 0 of the clip to this object's AudioSource instead of to
                // direct output.
                this.videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
                this.videoPlayer.EnableAudioTrack(0, true);
                this.videoPlayer.SetTargetAudioSource(0, audioSource);
                
                // Prepare runs asynchronously; the loop yields one frame at a time until
                // isPrepared is true, so a clip that never prepares keeps the coroutine waiting.
                this.videoPlayer.Prepare();
                while (!this.videoPlayer.isPrepared)
                {
                    yield return null;
                }

                if (this.videoPlayer.isPrepared)
                {
                    this.videoPlayer.Play();
                    videoIsPlaying = true;

                    // The music override and cutscene audio begin only after playback starts;
                    // StopVideo removes the same "cutscene" key.
                    DorvinoAudioManager.MusicOverrideAdd("cutscene");
                    StartAudioPlayback(cutscene.name);
                }
            }
            
            if (subtitlePlayer) {
            	subtitlePlayer.Reset();
            }
        }

        public void PauseVideo() {
            if (videoPlayer != null)
            {
                videoPlayer.Pause();
            }
        }

        /// <summary>
        /// Works whether or not a VideoPlayer exists; deactivating the object also stops Update
        /// from watching for skip input, and the music override and audio started in PlayVideo are
        /// undone.
        /// </summary>
        public void StopVideo() {
            if (this.videoPlayer != null)
            {
                this.videoPlayer.Stop();
            }

            this.gameObject.SetActive(false);
            videoIsPlaying = false;

            DorvinoAudioManager.MusicOverrideRemove("cutscene");
            StopAudioPlayback();
            if (subtitlePlayer) {
	            subtitlePlayer.Stop();
            }
        }

        /// <summary>
        /// Unity raises loopPointReached at the end of the clip, and at the end of every pass when
        /// looping; only the flag is cleared here.
        /// </summary>
        void VideoPlayer_loopPointReached(UnityEngine.Video.VideoPlayer source)
        {
            this.videoIsPlaying = false;
        }
    }
}
