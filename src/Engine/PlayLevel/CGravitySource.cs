using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;
using ZENVOBEX.Engine.Objects;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CGravitySource : CResource
	{
		
		private CMesh 		c_pRenderMesh;

		private CTexture 	c_pStreak;

		private int 		c_iStreakCount;
		private float[,] 	c_pStreaks;	
		private CObjectPointGravity[] c_pSources;

		private const int	s_iStreaksEach = 12;

		/// <summary>
		/// Streaks round each point gravity among the forces. A row is its angle round the
		/// source, the phase of its way between the source and the end of the pull, the phase of
		/// its brightness, and its rate, outward for a force that pushes and inward for one that
		/// pulls.
		/// </summary>
		public CGravitySource(CResourceGroup pParent, CObjectForce[] pForces) : base(pParent)
		{
			System.Collections.ArrayList pSources = new System.Collections.ArrayList();
			foreach (CObjectForce pForce in pForces)
				if (pForce is CObjectPointGravity)
					pSources.Add(pForce);

			c_iStreakCount = pSources.Count * s_iStreaksEach;
			c_pStreaks = new float[c_iStreakCount, 4];
			c_pSources = new CObjectPointGravity[c_iStreakCount];
			for (int i = 0; i < c_iStreakCount; i++)
			{
				c_pSources[i] = (CObjectPointGravity)pSources[i / s_iStreaksEach];
				c_pStreaks[i, 0] = i * 2.4f;
				c_pStreaks[i, 1] = (i % s_iStreaksEach) / (float)s_iStreaksEach;
				c_pStreaks[i, 2] = i;
				c_pStreaks[i, 3] = c_pSources[i].Force < 0.0f ? -0.5f : 0.5f;
			}
			c_pStreak = CTexture.getTexture("textures/streak.png", pParent);
			if (c_iStreakCount > 0)
				c_pRenderMesh = new CMesh(pParent, (uint)c_iStreakCount * 6 * PositionColorTexture.Size, D3D9.D3DUSAGE_DYNAMIC | D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_DEFAULT);
		}

		/// <summary>
		/// Draws each streak along its way out from or in to its source.
		/// </summary>
		public unsafe void Render()
		{
			if (c_iStreakCount == 0)
				return;
			PositionColorTexture* pVertex = (PositionColorTexture*)c_pRenderMesh.Lock();
			for (int i = 0; i < c_iStreakCount; i++)
			{
				CObjectPointGravity pSource = c_pSources[i];
				float fReach = pSource.FalloffStart > 0.0f ? pSource.FalloffStart + pSource.FalloffLength : 8.0f;
				float fWay = c_pStreaks[i, 1] - (float)System.Math.Floor(c_pStreaks[i, 1]);
				float fCos = (float)System.Math.Cos(c_pStreaks[i, 0]), fSin = (float)System.Math.Sin(c_pStreaks[i, 0]);
				float fX = pSource.X + fCos * fWay * fReach, fY = pSource.Y + fSin * fWay * fReach;
				RGBA vColour = PositionColorTexture.Colour(255, 255, 255, (byte)(127 + 127 * System.Math.Sin(c_pStreaks[i, 2])));
				// Half a unit along the way and a tenth across it
				pVertex[0] = new PositionColorTexture(fX - fCos * 0.5f - fSin * 0.05f, fY - fSin * 0.5f + fCos * 0.05f, 0.0f, vColour, 0.0f, 0.0f);
				pVertex[1] = new PositionColorTexture(fX + fCos * 0.5f - fSin * 0.05f, fY + fSin * 0.5f + fCos * 0.05f, 0.0f, vColour, 1.0f, 0.0f);
				pVertex[2] = new PositionColorTexture(fX + fCos * 0.5f + fSin * 0.05f, fY + fSin * 0.5f - fCos * 0.05f, 0.0f, vColour, 1.0f, 1.0f);
				pVertex[3] = pVertex[0];
				pVertex[4] = pVertex[2];
				pVertex[5] = new PositionColorTexture(fX - fCos * 0.5f + fSin * 0.05f, fY - fSin * 0.5f - fCos * 0.05f, 0.0f, vColour, 0.0f, 1.0f);
				pVertex += 6;
			}
			c_pRenderMesh.Unlock();

			CDirect3d.Instance.SetWorld(0.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f);
			c_pStreak.Set(0);
			c_pRenderMesh.SetBuffer(PositionColorTexture.Size);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, (uint)c_iStreakCount * 2);
		}
		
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
