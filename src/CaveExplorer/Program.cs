/*
 * Starts the game and sets up content scaling. Main creates a 1024 by 768 application and hands it
 * to AppDelegate. The delegate's launch callback sets the content root, a portrait 768 by 1024
 * design resolution with fixed height, and an asset folder, then runs a first scene holding
 * IntroLayer. The delegate also pauses the application in the background and resumes it on return.
 */
#region Using Statements
using System;
using CocosSharp;
#endregion

namespace CaveExplorer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Main entry point
            CCApplication application = new CCApplication(false, new CCSize(1024f, 768f));
            
            application.ApplicationDelegate = new AppDelegate();
            application.StartGame();
        }
    }

    public class AppDelegate : CCApplicationDelegate
    {
        /// <summary>
        /// Implement application-specific content loading.
        /// This is called during initialization and whenever
        /// the application resets.
        /// </summary>
        public override void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
            // Set content root directory
            application.ContentRootDirectory = "Content";
            // Get window size
            var size = mainWindow.WindowSizeInPixels;

            float designWidth = 768;
            float designHeight = 1024;

            // Set design resolution size
            CCScene.SetDefaultDesignResolution(designWidth, designHeight, CCSceneResolutionPolicy.FixedHeight);
            // A window wider in pixels than the design width takes the "hd" assets at two texels
            // per content unit. For example, a 1024-pixel-wide window gives 1024 > 768 and picks
            // "hd", while one exactly 768 wide falls to "ld".
            if (designWidth < size.Width)
            {
                // Use High Resolution assets
                application.ContentSearchPaths.Add("hd");
                CCSprite.DefaultTexelToContentSizeRatio = 2.0f;
            }
            else
            {
                // Use Low Resolution assets
                application.ContentSearchPaths.Add("ld");
                CCSprite.DefaultTexelToContentSizeRatio = 1.0f;
            }
            
            var scene = new CCScene(mainWindow);
            var layer = new IntroLayer();

            scene.AddChild(layer);

            mainWindow.RunWithScene(scene);
        }

        public override void ApplicationDidEnterBackground(CCApplication application)
        {
            application.Paused = true;
        }

        public override void ApplicationWillEnterForeground(CCApplication application)
        {
            application.Paused = false;
        }
    }
}
