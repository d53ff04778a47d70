/*
 * Shows a row of choice cards that drop into view, waits for the player to pick one, then lifts
 * them away and hands the pick back through a dialogue callback. PresentCharmOptions activates the
 * canvas, switches input to the dialogue map, rebuilds the cards and the navigation list, and
 * plays a tween sequence whose end (CardsShown) enables choosing. Cards report a pick through
 * ChoiceSelected, which is ignored until that point. It disables further choices, stores the
 * result and plays a reverse sequence. That sequence ends in CardsHidden, which hides the canvas
 * and invokes the stored callback. SetGreyscaleStrength fades a background overlay in and out
 * alongside the cards.
 */
using DG.Tweening;

using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.engine.UI.menus
{
    public class CharmSelectionManager : MonoBehaviour
    {
        public Canvas ChamsCanvas;
        public GameObject CharmCard;
        public GameObject CharmCardRoot;
        public UINavigationController NavController;

        public CanvasGroup MakeAChoiceIndicator;

        /// <summary>
        /// Spawned cards in left-to-right order, kept so ChoiceSelected can animate the same
        /// objects back out.
        /// </summary>
        private List<GameObject> Cards;
        private RaltenexDialogueCallback callback;
        private RaltenexDialogueResults dialogueResult;

        public Image backgroundImage;
        private float currentBackgroundStrength;
        private float timelapse;

        public float DropAnimationDuration = 2f;

        public float SpaceBetweenCards = 20f;

        /// <summary>
        /// Set only when the drop-in sequence finishes and cleared by the first accepted choice, so
        /// picks made during either animation, or a second pick, are dropped.
        /// </summary>
        private bool readyForChoice;

        private PlayerController playerController;

        private void Start()
        {
        }

        public void PresentCharmOptions(RaltenexDialogueData charmsData, PlayerController playerController, RaltenexDialogueCallback callback)
        {
            ChamsCanvas.gameObject.SetActive(true);
            this.playerController = playerController;
            this.playerController.PushRewiredMap("Dialogue Map");
            NavController.enabled = true;
            Cursor.visible = true;

            // Both the navigation list and the card root are emptied, so cards from an earlier
            // presentation can neither be navigated to nor seen.
            NavController.UIElements.Clear();

            // remove all instances present in inventory box
            foreach (Transform child in CharmCardRoot.transform)
            {
                Destroy(child.gameObject);
            }

            // The overlay fade restarts from zero on every presentation.
            currentBackgroundStrength = 0;
            StartCoroutine(SetGreyscaleStrength(1f, 1));

            MakeAChoiceIndicator.DOFade(1, 0.3f);

            this.callback = callback;

            Cards = new List<GameObject>();

            float cardWidth = 0;
            float posX = 0;
            float posY = 0;
            // n cards have n - 1 gaps between them.
            float totalSpaceBetweenCards = (charmsData.RaltenexChoiceSet.Choices.Count - 1) * SpaceBetweenCards;

            Sequence sequence = DOTween.Sequence();

            foreach (RaltenexDialogueChoice charmData in charmsData.RaltenexChoiceSet.Choices)
            {
                GameObject newCard = CharmCard.Spawn(CharmCardRoot.transform);
                UINavigationElementCharmCard cardUI = newCard.GetComponent<UINavigationElementCharmCard>();
                cardUI.NavController = NavController;
                cardUI.SelectionManager = this;
                cardUI.SetChoiceData(charmData);
                NavController.UIElements.Add(cardUI);

                // Only the first spawned card is measured, and its size is used for every card.
                // Example: 3 cards 200 wide with SpaceBetweenCards 20 give 40 of spacing, so posX
                // = -(600 + 40) / 2 + 100 = -220 and the cards sit at x = -220, 0 and 220, centred
                // on the root.
                if (cardWidth == 0)
                {
                    cardWidth = (newCard.transform as RectTransform).rect.width;
                    posX = charmsData.RaltenexChoiceSet.Choices.Count * cardWidth + totalSpaceBetweenCards;
                    posX /= -2;
                    posX += cardWidth / 2;
                    posY = (newCard.transform as RectTransform).rect.height / 2;
                }

                newCard.transform.localPosition = new Vector2(posX, posY);

                posX += SpaceBetweenCards + cardWidth;

                // Each card falls by its own height, from posY down to -height/2, with a bounce.
                // The random 0–0.4 s delay staggers the landings, and inserting every tween at
                // time 0 runs them in parallel.
                Tween anim = (newCard.transform as RectTransform).DOAnchorPosY(posY - (newCard.transform as RectTransform).rect.height, DropAnimationDuration);
                anim.SetEase(Ease.OutBounce);
                anim.SetDelay(Random.Range(0, 0.4f));
                sequence.Insert(0, anim);

                Cards.Add(newCard);
            }

            // The appended callback runs only after the latest-delayed card has landed.
            sequence.AppendCallback(CardsShown);
        }

        public bool CanMakeChoice()
        {
            return readyForChoice;
        }

        public void ChoiceSelected(RaltenexDialogueChoice choice)
        {
            if (!readyForChoice)
            {
                return;
            }

            readyForChoice = false;

            StartCoroutine(SetGreyscaleStrength(0, 1));

            // Every navigation element is cast to a charm card here, and all of them are marked as
            // chosen.
            foreach (UINavigationElementCharmCard card in NavController.UIElements)
            {
                card.ChoiceMade = true;
            }

            MakeAChoiceIndicator.DOFade(0, 0.3f);

            Sequence sequence = DOTween.Sequence();

            foreach (GameObject newCard in Cards)
            {
                // Returns each card to height/2, the Y its drop started from.
                Tween anim = (newCard.transform as RectTransform).DOAnchorPosY((newCard.transform as RectTransform).rect.height / 2, DropAnimationDuration);
                anim.SetEase(Ease.InOutSine);
                anim.SetDelay(Random.Range(0, 0.4f));
                sequence.Insert(0, anim);
            }

            sequence.AppendCallback(CardsHidden);

            // Stored now and read later by CardsHidden, once the hide sequence has ended.
            dialogueResult = new RaltenexDialogueResults();
            dialogueResult.PlayerSelection = choice;
        }

        private void CardsShown()
        {
            readyForChoice = true;
        }

        private void CardsHidden()
        {
            ChamsCanvas.gameObject.SetActive(false);
            callback.Invoke(dialogueResult, null);
        }

        /// <summary>
        /// Each frame lerps from the current strength toward the target by a growing t, so the
        /// change compounds and is front-loaded rather than linear. t advances by elapsed time /
        /// aTime, so aTime 1 takes about one second. The overlay is black with alpha strength *
        /// 0.75, so strength 1 gives alpha 0.75.
        /// </summary>
        private IEnumerator SetGreyscaleStrength(float newStrengthValue, float aTime)
        {
            float t = 0;

            while (t < 1)
            {
                currentBackgroundStrength = Mathf.Lerp(currentBackgroundStrength, newStrengthValue, t);
                backgroundImage.color = new Color(0, 0, 0, currentBackgroundStrength * 0.75f);

                yield return null;

                t += DorvinoTime.GetElapsedTime() / aTime;
            }
        }
    }
}
