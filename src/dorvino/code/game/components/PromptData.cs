/*
 * Configures an interaction prompt with two radii, the button prompt, a visual offset and
 * rotation, a localized text key and optional effects. When the object is selected in the editor,
 * it draws the highlight radius in yellow and the action radius in green, with all colour
 * channels, alpha included, halved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.components
{
    class PromptData : DorvinoComponent
    {
        public float HighlightRadius;
        public float ActionRadius;
        public ButtonPrompt ButtonPrompt;
        public Vector3 VisualsOffset;
        public Vector3 VisualsRotation;

        [Header("Id of localized string")]
        public string TextKey;

        [Header("Optional vfx for the prompt")]
        public List<PromptVFX> VisualEffects;

        public void OnDrawGizmosSelected()
        {
            DorvinoDebug.DrawCircle(this.transform.position, this.HighlightRadius, Color.yellow * 0.5f);
            DorvinoDebug.DrawCircle(this.transform.position, this.ActionRadius, Color.green * 0.5f);
        }
    }

    [Serializable]
    class PromptVFX
    {
        public GameObject VFX;
        public Vector3    Offset;
        public int        TargetOffset;
    }
}
