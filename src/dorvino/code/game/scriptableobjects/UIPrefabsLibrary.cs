/*
 * Groups UI prefab references in one asset: notification templates for several kinds of events,
 * big and small charm displays, and a magic item template.
 */
using UnityEngine;
using System;
using dorvino.code.engine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class UIPrefabsLibrary : ScriptableObject
    {
        public GameObject DefaultNotificationTemplate;
        public GameObject ReputationModifiedNotificationTemplate;
        public GameObject BabaDorvinoInfluenceNotificationTemplate;
        public GameObject BadLuckNotificationTemplate;       
        public GameObject CharmDisplayTemplateBig;
        public GameObject CharmDisplayTemplateSmall;
        public GameObject MagicItemTemplate;
    }
}
