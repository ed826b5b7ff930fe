/*
 * Defines a 3x3 float matrix stored row by row in nine fields, with multiplication and builders
 * for 2D translation and rotation. The translation keeps its offset in the bottom row. So these
 * matrices act on row vectors placed on the left (v times M), and a chain of transforms is
 * multiplied in the order they apply.
 */
using System;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace Math
		{
			/// <summary>
			/// This class represents a 3x3 matrix.
			/// </summary>
			struct Matrix3
			{
                public float xx;
                public float xy;
                public float xz;
                public float yx;
                public float yy;
                public float yz;
                public float zx;
                public float zy;
                public float zz;

                #region Public methods
                public Matrix3(float xx, float xy, float xz, float yx, float yy, float yz, float zx, float zy, float zz)
                {
                    this.xx = xx;
                    this.xy = xy;
                    this.xz = xz;
                    this.yx = yx;
                    this.yy = yy;
                    this.yz = yz;
                    this.zx = zx;
                    this.zy = zy;
                    this.zz = zz;
                }
                #endregion

                #region Public operators
                /// <summary>
                /// Copies every field of rhs into lhs through the ref, and also returns lhs by
                /// value.
                /// </summary>
                public static Matrix3 op_Assign(ref Matrix3 lhs, ref Matrix3 rhs)
                {
                    lhs.xx = rhs.xx;
                    lhs.xy = rhs.xy;
                    lhs.xz = rhs.xz;
                    lhs.yx = rhs.yx;
                    lhs.yy = rhs.yy;
                    lhs.yz = rhs.yz;
                    lhs.zx = rhs.zx;
                    lhs.zy = rhs.zy;
                    lhs.zz = rhs.zz;
                    return lhs;
                }

                /// <summary>
                /// Each result entry combines one row of lhs with one column of rhs through
                /// Vector3's * operator, which must yield a float for the constructor.
                /// </summary>
                public static Matrix3 op_Multiply(ref Matrix3 lhs, ref Matrix3 rhs)
                {
                    Vector3 row0 = new Vector3(lhs.xx, lhs.xy, lhs.xz);
                    Vector3 row1 = new Vector3(lhs.yx, lhs.yy, lhs.yz);
                    Vector3 row2 = new Vector3(lhs.zx, lhs.zy, lhs.zz);
                    Vector3 col0 = new Vector3(rhs.xx, rhs.yx, rhs.zx);
                    Vector3 col1 = new Vector3(rhs.xy, rhs.yy, rhs.zy);
                    Vector3 col2 = new Vector3(rhs.xz, rhs.yz, rhs.zz);

                    return new Matrix3(row0 * col0, row0 * col1, row0 * col2,
                                       row1 * col0, row1 * col1, row1 * col2,
                                       row2 * col0, row2 * col1, row2 * col2);
                }
                #endregion

                /// <summary>
                /// Creates a translation matrix
                /// </summary>
                public static Matrix3 CreateTranslation(float x, float y)
                {
                    // Row vector (px, py, 1) times this gives (px + x, py + y, 1); with x = 3 and
                    // y = -2, point (1,1) moves to (4,-1).
                    return new Matrix3(1, 0, 0, 0, 1, 0, x, y, 1);
                }

                /// <summary>
                /// Creates a rotation matrix
                /// </summary>
                public static Matrix3 CreateRotation(float r)
                {
                    // Turns a row vector counterclockwise by r radians in a y-up frame; for r =
                    // π/2, (1,0) times this gives (0,1).
                    return new Matrix3((float)System.Math.Cos(r), (float)System.Math.Sin(r), 0, -(float)System.Math.Sin(r), (float)System.Math.Cos(r), 0, 0, 0, 1);
                }

                /// <summary>
                /// Creates a rotation matrix from a normalized direction (x,y)
                /// </summary>
                public static Matrix3 CreateRotation(float x, float y)
                {
                    // Uses y as the cosine and x as the sine, so direction (0,1) gives the
                    // identity and (1,0) matches a rotation of π/2. A direction that is not unit
                    // length also scales by its length.
                    return new Matrix3(y, x, 0, -x, y, 0, 0, 0, 1);
                }
            }
        }
    }
}
