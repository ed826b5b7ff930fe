/*
 * One placement of a shared mesh type: a position and a turn about z, both starting at zero,
 * handed to the mesh's Render each frame.
 */
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.Mesh
{
	class CPlacedMesh 
	{
		private CGameMesh 	c_pType;

		private float 		c_fX;
		private float 		c_fY;
		private float 		c_fZ;
		private float 		c_fR;

		public CPlacedMesh(CGameMesh type)
		{
			c_pType = type;

			c_fX = 0f;
			c_fY = 0f;
			c_fZ = 0f;

			c_fR = 0f;
		}

		public float X
		{ get { return c_fX; }
			set { c_fX = value; } }

		public float Y
		{ get { return c_fY; }
			set { c_fY = value; } }

		public float Z
		{ get { return c_fZ; }
			set { c_fZ = value; } }

		public float R
		{ get { return c_fR; }
			set {c_fR = value; } }

		public CGameMesh Mesh
		{get{ return c_pType; }}

		/// <summary>
		/// Moves only X and Y; Z and the turn keep their values.
		/// </summary>
		public void Place( float fX, float fY )
		{
			c_fX = fX;
			c_fY = fY;
		}

		public void Render()
		{
			c_pType.Render(c_fX, c_fY, c_fZ, c_fR);
		}
	}
}
