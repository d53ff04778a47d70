/*
 * Drives the Vodnik's mother after her conversation. Trigger checks its first parameter for
 * substrings. "eat_bandits" fades to black and, after half a second, shows her with the children.
 * "kids_recovered" shows that right away. "disappear" hides her and turns off her collider. Each
 * frame OnUpdate also polls a quest flag, so the children come back if the quest was completed
 * elsewhere. That polling stops once they have returned or she has disappeared.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class VodnikMother : DorvinoBehaviour, ITriggeredActor
    {
        /// <summary>
        /// Set by "disappear"; after that the per-frame quest check stops.
        /// </summary>
        bool isDisappeared = false;
        /// <summary>
        /// Set when the quest flag is seen, so the recovery from the poll runs only once.
        /// </summary>
        bool zaldezoFreedKids = false;

        public GameObject happyKidsGO;
        
        public void Trigger(params string[] parameters)
        {
            // Guard: a null or empty parameter list does nothing.
            if (parameters == null || parameters.Length < 1)
            {
                return;
            }
            
            if (parameters[0].Contains("eat_bandits"))
            {
                StartCoroutine(EatBandits());
            }

            if (parameters[0].Contains("kids_recovered"))
            {
                RecoverKids();
            }
            
            if (parameters[0].Contains("disappear"))
            {
                isDisappeared = true;
                DorvinoEventsHelper.ChangeAnimation(entity, "hide", false);
                var collider = GetComponent<Collider2D>();
                if (collider)
                {
                    collider.enabled = false;
                }                
            }
        }

        IEnumerator EatBandits()
        {           
            FadeToBlack();
            yield return new WaitForSeconds(0.5f);
            
            DorvinoEventsHelper.ChangeAnimation(entity, Strings.Animations.VodyanoyMamaIdleChildrenAfterBandits, true);

            if (happyKidsGO != null)
            {
                happyKidsGO.SetActive(true);
            }
        }
        
        private void RecoverKids()
        {
            DorvinoEventsHelper.ChangeAnimation(entity, Strings.Animations.VodyanoyMamaIdleChildren, true);

            if (happyKidsGO != null)
            {
                happyKidsGO.SetActive(true);
            }
        }
        
        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (!zaldezoFreedKids && !isDisappeared)
            {
                // Example: the flag reads "free", so the next frame sets the guard and shows the
                // children.
                if (DorvinoGame.CurrentGame.Narrative.GetQuestFlag("leshy_q3b", "kids") == "free")
                {
                    zaldezoFreedKids = true;
                    RecoverKids();
                }
            }
        }
        
    }
}
