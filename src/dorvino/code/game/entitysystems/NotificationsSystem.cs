/*
 * Queues floating UI notifications and releases them one at a time on a countdown, so they appear
 * staggered. The public Show methods only append commands. OnUpdate takes the front command once
 * lastNotifDuration drops below zero, folds queued money or body-part changes of the same kind
 * into one total, and hands the result to SpawnNotification. That method instantiates a prefab for
 * the notification type. Bad-luck notices float at a world position. All others are stacked into
 * NotificationsPanel, newest first, and anything beyond MaxNotifOnScreen is told to hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using dorvino.code.engine;
using dorvino.code.game.ui;
using DG.Tweening;

using dorvino.code.game.enums;
using dorvino.code.game.utils;
using UnityEngine.EventSystems;

namespace dorvino.code.game.entitysystems
{
    /// <summary>
    /// One pending notification. Kopeks holds the signed count for both money and body-part
    /// changes, and Values holds the text for every other type.
    /// </summary>
    class NotificationCommand
    {
        public Vector3 Position;
        public NotificationType Type;
        public float Delay;
        public string Values;
        public int Kopeks;
    }

    public class NotificationsSystem : DorvinoSystem
    {
        #region Params
        public Canvas TargetCanvas;

        /// <summary>
        /// This handles pixel perfect alignment so our text notifications move nice and clean
        /// </summary>
        public VerticalLayoutGroup LayoutGroup;

        /// <summary>
        /// Panel on which notifications will appear
        /// </summary>
        public RectTransform NotificationsPanel;


        /// <summary>
        /// Stacked notifications at list index MaxNotifOnScreen or later are asked to hide.
        /// </summary>
        public int MaxNotifOnScreen = 7;


        /// <summary>
        /// Base gap in seconds between releases, shortened by up to a quarter when the queue is
        /// long.
        /// </summary>
        public float DelayBetweenNotifications = 0.5f;


        #endregion

        #region DataMembers

        List<NotificationCommand> notificationCommands = new List<NotificationCommand>();

        /// <summary>
        /// Countdown to the next release. It starts at zero, so the first queued command goes out
        /// on the first update with positive elapsed time.
        /// </summary>
        float lastNotifDuration;

        Sequence stackAnimationSequence;

        /// <summary>
        /// Better to have this so we don't have to remove on start
        /// </summary>
        List<InGameNotification> notifList;
        #endregion

        #region DorvinoSystemInterface
        void Start()
        {
            stackAnimationSequence = DOTween.Sequence();

            // The canvas renders through the in-game camera on the UI sorting layer.
            TargetCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            TargetCanvas.worldCamera = Globals.Instance.InGameCamera;
            TargetCanvas.sortingLayerName = "UI";

            notifList = new List<InGameNotification>();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            lastNotifDuration -= DorvinoTime.GetElapsedTime();

            if (notificationCommands.Count > 0 && lastNotifDuration < 0)
            {
                NotificationCommand _command = notificationCommands[0];
                notificationCommands.RemoveAt(0);

                if (_command.Type == NotificationType.MoneyChanged || _command.Type == NotificationType.BodyPartsChanged)
                {
                    int value = _command.Kopeks;
                    // Merging only happens while more than one other command is waiting. For the
                    // queue [M1, M2] the count after removal is 1, so M1 and M2 show separately.
                    // For [M1, X, M2], M2 is folded into M1 and the merged command goes to the
                    // back.
                    if (notificationCommands.Count > 1)
                    {
                        // Walks backwards so RemoveAt does not shift entries still to be visited.
                        for (int i = notificationCommands.Count - 1; i >= 0; i--)
                        {
                            NotificationCommand crtCommand = notificationCommands[i];
                            if (crtCommand.Type == _command.Type)
                            {
                                value += crtCommand.Kopeks;
                                notificationCommands.RemoveAt(i);
                            }
                        }
                        _command.Kopeks = value;
                        
                        // Requeued at the back. lastNotifDuration is still negative, so the next
                        // frame releases whatever is now at the front.
                        notificationCommands.Add(_command);

                        // we will catch this on next loop
                        return;
                    }

                    // The kopek singular is chosen when the absolute value is 1, so -1 reads as
                    // singular. The body-part check below uses the signed value, so only +1 is
                    // singular there.
                    string lookupKey = Mathf.Abs(value) != 1 ? "currency.kopeks" : "currency.kopek"; // kopecks OR kopek
                    string currency = LocalizedStrings.GetString(lookupKey, false, 0);

                    if (_command.Type == NotificationType.BodyPartsChanged)
                    {
                        lookupKey = value != 1 ? "currency.bodyparts" : "currency.bodypart"; // body parts OR body part
                        currency = LocalizedStrings.GetString(lookupKey, false, 0);
                    }

                    // The format string puts an explicit sign on non-zero values: 5 becomes +5, -3
                    // becomes -3, and 0 stays 0.
                    string newText = value.ToString("+#;-#;0") + " " + currency;
                    // Money and body-part totals both use the MoneyLost or MoneyGained look, and a
                    // zero total counts as lost.
                    NotificationType type = value <= 0 ? NotificationType.MoneyLost : NotificationType.MoneyGained;
                    SpawnNotification(_command.Position, type, _command.Delay, newText);

                }
                else
                {
                    SpawnNotification(_command.Position, _command.Type, _command.Delay, _command.Values);
                }


                // small timer between notifications for a smoother experience
                // make the delay smaller if we have more in the list
                float _animValue = Mathf.Lerp(1, 0.75f, ((float)notificationCommands.Count / 5));
                // Mathf.Lerp clamps its fraction. With 0 commands left the gap is 0.5 * 1 = 0.5 s,
                // with 2 left it is 0.5 * 0.9 = 0.45 s, and with 5 or more it is 0.5 * 0.75 =
                // 0.375 s.
                lastNotifDuration = DelayBetweenNotifications * _animValue;
            }

        }

        void SpawnNotification(Vector3 position, NotificationType type, float delay, string values)
        {
            // With the UI hidden the notification is dropped, not delayed, because the command has
            // already left the queue.
            if (DorvinoGame.MetaData.Settings.IsUIHidden) return;
            GameObject notifObj;
            switch (type)
            {
                case NotificationType.ReputationModified:
                    notifObj = Instantiate(Globals.Instance.UIPrefabsLibrary.ReputationModifiedNotificationTemplate);
                    break;
                case NotificationType.BabaDorvinoInfluence:
                    notifObj = Instantiate(Globals.Instance.UIPrefabsLibrary.BabaDorvinoInfluenceNotificationTemplate);
                    break;
                case NotificationType.BadLuckGained:
                    notifObj = Instantiate(Globals.Instance.UIPrefabsLibrary.BadLuckNotificationTemplate);
                    break;
                default:
                    notifObj = Instantiate(Globals.Instance.UIPrefabsLibrary.DefaultNotificationTemplate);
                    break;
            }

            // this will be outside of layout group since moves only throgh position, not anchored position
            if (type == NotificationType.BadLuckGained)
            {
                // Bad-luck notices use FloatingNotification. It is placed at the world position
                // with z forced to 0 and drifts 1.5 units up.
                FloatingNotification notif = notifObj.GetComponent<FloatingNotification>();
                notif.UpdateForNotifType(type, values);
                notif.Delay = delay;
                position.z = 0f;
                notif.transform.position = position;
                notif.MoveOnYDistance = 1.5f;
            }

            // this will be inside layout group
            else
            {
                InGameNotification notif = notifObj.GetComponent<InGameNotification>();

                if (values != null && notif != null) notif.Text = values;
                notif.UpdateForNotifType(type, values);
                // Stacked notices do not drift; the layout group positions them.
                notif.MoveOnYDistance = 0;


                // disable the group to avoid bunching up on scroll
                LayoutGroup.enabled = false;

                notif.transform.SetParent(NotificationsPanel.transform);
                // First sibling puts the newest notice at the top of the panel's layout order,
                // matching its index 0 in notifList.
                notif.transform.SetAsFirstSibling();

                notif.transform.localScale = Vector3.one;

                RectTransform rt = notif.transform as RectTransform;
                rt.anchoredPosition3D = Vector3.zero;
                rt.localPosition = Vector3.zero;

                // re-enable it
                LayoutGroup.enabled = true;

                // notifList mirrors the panel order, newest first, which is the order
                // HideIfToManyNotif indexes by.
                notifList.Insert(0, notif);

                // if we have too many notifs on screen, we begin to hide the excess
                HideIfToManyNotif();
            }
        }

        /// <summary>
        /// Body-part counts go through the same merge and sign formatting as kopeks.
        /// </summary>
        public void ShowBodyPartsNotification(Vector3 position, int count)
        {
            notificationCommands.Add(new NotificationCommand
            {
                Position = position,
                Type = NotificationType.BodyPartsChanged,
                Delay = 0f,
                Kopeks = count
            }); ;
        }

        public void ShowKopekNotification(Vector3 position, int count)
        {
            notificationCommands.Add(new NotificationCommand { Position = position,
                Type = NotificationType.MoneyChanged,
                Delay = 0f,
                Kopeks = count
            }); ;
        }

        /// <summary>
        /// Delay and Values pass straight through to SpawnNotification without merging.
        /// </summary>
        public void ShowNotification(Vector3 position, NotificationType type, float delay, string values)
        {
            notificationCommands.Add(new NotificationCommand
            {
                Position = position,
                Type = type,
                Delay = delay,
                Values = values
            }); ;
        }

        #endregion
        #region Console

        void HideIfToManyNotif()
        {
            // Only entries at index MaxNotifOnScreen and beyond, the oldest ones, are hidden.
            // Entries already hiding are skipped so HideNotif is not called twice.
            for (int i = notifList.Count - 1; i >= 0; --i)
            {
                if (i >= MaxNotifOnScreen)
                {
                    if (notifList[i].IsDuringHide)
                        continue;

                    notifList[i].HideNotif();
                }
            }
        }

        #endregion

    }
}
