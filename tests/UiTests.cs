using System;
using PRIVINO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The PRIVINO screens on a small scene of their own: a master canvas, one screen and its elements.</summary>
    public class UiTests : IDisposable
    {
        readonly UIMasterCanvas master;
        readonly UICanvas screen;

        public UiTests()
        {
            // Each test builds its scene from empty. Dispose resets again afterwards.
            EngineLoop.Reset();
            master = Ui(null, "Master").AddComponent<UIMasterCanvas>();
            screen = Ui(master.transform, "Screen").AddComponent<UICanvas>();
            // The scene is loaded only after all components are added, so their startup sees the
            // whole tree.
            EngineLoop.LoadScene();
        }

        static GameObject Ui(Transform parent, string name)
        {
            // UI objects need a RectTransform. Passing false to SetParent keeps the local layout
            // instead of the world position.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        UIElement Element(string name) => Ui(screen.transform, name).AddComponent<UIElement>();

        /// <summary>
        /// One second lets the screen's in-animation run to its end.
        /// </summary>
        void Show() { master.Show(screen); EngineLoop.Run(1f); }

        [Fact]
        public void ShowEndsWhileAnElementHiddenOnStartStaysHidden()
        {
            var shown = Element("Shown");
            var hidden = Element("Hidden");
            hidden.HideOnStart = true;
            bool ended = false;
            screen.OnInAnimationEnd.AddListener(() => ended = true);
            Show();
            Assert.True(shown.isVisible());
            Assert.True(hidden.isHidden());
            Assert.True(ended);
        }

        [Fact]
        public void FadedTextIsFadedBackInWhenShownAgain()
        {
            var panel = Element("Panel");
            panel.EnableAnimationsIn = panel.EnableAnimationsOut = true;
            panel.AnimationsIn.BaseAnimationFade.Enabled = panel.AnimationsOut.BaseAnimationFade.Enabled = true;
            var text = Ui(panel.transform, "Label").AddComponent<Text>();
            Show();
            master.Hide(screen);
            EngineLoop.Run(1f);
            // Hiding fades the child text fully out, and showing again must bring it back to full
            // alpha.
            Assert.Equal(0f, text.color.a, 3);
            Show();
            Assert.Equal(1f, text.color.a, 3);
        }

        public void Dispose() => EngineLoop.Reset();
    }
}
