using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test plays the game on the example's scene with its own save folder, as the example
    /// program does: Reset, save folder, Build, LoadScene, a few frames.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected const float Frame = 1f / 30f;
        protected readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected Scene scene;
        protected GameEngine engine => scene.Engine;
        protected PlayerVals vals => scene.PlayerVals;

        protected GameTest()
        {
            Directory.CreateDirectory(saves);
            Start();
        }

        /// <summary>Starts (or restarts, keeping the saves) the game.</summary>
        protected void Start(bool pets = false)
        {
            // Seeded, so that every run plays the same game.
            UnityEngine.Random.InitState(1);
            EngineLoop.Reset();
            EngineLoop.SetDataPath(saves);
            scene = SceneBuilder.Build(pets);
            EngineLoop.LoadScene();
            EngineLoop.Run(0.5f, Frame);
        }

        protected void Wait(float seconds) => EngineLoop.Run(seconds, Frame);

        protected void Press(string button)
        {
            Assert.True(scene.Press(button), "no pressable button " + button);
            EngineLoop.Step(Frame);
        }

        protected void Tap(float x, float y) => Program.Tap(new Vector2(x, y));

        public void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(saves, true); } catch (IOException) { }
        }
    }
}
