using System;
using Microsoft.Xna.Framework;

namespace RhythmDestruction_Windows.Source.Engine
{
    /// <summary>
    /// Orbit camera looking at Target from Distance away. The view is built from the current
    /// target each time it is read, so a moved Target shows at once.
    /// </summary>
    public class SampleArcBallCamera
    {
        /// <summary>
        /// The view frustum; Engine3D rebuilds it every update.
        /// </summary>
        public BoundingFrustum frustum;

        private SampleArcBallCameraMode mode;

        // Rotation from camera space (looking down -Z, up +Y) to world space.
        private Quaternion orientation = Quaternion.Identity;
        private Vector3 target = Vector3.Zero;
        private float distance = 1f;
        private float fieldOfView = MathHelper.PiOver4;

        public SampleArcBallCamera(SampleArcBallCameraMode mode)
        {
            this.mode = mode;
        }

        public Vector3 Target
        {
            get { return target; }
            set { target = value; }
        }

        public float Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        public float FieldOfView
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }

        /// <summary>
        /// The camera sits Distance behind the target along its view direction. Setting it turns
        /// the camera to look at the target from there, with world up kept up, and takes the
        /// distance from it.
        /// </summary>
        public Vector3 Position
        {
            get { return target - Vector3.Transform(Vector3.Forward, orientation) * distance; }
            set
            {
                distance = Vector3.Distance(value, target);
                Matrix view = Matrix.CreateLookAt(value, target, Vector3.Up);
                orientation = Quaternion.CreateFromRotationMatrix(Matrix.Transpose(view));
            }
        }

        public Matrix ViewMatrix
        {
            get { return Matrix.CreateLookAt(Position, target, Vector3.Transform(Vector3.Up, orientation)); }
        }

        /// <summary>
        /// Moves the target, and the camera with it, by the given offset.
        /// </summary>
        public void MoveCamera(Vector3 offset)
        {
            target += offset;
        }

        /// <summary>
        /// Orbits the camera over the target about its right axis; a positive angle raises it.
        /// </summary>
        public void OrbitUp(float angle)
        {
            Vector3 right = Vector3.Transform(Vector3.Right, orientation);
            orientation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(right, -angle) * orientation);
        }

        /// <summary>
        /// Orbits the camera around the target to its right: about world up when the roll is
        /// constrained, otherwise about the camera's own up axis.
        /// </summary>
        public void OrbitRight(float angle)
        {
            Vector3 up = mode == SampleArcBallCameraMode.RollConstrained ?
                Vector3.Up : Vector3.Transform(Vector3.Up, orientation);
            orientation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(up, angle) * orientation);
        }
    }
}
