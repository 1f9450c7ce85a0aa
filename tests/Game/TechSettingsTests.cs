/*
 * Tests of the player options and local notifications. The first boots a game, turns music and
 * sound off through Options, then resets the audio as a new process would and loads the boot scene
 * again, checking that the saved choices from PlayerPrefs are applied once more and that turning
 * them back on restores the theme. It then checks that turning alerts off drops a scheduled
 * notification. The second test schedules, stops and cancels notifications through the shared
 * NotificationSystem instance on the Android path and checks that the editor implementation
 * schedules nothing.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>Options kept in PlayerPrefs and applied to audio and notifications; notifications.</summary>
    public class TechSettingsTests : TechScene
    {
        [Fact]
        public void OptionsKeepMusicSoundAndAlertsAndApplyThem()
        {
            AudioController.StopAll(0f);                // a new process: nothing playing
            using (new GameBoot())
            {
                Assert.True(AudioController.IsPlaying("Boot"));     // a fresh install's boot plays the main theme
                Options.Music = false;
                Options.Sound = false;
                // The music choice is saved under MusicState as 0; the default of 1 passed here
                // would show through if nothing had been saved.
                Assert.Equal(0, PlayerPrefs.GetInt("MusicState", 1));
                Assert.False(AudioController.IsMusicEnabled());
                Assert.Equal(0f, AudioController.GetCategory("Music").Volume);
                Assert.True(AudioController.IsSoundMuted());

                AudioController.EnableMusic(true);      // a new process's audio
                AudioController.MuteSound(false);
                GameHost.LoadBootScene();               // the same install boots again
                Assert.True(GameBoot.StepUntil(() => GameHost.BootComplete));
                // Audio was turned back on directly, so these values can only come from the saved
                // options being applied again during the boot.
                Assert.False(AudioController.IsMusicEnabled());
                Assert.Equal(0f, AudioController.GetCategory("Music").Volume);
                Assert.True(AudioController.IsSoundMuted());
                Options.Music = true;
                Options.Sound = true;
                // Turning music back on resumes the boot theme at full volume 1.
                Assert.True(AudioController.IsPlaying("Boot"));
                Assert.Equal(1f, AudioController.GetCategory("Music").Volume);

                // Id 71 is scheduled an hour ahead so that turning alerts off has a pending
                // notification to remove.
                NotificationSystem.Instance().Send(71, DateTime.Now.AddHours(1), "Energy", "Full");
                Options.Alerts = false;
                Assert.False(Options.Alerts);
                Assert.False(AndroidLocalNotification.Scheduled.ContainsKey(71));
                Options.Alerts = true;
                Assert.True(Options.Alerts);
            }
        }

        [Fact]
        public void NotificationsAreScheduledAndCancelled()
        {
            INotification notifications = NotificationSystem.Instance();
            // Instance returns the same object on each call, so every caller schedules into one
            // place.
            Assert.Same(notifications, NotificationSystem.Instance());
            notifications.Send(72, DateTime.Now.AddMinutes(30), "Energy", "Full");
            notifications.Send(73, DateTime.Now.AddHours(2), "Daily", "Reward");
            var scheduled = AndroidLocalNotification.Scheduled[72];
            Assert.Equal("Energy", scheduled.Title);
            // The fire time is checked within 29 to 31 minutes to allow for time passing between
            // scheduling and the check.
            Assert.InRange((scheduled.FireTime - DateTime.Now).TotalMinutes, 29, 31);
            notifications.Stop(72);
            Assert.False(AndroidLocalNotification.Scheduled.ContainsKey(72));
            // Stopping a notification both removes it from Scheduled and records it in Cancelled.
            Assert.Contains(AndroidLocalNotification.Cancelled, n => n.Id == 72);
            notifications.StopAll();
            Assert.False(AndroidLocalNotification.Scheduled.ContainsKey(73));
            // Repeating notifications are not supported on this path and throw.
            Assert.Throws<NotSupportedException>(() => notifications.SendRepeating());

            INotification editor = new EditorNotification();
            editor.Send(74, DateTime.Now.AddMinutes(5), "Editor", "Nothing");
            // The editor implementation accepts the call but schedules nothing on the Android
            // list, and reports notifications as enabled.
            Assert.False(AndroidLocalNotification.Scheduled.ContainsKey(74));
            Assert.True(editor.SystemNotificationsEnabled());
        }
    }
}
