/*
 * Checks touch control of the follow camera. One finger pans the rig within the board's bounds,
 * and two fingers set the orthographic size between 4 and the size that fits the board. A growing
 * board refits the camera, switching pinch zoom off resets and freezes it, and a board tap shakes
 * it. Gestures go through Program's Drag, Tap and Pinch in screen pixels with the board's row at y
 * 1000; the tests read back the rig position and camera size.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CameraTests : GameTest
    {
        Transform rig => scene.Camera.transform;
        Camera cam => scene.MainCamera;

        static void Drag(float x1, float y1, float x2, float y2) => Program.Drag(new Vector2(x1, y1), new Vector2(x2, y2));

        /// <summary>
        /// Two fingers on the board's row, d1 apart at the start and d2 at the end, around x. One finger
        /// touches first, as a hand does: PinchToZoom forgets the last pinch only while one finger is down.
        /// </summary>
        void Pinch(float x, float d1, float d2)
        {
            Tap(x - d1 / 2, 1000);
            Program.Pinch(new Vector2(x - d1 / 2, 1000), new Vector2(x + d1 / 2, 1000), new Vector2(x - d2 / 2, 1000), new Vector2(x + d2 / 2, 1000));
        }

        [Fact]
        public void OneFingerPansAndTwoFingersZoomTheBoard()
        {
            float fitted = cam.orthographicSize;
            Vector3 start = rig.position;
            Drag(700, 1000, 500, 1200);                 // the board follows the finger: the camera goes right and down
            // A 200-pixel move on each axis shifts the camera by 1.2 to 1.4 world units.
            Assert.InRange(rig.position.x - start.x, 1.2f, 1.4f);
            Assert.InRange(start.y - rig.position.y, 1.2f, 1.4f);
            Pinch(540, 200, 600);
            // Spreading the fingers from 200 to 600 pixels zooms in to at least a unit below the
            // fitted size, but not under 4.
            Assert.InRange(cam.orthographicSize, 4f, fitted - 1f);
            Pinch(540, 600, 100);
            // Pinching the fingers back together clamps the size at the fitted value.
            Assert.Equal(fitted, cam.orthographicSize, 3);
        }

        [Fact]
        public void PanStopsAtTheBoardsBounds()
        {
            // The pan bound lies one unit beyond the outermost ring, on either side of the origin.
            float bound = engine.environment.board.getBlockLevel().getLayers() + 1;
            Vector3 start = rig.position;
            Drag(1000, 1000, 100, 1000);
            Assert.True(rig.position.x - start.x > 1f);
            // The screen's right edge stays inside the bound.
            Assert.True(cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x <= bound);
            Drag(100, 1000, 1000, 1000);
            // Two rightward drags move the camera left far enough to meet the left bound.
            Drag(100, 1000, 1000, 1000);
            Assert.True(rig.position.x < start.x - 1f);
            Assert.True(cam.ScreenToWorldPoint(Vector3.zero).x >= -bound);
            // The fitted board already reaches past the top: the camera does not go up.
            float y = rig.position.y;
            Drag(540, 1300, 540, 900);
            Assert.Equal(y, rig.position.y, 3);
        }

        [Fact]
        public void ZoomStaysBetweenMinZoomAndTheFittedSize()
        {
            float fitted = cam.orthographicSize;
            Pinch(540, 200, 800);
            Pinch(540, 200, 800);
            // Two strong spreads reach the minimum size of 4, and two strong pinches return the
            // size to the fitted value.
            Assert.Equal(4f, cam.orthographicSize, 3);
            Pinch(540, 800, 100);
            Pinch(540, 800, 100);
            Assert.Equal(fitted, cam.orthographicSize, 3);
        }

        [Fact]
        public void ZoomingInDriftsTowardsThePinchCentreAndZoomingOutReturns()
        {
            // Slip mended: FollowCamera.updatePinchZoom tested factor < 1, which never holds, so the camera never drifted.
            Pinch(800, 200, 500);
            float x = rig.position.x;
            // Pinching at x 800, right of the screen centre at 540, pulls the camera to the right.
            Assert.True(x > 0.1f, "camera x " + x);
            Pinch(540, 800, 100);
            Pinch(540, 800, 100);
            // Zooming back out brings the camera back towards the centre.
            Assert.True(rig.position.x < x, "camera x " + rig.position.x);
        }

        [Fact]
        public void PinchZoomSwitchedOffRefitsAndIgnoresFingers()
        {
            float fitted = cam.orthographicSize;
            Vector3 start = rig.position;
            Pinch(540, 200, 600);
            Press("Options");
            Press("PinchZoom");
            Press("OptionsClose");
            Wait(0.5f);
            // After the short wait the camera is back at its fitted size and start position, and
            // later drags and pinches leave it there.
            Assert.Equal(fitted, cam.orthographicSize, 3);
            Assert.Equal(start, rig.position);
            Drag(700, 1000, 500, 1200);
            Pinch(540, 200, 600);
            Assert.Equal(fitted, cam.orthographicSize, 3);
            Assert.Equal(start, rig.position);
        }

        [Fact]
        public void AGrowingBoardRefitsTheCamera()
        {
            float fitted = cam.orthographicSize;
            var level = engine.environment.board.getBlockLevel();
            int layers = level.getLayers();
            // generateNewResources is called until it reports a new ring, which adds exactly one
            // layer.
            while (!engine.environment.generateNewResources(false)) { }
            Assert.Equal(layers + 1, level.getLayers());
            Wait(1.2f);
            Assert.True(cam.orthographicSize > fitted);
            var corner = level.getAlmostLastLayer().getFirstCell().transform.position;
            // The left screen edge lies at or left of the outer ring's first cell edge, within
            // 0.01.
            Assert.True(corner.x - 0.5f >= cam.ScreenToWorldPoint(Vector3.zero).x - 0.01f);
        }

        [Fact]
        public void ATapOnTheBoardShakesTheCameraBackToRest()
        {
            // The seed makes the shake offset non-zero on the frame that is checked.
            Random.InitState(4);
            var shaker = scene.Camera.shaker.transform;
            Tap(540, 1000);
            Assert.NotEqual(Vector3.zero, shaker.localPosition);
            Wait(0.5f);
            Assert.Equal(Vector3.zero, shaker.localPosition);
        }
    }
}
