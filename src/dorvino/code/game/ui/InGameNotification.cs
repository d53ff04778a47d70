/*
 * An on-screen notification with a full life cycle: Start pops the frame from scale 0 to 1,
 * NotifAppeard then schedules HideNotif after TimeOnScreen seconds, and HideNotif shrinks the
 * frame and recycles the object. UpdateForNotifType picks the icon and colors for a
 * NotificationType, and negative types are tinted last. Update copies Text into the label every
 * frame, so Text, not the label, holds the shown content.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class InGameNotification : MonoBehaviour
    {
        public float TimeOnScreen = 3f;
        public float MoveOnYDistance = 1.5f;
        /// <summary>
        /// Copied to the label each frame, so writing only text.text is overwritten on the next
        /// frame.
        /// </summary>
        public string Text;

        public Color DefaultColor;
        public Color NegativeColor;

        public Image IconImage;
        public Sprite CharmIcon;
        public Sprite ForgeIcon;
        public Sprite ItemActiveIcon;
        public Sprite ItemPasiveIcon;
        public Sprite QuestLogIcon;
        public Sprite WeaponIcon;

        public RectTransform frame;

        [HideInInspector]
        public bool IsDuringHide;

        public CanvasGroup canvasGroup;
        public TextMeshProUGUI text;

        private NotificationType notifType;

        public void Start()
        {
            // Looked up in children, replacing any value set in the inspector, and made fully
            // visible.
            canvasGroup = gameObject.GetComponentInChildren<CanvasGroup>();
            canvasGroup.alpha = 1f;


            if (frame)
            {
                frame.localScale = Vector3.zero;
                // Without a frame there is no pop-in, so nothing in this class schedules
                // HideNotif.
                frame.DOScale(1, 0.5f).SetEase(Ease.OutElastic).OnComplete(NotifAppeard);
            }
        }

        public void Update()
        {
            if (text != null)
            {
                text.text = Text;
            }
        }

        public void UpdateForNotifType(NotificationType type, string values)
        {
            notifType = type;

            // Colors are reset first so values from an earlier call do not carry over.
            if (text)
            {
                text.color = DefaultColor;
            }

            if (IconImage)
            {
                IconImage.color = Color.white;
            }

            // Types not listed below keep the passive-item icon.
            Sprite addedItemIcon = ItemPasiveIcon;
            switch (type)
            {
                case NotificationType.CharmReceived:
                case NotificationType.CharmLost:
                    addedItemIcon = CharmIcon;
                    break;
                case NotificationType.WeaponReceived:
                case NotificationType.WeaponLost:
                    addedItemIcon = WeaponIcon;
                    break;
                case NotificationType.ItemActiveReceived:
                case NotificationType.ItemActiveLost:
                    addedItemIcon = ItemActiveIcon;
                    break;
                case NotificationType.ItemPasiveReceived:
                case NotificationType.ItemPasiveLost:
                    addedItemIcon = ItemPasiveIcon;
                    break;
                case NotificationType.ForgeRelatedItemReceived:
                case NotificationType.ForgeRelatedItemLost:
                    addedItemIcon = ForgeIcon;
                    break;
                case NotificationType.QuestLogReceived:
                case NotificationType.QuestLogLost:
                case NotificationType.NewWorldFlag:
                    addedItemIcon = QuestLogIcon;
                    break;
                case NotificationType.ReputationModified:
                    // values is used as a personality id. When no personality is found, the icon
                    // stays the passive default and the text is unchanged.
                    PersonalityData personality = Globals.Content.PersonalityLibrary.GetById(values);
                    if (personality)
                    {
                        addedItemIcon = personality.NotificationIcon;
                        // Writes both the label and Text, so Update does not overwrite the name.
                        text.text = Text = personality.GetDisplayName();
                        text.color = personality.NotificationColor;
                    }
                    break;
                case NotificationType.BabaDorvinoInfluence:
                    text.color = new Color(1, 0.9647f, 0.4509804f);
                    break;
                default:
                    addedItemIcon = ItemPasiveIcon;
                    break;
            }

            if (IconImage)
            {
                IconImage.sprite = addedItemIcon;
            }

            // Checked after the switch, so the negative color and red tint override any colors set
            // above. MoneyLost has no case and keeps the passive icon, but it is tinted.
            if (NotificationIsNegative(type))
            {
                if (text)
                {
                    text.color = NegativeColor;
                }

                if (IconImage)
                {
                    IconImage.color = Color.red;
                }
            }
        }

        public void NotifAppeard()
        {
            // Invoked by method name, so renaming HideNotif breaks this silently.
            Invoke("HideNotif", TimeOnScreen);
        }

        public void HideNotif()
        {
            if (frame)
            {
                // Stops the pop-in if it is still running when the hide is triggered early.
                frame.DOKill();
            }

            // Drops any pending scheduled hide so it cannot run a second time.
            CancelInvoke();
            if (frame)
            {
                IsDuringHide = true;
                frame.DOScale(0, 0.5f).SetEase(Ease.OutSine).OnComplete(TweenCompleted);
            }
            else
            {
                // In this path no PresentCharmStack event is posted, even for NewWorldFlag.
                gameObject.Recycle();
            }
        }

        private void TweenCompleted()
        {
            // For NewWorldFlag, PresentCharmStack is posted only after the shrink animation has
            // finished.
            if (notifType == NotificationType.NewWorldFlag)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PresentCharmStack);
            }

            gameObject.Recycle();
        }

        public bool NotificationIsNegative(NotificationType notifType)
        {
            return notifType == NotificationType.CharmLost ||
                notifType == NotificationType.WeaponLost ||
                notifType == NotificationType.ItemActiveLost ||
                notifType == NotificationType.ItemPasiveLost ||
                notifType == NotificationType.ForgeRelatedItemLost ||
                notifType == NotificationType.QuestLogLost ||
                notifType == NotificationType.MoneyLost;
        }
    }
}
