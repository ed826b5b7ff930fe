/*
 * Holds an X and Y position as plain float properties, with the backing fields open to derived
 * classes.
 */
namespace ZENVOBEX.Engine.EditorPhase
{
    class COutlineObject
    {
        public float X
        {
			get
			{
				return this.c_fX;
			}
			set
			{
				this.c_fX=value;
			}
        }

        public float Y
        {
			get
			{
				return this.c_fY;
			}
			set
			{
				this.c_fY=value;
			}
        }

        protected float c_fX;
		protected float c_fY;
    }
}
