/*
 * Declares the Android launcher activity that hosts the MAUI app, handling the listed screen,
 * orientation and density changes without restarting.
 */
using Android.App;
using Android.Content.PM;

namespace RENNEREL;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
