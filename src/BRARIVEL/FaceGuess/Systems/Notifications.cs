/*
 * Schedules one daily-repeating local alert through the VoxelBusters NativePlugins notification
 * service and remembers the player's opt-in in the "notif" PlayerPrefs key. Awake publishes the
 * component as the static instance so other code can call ScheduleNotification. Once that call
 * succeeds it stores the flag, and Start then reschedules on every later launch. Each scheduling
 * replaces all pending local notifications with a fresh one, so repeated calls never stack.
 */
using BRARIVEL.FaceGuess.Systems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace BRARIVEL.FaceGuess.Systems
{
    public class Notifications : MonoBehaviour
    {
        /// <summary>
        /// Overwritten in each Awake, so it points at the most recently awakened component.
        /// </summary>
        public static Notifications instance;
        /// <summary>
        /// Becomes true only when the notification reached ScheduleLocalNotification without
        /// throwing; HasScheduled reads it.
        /// </summary>
        protected bool scheduled;

        private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
        {
            IDictionary _userInfo = new Dictionary<string, string>();
            _userInfo[@"data"] = @"add what is required";
            CrossPlatformNotification.iOSSpecificProperties _iosProperties
                                     = new CrossPlatformNotification.iOSSpecificProperties()
                                     {
                                         HasAction = true,
                                         AlertAction = "SURE!",
                                     };
            CrossPlatformNotification.AndroidSpecificProperties _androidProperties
                                    = new CrossPlatformNotification.AndroidSpecificProperties()
                                    {
                                        ContentTitle = @"MERGE EMPIRE INCOME!",
                                        TickerText = @"Let's visit your Empire and gain some $$$!",
                                        LargeIcon = @"AppIcon.png",
                                    };
            CrossPlatformNotification _notification
                                        = new CrossPlatformNotification()
                                        {
                                            AlertBody = "Your Empire has grown and earned some $$$! Wanna get it?",
                                            FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
                                            RepeatInterval = _repeatInterval,
                                            UserInfo = _userInfo,
                                            iOSProperties = _iosProperties,
                                            AndroidProperties = _androidProperties,
                                        };
            return _notification;
        }

        public void ScheduleNotification()
        {
            // An exception from any plugin call is caught and dropped, which skips the remaining
            // steps, leaving scheduled and the preference unchanged.
            try
            {
                NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert);
                CrossPlatformNotification _notification = CreateNotification(5, eNotificationRepeatInterval.DAY);
                // Clearing pending notifications first means calling this on every launch keeps a
                // single daily alert instead of adding another each time.
                NPBinding.NotificationService.CancelAllLocalNotification();
                NPBinding.NotificationService.ScheduleLocalNotification(_notification);
                scheduled = true;

                // GetInt returns 0 for a missing key, so the first successful schedule flips the
                // opt-in to 1 and writes it to disk immediately.
                if (PlayerPrefs.GetInt("notif") == 0)
                {
                    PlayerPrefs.SetInt("notif", 1);
                    PlayerPrefs.Save();

                }
            }
            catch (Exception e)
            {
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // On a first launch nothing is scheduled here; some other caller must invoke
            // ScheduleNotification to opt in.
            if (PlayerPrefs.GetInt("notif") != 0)
            {
                ScheduleNotification();
            }
        }

        public bool HasScheduled()
        {
            return scheduled;
        }
    }
}
