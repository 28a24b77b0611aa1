/*
 * Gives one shared, stateless instance of 2D and 3D geometry tests: point-in-rectangle, Euclidean
 * distance, square-box overlap and line-segment intersection. No method depends on another or on
 * earlier calls.
 */
using System;
using Microsoft.Xna.Framework;

namespace RhythmDestruction_Windows.Source.Helper {
    public sealed class SimpleCollision {

        /// <summary>
        /// Built once when the type is initialized; the private constructor keeps this the only
        /// instance.
        /// </summary>
        static readonly SimpleCollision instance = new SimpleCollision();

        private SimpleCollision() { }

        public static SimpleCollision Instance {
            get {
                return instance;
            }
        }

        public bool AABB(Rectangle r1, Rectangle r2) {
            return false;
        }

        public bool PointInRect(Vector2 pnt, Rectangle rect) {
            // Left and top edges count as inside, right and bottom do not: for rect (0,0,10,10),
            // x=0 is inside and x=10 is outside.
            if(pnt.X >= rect.X && pnt.X < (rect.X + rect.Width)) {
                if(pnt.Y >= rect.Y && pnt.Y < (rect.Y + rect.Height)) {
                    return true;
                }
            }
            return false;
        }

        //http://www.dotnetperls.com/distance-2d-array
        //http://stackoverflow.com/questions/3367857/distance-between-2-vector2-locations-and-using-it-for-objects-movement
        public double Distance(Vector2 d1, Vector2 d2)
        {
            // The squared sum is computed in float and widened to double only for the square root;
            // (0,0) to (3,4) gives 5.
            return Math.Sqrt((double)(((d2.X - d1.X) * (d2.X - d1.X)) + ((d2.Y - d1.Y) * (d2.Y - d1.Y))));
        }

        public double Distance3D(Vector3 d1, Vector3 d2)
        {
            return Math.Sqrt((double)(((d2.X - d1.X) * (d2.X - d1.X)) + ((d2.Y - d1.Y) * (d2.Y - d1.Y)) + ((d2.Z - d1.Z) * (d2.Z - d1.Z))));
        }

        public bool BoundingBox2DCollisionTest (Vector2 pos1, float size1, Vector2 pos2, float size2) 
        {
           // Each box is a square with its top-left corner at the position; the int casts drop
           // fractions, so size 2.9 becomes 2.
           Rectangle r1 = new Rectangle((int)pos1.X, (int)pos1.Y, (int)size1, (int)size1);
           Rectangle r2 = new Rectangle((int)pos2.X, (int)pos2.Y, (int)size2, (int)size2);
           return (r1.Intersects(r2));
        }

        public bool LineToLineCollision(Vector2 lineStart, Vector2 lineEnd, Vector2 line2Start, Vector2 line2End) {
            float x1 = lineStart.X, y1 = lineStart.Y, x2 = lineEnd.X, y2 = lineEnd.Y, x3 = line2Start.X, y3 = line2Start.Y, x4 = line2End.X, y4 = line2End.Y;
            // A vertical segment divides by zero here and yields an infinite or NaN slope; it is
            // handled by taking its own x as the intercept below.
            float m1 = (y2 - y1) / (x2 - x1);
            // These flags mark vertical segments, whose slope above is unusable.
            bool v1 = x1 == x2, v2 = x3 == x4;
            float m2 = (y4 - y3) / (x4 - x3);
            float b1 = y1 - (m1 * x1); // Note: x1 * m
            float b2 = y3 - (m2 * x3); // Note: x3 * m
            // Equal slopes or two vertical segments count as no hit, even when they overlap on the
            // same line.
            if (m1 == m2 || (v1 && v2)) {
                // They're parallel...
            } else {
                // Find intersection point.
                float interceptx = v1 ? x1 : v2 ? x3 : (b2 - b1) / (m1 - m2);
                // For (0,0)-(2,2) against (0,2)-(2,0): m1=1, b1=0, m2=-1, b2=2, so x=(2-0)/(1+1)=1
                // and y=1, which lies in all four ranges.
                float intercepty = v1 ? (m2 * interceptx) + b2 : (m1 * interceptx) + b1;
                // The point must lie within both segments' x and y ranges, in either direction.
                if ((Math.Min(x1, x2) <= interceptx && interceptx <= Math.Max(x1, x2)) &&
                (Math.Min(x3, x4) <= interceptx && interceptx <= Math.Max(x3, x4)) &&
                (Math.Min(y1, y2) <= intercepty && intercepty <= Math.Max(y1, y2)) &&
                (Math.Min(y3, y4) <= intercepty && intercepty <= Math.Max(y3, y4))) return true;
            }
            return false;
        }
    }
}
