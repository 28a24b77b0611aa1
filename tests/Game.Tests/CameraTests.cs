using System;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's orbit camera as Engine3D sets it up and reads it: Point3DToScreen2D projects through the camera's
    /// ViewMatrix, and its screen-space form reads the view right after moving the target.
    /// </summary>
    [Collection("Game")]
    public class CameraTests : IDisposable
    {
        private readonly SampleArcBallCamera camera;
        private readonly Vector3 target, position;

        public CameraTests(GameFixture fixture)
        {
            fixture.Frames(1);
            camera = Engine3D.Instance.GetCamera();
            target = camera.Target;
            position = camera.Position;
        }

        public void Dispose()
        {
            camera.Target = target;
            camera.Position = position;
        }

        private static void Near(Vector2 expected, Vector2 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.5f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void MovedTargetIsInViewAtOnce()
        {
            Vector2 centre = Engine3D.Instance.Point3DToScreen2D(camera.Target);
            Vector2 point = Engine3D.Instance.Point3DToScreen2D(camera.Target + new Vector3(0, 0, 2));

            camera.MoveCamera(new Vector3(4, 0, -3));

            // The camera moved with its target: the target is still in the middle, a point beside it just as beside.
            Near(centre, Engine3D.Instance.Point3DToScreen2D(camera.Target));
            Near(point, Engine3D.Instance.Point3DToScreen2D(camera.Target + new Vector3(0, 0, 2)));
            Assert.True(Engine3D.Instance.Point3DToScreen2D(target).X < centre.X - 20, "the old target moved left on screen");
            Assert.Equal(camera.Distance, Vector3.Distance(camera.Position, camera.Target), 3);

            // The screen-space projection moves the target to Z = 0 for one reading and puts it back.
            Vector3 moved = camera.Target;
            Near(centre, Engine3D.Instance.Point3DToScreen2D(new Vector3(moved.X, moved.Y, 0), false));
            Assert.Equal(moved, camera.Target);
        }

        [Fact]
        public void OrbitingKeepsTheTargetInTheMiddleAtTheDistance()
        {
            Vector2 centre = Engine3D.Instance.Point3DToScreen2D(camera.Target);

            // The exit sequence orbits down (negative OrbitUp) and to the right.
            camera.OrbitUp(-0.5f);
            Vector3 lowered = camera.Position;
            Assert.True(lowered.Y < position.Y - 1, "a negative OrbitUp lowers the camera");
            camera.OrbitRight(1f);

            Assert.Equal(lowered.Y, camera.Position.Y, 3);       // about world up: the height is kept
            Assert.NotEqual(lowered.X, camera.Position.X, 1);
            Assert.Equal(camera.Distance, Vector3.Distance(camera.Position, camera.Target), 3);
            Near(centre, Engine3D.Instance.Point3DToScreen2D(camera.Target));
        }
    }
}
