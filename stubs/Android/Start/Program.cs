// Start program of the Android stand-in: hands the app's assembly to the device, which launches its
// MainLauncher activity. Settings: --prefs DIR (shared preferences), --width PX (screen width).
Android.App.Host.Run(typeof(MW_App.Resource).Assembly, args);
