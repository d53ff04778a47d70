/*
 * Action task that shows or hides the blackboard SpeechBubble according to the Enabled flag and
 * then succeeds in the same execute. Both values are read at execute time, so the bubble must be
 * set on the blackboard before the task runs.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.actiontasks.skazka
{
    [Icon("Dorvino")]
    [Name("Enable Speech Bubble")]
    [Category("Dorvino")]
	
    public class EnableSpeechBubble : ActionTask 
	{

        public BBParameter<bool> Enabled;

        public BBParameter<SpeechBubble> SpeechBubble;

        protected override void OnExecute()
        {
            base.OnExecute();

            // Enabled picks Show or Hide; the action ends successfully
            // after toggling.
            if (Enabled.value)
            {
                SpeechBubble.value.Show();
            }
            else 
            {
                SpeechBubble.value.Hide();
            }

            EndAction(true);
        }
    }
}
