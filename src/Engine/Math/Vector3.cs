using System;
using Microsoft.VisualC;

namespace ZENVOBEX.Engine.Math
{
    //====================
    /// "Vector3"
    ///     Represents a 3d vector
    //====================
    [MiscellaneousBits(1)]
    struct Vector3
    {


        #region FIELDS

        public float x, y, z;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// Constructs a Vector3
        /// </summary>
        /// <param name="x">X Component</param>
        /// <param name="y">Y Component</param>
        /// <param name="z">Z Component</param>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Copies a Vector3
        /// </summary>
        /// <param name="Other">Vector to copy</param>
        public Vector3(Vector3 Other)
        {
            x = Other.x;
            y = Other.y;
            z = Other.z;
        }

        #endregion


        #region FUNCTIONS

        /// <summary>
        /// Translate This Vector.
        /// </summary>
        /// <param name="Translate">Translation Vector</param>
        public void Add(Vector3 Translate)
        {
            x += Translate.x;
            y += Translate.y;
            z += Translate.z;
        }
        /// <summary>
        /// Translate This Vector.
        /// </summary>
        /// <param name="Translate">Translation Vector</param>
        public void Subtract(Vector3 Translate)
        {
            x -= Translate.x;
            y -= Translate.y;
            z -= Translate.z;
        }

        /// <summary>
        /// Cross Product On Z Axis
        /// </summary>
        /// <param name="Other">Other Vector</param>
        /// <returns>Cross Product Value</returns>
        public float CrossZ(Vector3 Other)
        {
            // Only the z part of the 3D cross product; z components are ignored. Example: (1,0) x
            // (0,1) gives 1.
            return (x * Other.y - y * Other.x);
        }
        
        /// <summary>
        /// Make z = 1
        /// </summary>
        public void NormalizeByZ()
        {
            // A zero z divides to infinity or NaN; callers must only use this on vectors with
            // non-zero z.
            x /= z;
            y /= z;
            z = 1;
        }

        /// <summary>
        /// angle between vectors
        /// </summary>
        /// <returns>angle</returns>
        public static float Angle(Vector3 Source, Vector3 Target)
        {
            // A zero vector is left unchanged by the Normal setter, so the dot product is 0 and
            // the result is acos(0), a right angle.
            Source.Normal = 1;
            Target.Normal = 1;
            Source.z = 0;
            Target.z = 0;

            // Normal=1 also sets z to 1, so z is zeroed afterwards to keep the dot product purely
            // 2D; acos then gets the cosine of the planar angle.
            float Angle = Module.acos(Source * Target);
            // A positive z cross means Target lies counter-clockwise from Source, and that case is
            // returned negative, so the sign is clockwise-positive.
            if (Source.CrossZ(Target) > 0)
            {
                Angle = -Angle;
            }

            return Angle;

        }

        /// <summary>
        /// Get Direction Angle
        /// </summary>
        public float ToAngle()
        {
            // Vertical vectors are handled apart because y / x would divide by zero; straight down
            // gives -pi/2 and the zero vector 0 here.
            if (x == 0)
            {
                if (y > 0)
                {
                    return 1.5707964f;
                }
                else if (y < 0)
                {
                    return -1.5707964f;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // atan only covers -pi/2..pi/2, so x < 0 adds pi to reach the left half-plane.
                // Example: (-1,0) gives pi + 0.
                float ret = Module.atan(y / x);
                if (x < 0)
                {
                    return 3.1415927f + ret;
                }
                else
                {
                    return ret;
                }
            }
        }

        /// <summary>
        /// Left perpendicular 
        /// </summary>
        public void LParapen()
        {
            // Rotates by a quarter turn: (1,0) becomes (0,-1); z is untouched.
            float Temp = y;
            y = -x;
            x = Temp;
        }

        /// <summary>
        /// Normal Of Source To Target
        /// </summary>
        /// <param name="x1">Source X</param>
        /// <param name="y1">Source Y</param>
        /// <param name="x2">Target X</param>
        /// <param name="y2">Target Y</param>
        public static Vector3 GetNormal(float x1, float y1, float x2, float y2)
        {
            Vector3 Front = new Vector3(x2 - x1, y2 - y1, 0);

            // The setter writes z = 1, so z is reset to 0 to keep the result a pure direction;
            // equal points give a zero vector.
            Front.Normal = 1;
            Front.z = 0;
            return Front;
        }

        /// <summary>
        /// Get Distance
        /// </summary>
        /// <param name="One">First Vector</param>
        /// <param name="Two">Second Vector</param>
        /// <returns>Distance</returns>
        public static float GetDistance(Vector3 One, Vector3 Two)
        {
            float dX = One.x - Two.x;
            float dY = One.y - Two.y;

            return Module.sqrt(dX * dX + dY * dY);
        }
        /// <summary>
        /// Get Distance
        /// </summary>
        /// <param name="x1">X</param>
        /// <param name="y1">Y</param>
        /// <param name="Two">Second Vector</param>
        /// <returns>Distance</returns>
        public static float GetDistance(float x1, float y1, Vector3 Two)
        {
            float dX = x1 - Two.x;
            float dY = y1 - Two.y;

            return Module.sqrt(dX * dX + dY * dY);
        }
        /// <summary>
        /// Get Distance
        /// </summary>
        /// <param name="x1">First X</param>
        /// <param name="y1">First Y</param>
        /// <param name="x2">Second X</param>
        /// <param name="y2">Second Y</param>
        /// <returns>Distance</returns>
        public static float GetDistance(float x1, float y1, float x2, float y2)
        {
            float dX = x1 - x2;
            float dY = y1 - y2;

            return Module.sqrt(dX * dX + dY * dY);
        }

        #endregion


        #region PROPERTIES

        /// <summary>
        /// Normal / Distance From Origin
        /// </summary>
        public float Normal
        {
            // Scales x and y so their length becomes value, and writes value into z. Example:
            // (3,4) with value 1 gives (0.6,0.8,1).
            set
            {
                //Vector Is Origin
                if (this.Normal == 0) { return; }

                //Hypotenuse
                float h = value / this.Normal;

                //Normalize
                this.x *= h; this.y *= h; this.z = value;
            }
            // Length in the xy plane only; z takes no part.
            get
            {
                return Module.sqrt(x * x + y * y);
            }
        }
        #endregion


        #region OPERATORS

        public static Vector3 operator* (float lhs, Vector3 rhs )
        {
            return new Vector3(rhs.x * lhs, rhs.y * lhs, rhs.z * lhs);
        }

        public static Vector3 operator *(Vector3 lhs, float rhs)
        {
            return new Vector3(lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
        }

        /// <summary>
        /// Each result component is the dot product of lhs with one column of the matrix
        /// (row-vector convention).
        /// </summary>
        public static Vector3 operator*(Vector3 lhs, Matrix3 rhs)
        {
            return new Vector3( lhs * (new Vector3(rhs.xx, rhs.yx, rhs.zx)),
                                lhs * (new Vector3(rhs.xy, rhs.yy, rhs.zy)),
                                lhs * (new Vector3(rhs.xz, rhs.yz, rhs.zz)) );
        }
        
        /// <summary>
        /// Full 3-component dot product; z counts, so callers wanting 2D results must zero z first.
        /// </summary>
        public static float operator *(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        public static Vector3 operator +(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
        }

        public static Vector3 operator -(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
        }

        #endregion
    }


}
