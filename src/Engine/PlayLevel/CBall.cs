using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CBall : CResource
	{
		
		private CMesh 		c_pRenderMesh;

		private CTexture 	c_pShield;
		private CTexture 	c_pShield2;


		private CTexture 	c_pExplode;

		private int 		c_iStreakCount;
		private float[,] 	c_pStreaks;
		private float 		c_fLastSpin;

		/// <summary>
		/// Column 3 of each streak row is its rate; columns 0 to 2 advance by rate times time.
		/// </summary>
		public void Update(float fTimeDiff)
		{
			//Update our streaks
			for (int i = 0; i < c_iStreakCount; i++)
			{
				// The 1.0 factor leaves column 0 moving at the same rate as the others.
				c_pStreaks[i, 0] += c_pStreaks[i, 3] * 1.0f * fTimeDiff;
				c_pStreaks[i, 1] += c_pStreaks[i, 3] * fTimeDiff;
				c_pStreaks[i, 2] += c_pStreaks[i, 3] * fTimeDiff;
			}
		}
	}
}
