/*
 * Base class for level objects that act as forces: each subclass returns a force vector for a
 * position, and IsForce reports true.
 */
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.Objects
{
	abstract class CObjectForce : CObject
	{
		public abstract Vector3 getForce( float x, float y );

		public override bool IsForce()
		{
			return true;
		}

		public CObjectForce()
		{
			
		}

	}
}
