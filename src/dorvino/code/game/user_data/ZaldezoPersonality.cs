/*
 * Serializable bundle of a personality's name, selected and deselected pictograms, round pictogram
 * and story text.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.user_data
{
    [Serializable]
    public class ZaldezoPersonality
    {
        public string PersonalityName;
        public Sprite PersonalityPictogramSelected;
        public Sprite PersonalityPictogramDeselected;
        public Sprite RoundPictogram;
        public string PersonalityStoryText;
    }
}
