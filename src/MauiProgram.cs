/*
 * Builds the MAUI app, rooted at App, with the Community Toolkit, and registers the plugin's
 * current fingerprint object as the one IFingerprint service.
 */
using CommunityToolkit.Maui;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace ZenroRix
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit();

            builder.Services.AddSingleton(typeof(IFingerprint), CrossFingerprint.Current);

            return builder.Build();
        }
    }
}
