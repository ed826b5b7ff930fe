/*
 * Draws the player's ball as quads in one dynamic vertex buffer that is rebuilt each frame. Render
 * writes three full quads (shield, larger outer shield and explosion) and one small quad per
 * streak. It then draws slices of that buffer with different textures and world transforms. Update
 * advances each streak's phases by its rate, and Render resets those rates whenever the spin it is
 * given changes.
 */
using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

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
		/// A streak row is its angle round the ball, the phase of its distance, the phase of its
		/// brightness, and its rate, which follows the ball's spin.
		/// </summary>
		public CBall(CResourceGroup pParent) : base(pParent)
		{
			c_iStreakCount = 8;
			c_pStreaks = new float[c_iStreakCount, 4];
			for (int i = 0; i < c_iStreakCount; i++)
			{
				// Angles spread evenly, π/4 apart for 8 streaks; distance and brightness phases
				// are staggered so the streaks pulse out of step.
				c_pStreaks[i, 0] = i * 2.0f * (float)System.Math.PI / c_iStreakCount;
				c_pStreaks[i, 1] = i;
				c_pStreaks[i, 2] = i * 0.5f;
			}
			c_fLastSpin = 0.0f;
			// Room for the three ball quads and one quad per streak, six vertices each: (3 + 8) ×
			// 6 = 66 vertices.
			c_pRenderMesh = new CMesh(pParent, (uint)(3 + c_iStreakCount) * 6 * PositionColorTexture.Size, D3D9.D3DUSAGE_DYNAMIC | D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_DEFAULT);
			c_pShield = CTexture.getTexture("textures/shield.png", pParent);
			c_pShield2 = CTexture.getTexture("textures/shield2.png", pParent);
			c_pExplode = CTexture.getTexture("textures/explode.png", pParent);
		}

		/// <summary>
		/// Draws the ball at its place: the shield turned by fRotation and the outer shield
		/// against it, the streaks round it, all faded by fFade (1 whole, 0 gone), and the
		/// explosion growing as it fades.
		/// </summary>
		public unsafe void Render(Vector3 vLocation, float fRotation, float fSpin, float fFade)
		{
			// Rates are recomputed only when the spin changes; each streak runs a little faster
			// than the one before, streak 7 at 1.7 times the spin.
			if (fSpin != c_fLastSpin)
			{
				for (int i = 0; i < c_iStreakCount; i++)
					c_pStreaks[i, 3] = fSpin * (1.0f + 0.1f * i);
				c_fLastSpin = fSpin;
			}

			// fFade from 0 to 1 gives alpha 0 to 255; the explosion quad uses 255 minus it, so it
			// brightens as the ball fades.
			byte iAlpha = (byte)(255 * fFade);
			PositionColorTexture* pVertex = (PositionColorTexture*)c_pRenderMesh.Lock();
			pVertex = PositionColorTexture.Quad(pVertex, -1.0f, -1.0f, 2.0f, 2.0f, 0.0f, PositionColorTexture.Colour(255, 255, 255, iAlpha), 0.0f, 0.0f, 1.0f, 1.0f);
			pVertex = PositionColorTexture.Quad(pVertex, -1.2f, -1.2f, 2.4f, 2.4f, 0.0f, PositionColorTexture.Colour(255, 255, 255, (byte)(iAlpha / 2)), 0.0f, 0.0f, 1.0f, 1.0f);
			pVertex = PositionColorTexture.Quad(pVertex, -1.0f, -1.0f, 2.0f, 2.0f, 0.0f, PositionColorTexture.Colour(255, 255, 255, (byte)(255 - iAlpha)), 0.0f, 0.0f, 1.0f, 1.0f);
			for (int i = 0; i < c_iStreakCount; i++)
			{
				// Distance swings between 1.1 and 1.5 from the centre, brightness between none and
				// the ball's alpha.
				float fDistance = 1.3f + 0.2f * (float)System.Math.Sin(c_pStreaks[i, 1]);
				byte iStreak = (byte)(iAlpha * (0.5f + 0.5f * (float)System.Math.Sin(c_pStreaks[i, 2])));
				float fX = fDistance * (float)System.Math.Cos(c_pStreaks[i, 0]), fY = fDistance * (float)System.Math.Sin(c_pStreaks[i, 0]);
				pVertex = PositionColorTexture.Quad(pVertex, fX - 0.1f, fY - 0.1f, 0.2f, 0.2f, 0.0f, PositionColorTexture.Colour(255, 255, 255, iStreak), 0.0f, 0.0f, 1.0f, 1.0f);
			}
			c_pRenderMesh.Unlock();

			c_pRenderMesh.SetBuffer(PositionColorTexture.Size);
			CDirect3d.Instance.SetWorld(vLocation.x, vLocation.y, 0.0f, 1.0f, 1.0f, fRotation);
			c_pShield.Set(0);
			// Vertex offsets are 0 for the shield, 6 for the outer shield, 12 for the explosion
			// and 18 for the first streak, two triangles per quad.
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, 2);
			CDirect3d.Instance.SetWorld(vLocation.x, vLocation.y, 0.0f, 1.0f, 1.0f, -fRotation);
			c_pShield2.Set(0);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 6, 2);
			CDirect3d.Instance.SetWorld(vLocation.x, vLocation.y, 0.0f, 1.0f, 1.0f, 0.0f);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 18, (uint)c_iStreakCount * 2);
			if (fFade < 1.0f)
			{
				// The explosion scale grows from 1 at full fade to 2 when fFade reaches 0.
				CDirect3d.Instance.SetWorld(vLocation.x, vLocation.y, 0.0f, 2.0f - fFade, 2.0f - fFade, 0.0f);
				c_pExplode.Set(0);
				c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 12, 2);
			}
		}

		public void Update(float fTimeDiff)
		{
			//Update our streaks
			for (int i = 0; i < c_iStreakCount; i++)
			{
				c_pStreaks[i, 0] += c_pStreaks[i, 3] * 1.0f * fTimeDiff;
				c_pStreaks[i, 1] += c_pStreaks[i, 3] * fTimeDiff;
				c_pStreaks[i, 2] += c_pStreaks[i, 3] * fTimeDiff;
			}
		}
	}
}
