/*
 * Turns the dialogue system's standard subtitle panel into a speech bubble placed over its
 * speaker. ShowSubtitle runs the base display, fills the name tag from localized actor names,
 * picks a camera, and moves the panel to the screen position of the speaker's bubble origin.
 * LateUpdate keeps following that origin while it is set, and HideSubtitle clears it. The
 * positioner component, when present, recomputes the layout after every move. DoFastForward can
 * end the typewriter effect of an open line.
 */
using DG.Tweening;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;
namespace dorvino.code.game.ui
{
    public class SpeechBubbleSubtitlePanel : StandardUISubtitlePanel
    {
        /// <summary>
        /// Looked up lazily on the first ShowSubtitle, including inactive children.
        /// </summary>
        private AbstractTypewriterEffect typeWriterEffect = null;

        private Transform trackedOrigin;
        private SpeechBubblePositioner myPositioner;
        /// <summary>
        /// Set for each subtitle. For both placement and tracking it picks the main camera for
        /// overlay-layer speakers and the in-game camera for others.
        /// </summary>
        private bool trackedIsInRaltenexScreen;

        private Transform nameTag;

        private void Awake()
        {
            myPositioner = GetComponent<SpeechBubblePositioner>();
            nameTag = transform.FindDeepChild("name_tag_root");
        }

        /// <summary>
        /// Returns true only if it stopped a running typewriter on an open panel; otherwise it
        /// changes nothing and returns false.
        /// </summary>
        public bool DoFastForward()
        {
            if (typeWriterEffect != null && typeWriterEffect.isPlaying && isOpen)
            {
                typeWriterEffect.Stop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The world position is projected with the main camera; the canvas camera is used only for
        /// the screen-to-rectangle step.
        /// </summary>
        public Vector3 worldToUISpace(Canvas parentCanvas, Vector3 worldPos)
        {
            //Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            Vector2 movePos;

            //Convert the screenpoint to ui rectangle local point
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, screenPos, parentCanvas.worldCamera, out movePos);
            //Convert the local point to world point
            return parentCanvas.transform.TransformPoint(movePos);
        }

        public override void ShowSubtitle(Subtitle subtitle)
        {
            // Cleared first so LateUpdate stops following the previous speaker, even when this
            // call returns early for a missing actor transform.
            trackedOrigin = null;

            if (typeWriterEffect == null)
            {
                typeWriterEffect = GetComponentInChildren<TextMeshProTypewriterEffect>(true);
            }

            // The typewriter is disabled for right-to-left languages and enabled otherwise; the
            // property is only written when it would change.
            if (typeWriterEffect != null && typeWriterEffect.enabled != !LocalizedStrings.IsRTL())
            {
                typeWriterEffect.enabled = !LocalizedStrings.IsRTL();
            }

            // The default camera; it is replaced below by the in-game camera for speakers that are
            // not on the overlay layer.
            Camera spawnCamera = Camera.main;

            // call the base function before yours
            base.ShowSubtitle(subtitle);

            // Narrator lines hide the name tag; the name is matched case-insensitively.
            bool isNarrator = string.Equals(subtitle.speakerInfo.Name, "narrator", System.StringComparison.InvariantCultureIgnoreCase);
            nameTag.gameObject.SetActive(!isNarrator);
            portraitName.text = LocalizedStrings.GetString("Actor." + subtitle.speakerInfo.nameInDatabase + ".name");

            // An empty lookup falls back to the DialogueActor name on the speaker. If that name
            // also has no localized entry, it is shown raw with a marker, so an actor named Guard
            // appears as "Guard <missing>".
            if (portraitName.text == string.Empty)
            {
                var tr = subtitle.speakerInfo.transform;
                if (tr)
                {
                    var actor = tr.GetComponentInChildren<DialogueActor>();
                    var actorName = actor ? actor.GetActorName() : string.Empty;

                    if (actorName != string.Empty)
                    {
                        portraitName.text = LocalizedStrings.GetString("Actor." + actorName + ".name");
                    }

                    if (actorName != string.Empty && portraitName.text == string.Empty)
                    {
                        portraitName.text = actorName + " <missing>";
                    }
                }
            }

            // Without a speaker transform the panel is not repositioned and nothing is tracked.
            if (subtitle.speakerInfo.transform == null)
            {
                DorvinoDebug.LogWarning("Dialogue System cannot find actor: " + subtitle.speakerInfo.nameInDatabase);
                return;
            }

            // Speakers on the "RaltenexOverlay" layer are projected with the main camera; all others
            // use the in-game camera when Globals exists.
            trackedIsInRaltenexScreen = subtitle.speakerInfo.transform.gameObject.IsInLayerMask(LayerMask.GetMask(new string[] { "RaltenexOverlay" }));
            if (Globals.Instance && !trackedIsInRaltenexScreen)
            {
                spawnCamera = Globals.Instance.InGameCamera;
            }

            // The fallback point is 1.5 units above the speaker's pivot. It is used when there is
            // no speech_bubble_origin child, and the bubble is then placed once and not followed.
            Vector3 pos = subtitle.speakerInfo.transform.position + new Vector3(0f, 1.5f, 0f);
            Transform deepChild = subtitle.speakerInfo.transform.FindDeepChild("speech_bubble_origin");
            if (deepChild)
            {
                trackedOrigin = deepChild;

                pos = deepChild.position;
            }
            else
            {
                trackedOrigin = null;

                pos = subtitle.speakerInfo.transform.position + new Vector3(0f, 1.5f, 0f);
                DorvinoDebug.LogWarning("Speech Bubble not found for: " + subtitle.speakerInfo.Name);
            }

            // The screen-space pixel coordinates go straight into the transform position.
            this.transform.position = spawnCamera.WorldToScreenPoint(pos);
            if (myPositioner)
            {
                myPositioner.ComputePositions();
            }
        }

        //This gets called BEFORE the actual subtitle hides
        public override void HideSubtitle(Subtitle subtitle)
        {
            // Stops tracking before the base panel hides.
            trackedOrigin = null;
            base.HideSubtitle(subtitle);
        }

        /// <summary>
        /// LateUpdate runs after every Update, so the bubble uses the origin's final position for
        /// the frame.
        /// </summary>
        void LateUpdate()
        {
            if (trackedOrigin)
            {
                var c = Camera.main;
                if (Globals.Instance && !trackedIsInRaltenexScreen)
                {
                    c = Globals.Instance.InGameCamera;
                }

                this.transform.position = c.WorldToScreenPoint(trackedOrigin.position);
                if (myPositioner)
                {
                    myPositioner.ComputePositions();
                }
            }
        }

        void Update()
        {
        }
    }
}
