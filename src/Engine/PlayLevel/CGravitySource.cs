using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CGravitySource : CResource
	{
		
		private CMesh 		c_pRenderMesh;

		private CTexture 	c_pStreak;

		private int 		c_iStreakCount;
		private float[,] 	c_pStreaks;	
		
		public void Update(float fTimeDiff)
		{
			//Update our streaks
			for (int i = 0; i < c_iStreakCount; i++)
			{
				// Column 0 moves at a fifth of the rate of columns 1 and 2.
				c_pStreaks[i, 0] += c_pStreaks[i, 3] * fTimeDiff * 0.2f;
				c_pStreaks[i, 1] += c_pStreaks[i, 3] * fTimeDiff;
				c_pStreaks[i, 2] += c_pStreaks[i, 3] * fTimeDiff;
			}
		}
	}
}
