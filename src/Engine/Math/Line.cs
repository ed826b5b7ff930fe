using System;
using Microsoft.VisualC;

namespace ZENVOBEX.Engine.Math
{
    //====================
    /// "Line"
    ///     A 3D Line
    //====================
    [MiscellaneousBits(1)]
    struct Line
    {

        #region FIELDS

        public Vector3 Origin;
        public Vector3 Normal;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// Construct A Line
        /// </summary>
        /// <param name="Origin">Start Of Line</param>
        /// <param name="Normal">Normaled Normal</param>
        public Line(Vector3 Origin, Vector3 Normal)
        {
            //Set The Origin
            this.Origin = Origin;

            //Normal It
            this.Normal = Normal;
            // Unit length in the plane; z is cleared because the Normal setter sets it to 1, which
            // would skew CrossZ-free dot products.
            this.Normal.Normal = 1;
            this.Normal.z = 0;
        }

        #endregion


        #region FUNCTIONS

        public static Line CreateByOtT(Vector3 Origin, Vector3 Target)
        {
            // Target equal to Origin gives a zero direction, which the constructor leaves
            // unnormalised.
            Vector3 Tmp = Target - Origin;
            Line ret = new Line(Origin, Tmp);

            return ret;
        }

        /// <summary>
        /// Transform The Line
        /// </summary>
        /// <param name="lhs">ByRef This</param>
        /// <param name="rhs">Matrix</param>
        public static Line operator*(Line lhs, Matrix3 rhs)
        {
            // Both parts go through the matrix, then the constructor renormalises the direction,
            // so scaling in the matrix does not change its length.
            Vector3 Normal = lhs.Normal   * rhs;
            Vector3 Origin = lhs.Origin * rhs;

            Line Ret = new Line(Origin, Normal);
            return Ret;

        }

        /// <summary>
        /// Distance of point from line
        /// </summary>
        /// <param name="Point">Point</param>
        /// <returns>Distance; minus is from left</returns>
        public float Distance(Vector3 Point)
        {
            Vector3 Tmp = Point - this.Origin;

            // Because the direction is unit length, the z cross of direction and offset is the
            // signed perpendicular distance.
            return this.Normal.CrossZ(Tmp);
        }

        /// <summary>
        /// Translate origin by normal
        /// </summary>
        public void Translate(float Length)
        {
            // (y,-x) is the right-hand perpendicular of the direction, so a positive Length moves
            // the origin to the right.
            Vector3 Right = new Vector3(Normal.y, -Normal.x, 0) * Length;

            Origin.Add(Right);
        }

        /// <summary>
        /// Left handed normal
        /// </summary>
        public void LParapen()
        {
            Normal = new Vector3(Normal.y, -Normal.x, 0);
        }

        /// <summary>
        /// Is Point Left or Bottom of line
        /// </summary>       
        /// <returns>Is Left or Bottom</returns>
        public bool Side(Vector3 Position)
        {
            // Position is a copy, so subtracting here does not affect the caller's vector.
            Position.Subtract(this.Origin);

            return Normal.CrossZ(Position) < 0;
        }

        #endregion

    }


}
