// The host's build settings: the scenes Unity would load, in build order.
using UnityEngine;

namespace GlowHost
{
    public static class Scenes
    {
        public static readonly string[] Names = { "AnimLogo", "SplashScreen", "MenuScene", "GameScene", "Presentation" };

        public static void Register(World w)
        {
            w.AddScene("AnimLogo", IntroScenes.AnimLogo);
            w.AddScene("SplashScreen", IntroScenes.SplashScreen);
            w.AddScene("MenuScene", MenuScene.Build);
            w.AddScene("GameScene", MenuScene.Build);
            w.AddScene("Presentation", PresentationScene.Build);
        }
    }
}
