/*
 * Base for sequencer commands that can hold the conversation's continue or skip control while they
 * run and advance the conversation when they finish. A subclass configures itself in OnStart and
 * signals completion with EndCommand. EndCommand re-enables the control if it was disabled and may
 * broadcast OnConversationContinueAll. The next Update that sees the finish flag stops the command
 * and calls OnEnded; until then, frames go to OnUpdate.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.UI.menus;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDorvinoBase : SequencerCommand
    {
        private bool IsCommandFinished = false;
        private bool continueHideWhenDisabled = false;

        private bool disableContinueButton = true;
        private bool autoContinueOnEnd = true;

        public SequencerCommandDorvinoBase()
        {
        }

        /// <summary>
        /// hideWhenDisabled reaches ContinueOrSkipEnable negated when Start disables the control.
        /// </summary>
        protected void SetContinueBehaviour(bool disableContinueButton, bool autoContinueOnEnd, bool hideWhenDisabled = false)
        {
            this.continueHideWhenDisabled = hideWhenDisabled;
            this.disableContinueButton = disableContinueButton;
            this.autoContinueOnEnd = autoContinueOnEnd;
        }

        protected virtual void OnStart()
        {

        }

        protected virtual void OnEnded()
        {
        }

        /// <summary>
        /// Records the continue flag and ends the command.
        /// </summary>
        protected void EndCommand(bool forceContinueOnEnd)
        {
            this.autoContinueOnEnd = forceContinueOnEnd;
            EndCommand();
        }

        protected void EndCommand()
        {
            this.IsCommandFinished = true;


            // toggle continue button
            if (disableContinueButton)
            {
                DorvinoDialogueUIDSU.ContinueOrSkipEnable(true, true);
            }

            if (autoContinueOnEnd)
            {
                if (DialogueDebug.logInfo) DorvinoDebug.Log("Dorvino Dialogue: Sequencer: Continue() after CombatMove()");
                DialogueManager.instance.BroadcastMessage("OnConversationContinueAll", SendMessageOptions.DontRequireReceiver);
            }
        }

        protected virtual void OnUpdate()
        {
            
        }

        /// <summary>
        /// Defaults are reset before OnStart and the control is toggled after it, so a subclass's
        /// own SetContinueBehaviour call decides whether the control is disabled.
        /// </summary>
        public void Start()
        {
            this.IsCommandFinished = false;
            SetContinueBehaviour(true, true, false);

            OnStart();

            // toggle continue button
            if (disableContinueButton)
            {
                DorvinoDialogueUIDSU.ContinueOrSkipEnable(false, !this.continueHideWhenDisabled);
            }
        }

        public void Update ()
        {
            if (!this.IsPlaying) return;

            if (this.IsCommandFinished)
            {
                Stop();
                OnEnded();
                return;
            }

            OnUpdate();
        }

        public void OnDestroy()
        {
            // OnEnded also runs here, so a command stopped through Update can receive OnEnded a
            // second time when the component is destroyed.
            OnEnded();
        }
    }
}
