/*
 * Keeps the system volume and the app in step. Init listens for the system volume-change
 * notification and raises VolumeChange with a 0–100 integer. Setting MusicVolume moves the slider
 * inside the shared MPVolumeView. A shared timestamp makes MusicVolume ignore sets for two seconds
 * after a system change.
 */
using Foundation;
using System;
using UIKit;

namespace com.renveto.on
{
    public static class Volume
    {
        static DateTime dateTime = DateTime.MinValue;
        public static Action<int> VolumeChange;

        public static void Init()
        {
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString("AVSystemController_SystemVolumeDidChangeNotification"), (obj) =>
            {

                // Drops notifications while the app isn't active or whose audio category isn't
                // "Audio/Video".
                if (UIApplication.SharedApplication.ApplicationState != UIApplicationState.Active
                    || obj.UserInfo.ObjectForKey(new NSString("AVSystemController_AudioCategoryNotificationParameter")).ToString() != "Audio/Video")
                {
                    return;
                }
                // Stamped before the null check, so even a notification without a volume still
                // blocks MusicVolume.
                dateTime = DateTime.Now;
                var data = obj.UserInfo.ObjectForKey(new NSString("AVSystemController_AudioVolumeNotificationParameter"));
                if (data == null)
                {
                    return;
                }
                try
                {
                    // A value of 0.6875 becomes 68.75, and the int cast below reports 68.
                    float number = 100 * float.Parse(data.ToString());
                    number = (float)Math.Round(number, 2, MidpointRounding.AwayFromZero);
                    // Suppresses echoes of MusicVolume's own set: a slider value of 0.5 matches
                    // 50.
                    if (VolumeChange != null && beforeVolume * 100 != number)
                    {

                        VolumeChange(((int)number));
                    }
                }
                catch
                {

                }


            });

        }

        static float beforeVolume;

        public static int MusicVolume
        {
            set
            {
                if ((DateTime.Now - dateTime).TotalMilliseconds < 2000)
                {
                    return;
                }

                foreach (var item in Shared.BaseViewController.MPVolumeView.Subviews)
                {
                    // Finds the slider by runtime type name; 73 is set as 0.73.
                    if (item.GetType().Name == "UISlider")
                    {

                        ((item as UISlider)).SetValue((float)Math.Round((value / 100f), 2, MidpointRounding.AwayFromZero), false);
                        beforeVolume = (item as UISlider).Value;
                        return;
                    }
                }
            }
        }

    }

}
