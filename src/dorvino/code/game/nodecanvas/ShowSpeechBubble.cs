/*
 * NodeCanvas action task whose editor fields describe a speech bubble: a template prefab, the
 * speaker, multiline text, a maximum text width, a bubble scale and a blackboard slot for a
 * GameObject. Its info label in the graph editor always reads Show Speech Bubble.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas {
    [Name("Show Speech Bubble")]
    [Category("Dorvino/Gameplay")]
    public class ShowSpeechBubble : ActionTask {

        public GameObject speechBubbleTemplate;
        public BBParameter<GameObject> speaker;

        [MultilineAttribute]
        public BBParameter<string> Text;
        public BBParameter<int> TextMaxWidth;
        public BBParameter<float> BubbleScale;
        public BBParameter<GameObject> SaveToBB;

        protected override string info {
            get {
                return "Show Speech Bubble";
            }
        }

        protected override void OnExecute()
        {
        }
    }
}
