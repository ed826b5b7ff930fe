using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.PlayLevel
{
	/// <summary>
	/// Follows a position and sets the view, looking down the Z axis from c_fZ in front of the
	/// level plane.
	/// </summary>
	class CGameCamera
	{
		private float c_fX;
		private float c_fY;
		private float c_fZ;

		public CGameCamera(Vector3 vPosition, float fZ)
		{
			c_fX = vPosition.x;
			c_fY = vPosition.y;
			c_fZ = fZ;
		}

		/// <summary>
		/// Closes most of the distance to the position each quarter of a second.
		/// </summary>
		public void Follow(Vector3 vPosition, float fTimeDiff)
		{
			float fPart = System.Math.Min(1.0f, fTimeDiff * 4.0f);
			c_fX += (vPosition.x - c_fX) * fPart;
			c_fY += (vPosition.y - c_fY) * fPart;
		}

		public void SetView()
		{
			CDirect3d.Instance.SetLevelView(c_fX, c_fY, c_fZ);
		}

		public float X
		{
			get { return c_fX; }
		}

		public float Y
		{
			get { return c_fY; }
		}
	}
}
