/*
 * Gives the player sphere its response to the level. CheckSolidCollision bounces the sphere off
 * the nearest solid contact, or marks it dying on a deadly one, and Jump pushes it away from
 * nearby surfaces. Jump sets a cooldown in c_fJump, Update runs it down, and JumpExp exposes it.
 */
using System;
using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.Resource;

namespace ZENVOBEX.Engine.PlayLevel
{
	sealed class CPlayerSphere : CDynamicObject
	{
		private float c_fJump = 0.0f;
		private bool c_bDieing = false;

		public override bool CheckSolidCollision(CWorldManager pParent)
		{
			System.Collections.ArrayList pCL = null;
			CWorldCollision pT = null;
			int n;
			pT = null;


			pCL = pParent.CircleCollision(this.c_vLocation, 1.0f, 1);

			if (pCL.Count == 0)
				return false;

			pT = (CWorldCollision)pCL[0];

			// A contact with Flag 2 is deadly: the sphere is marked dying and false is returned,
			// so no bounce is applied.
			if (pT.Flag == 2)
			{
				this.c_bDieing = true;
				return false;
			}

			// Any other deadly contact also ends the check; otherwise the contact with the
			// smallest Distance is kept for the bounce.
			for (n = 1; n < pCL.Count; n++)
			{
				CWorldCollision pC = (CWorldCollision)pCL[n];

				if (pC.Flag == 2)
				{
					this.c_bDieing = true;
					return false;
				}
				else if (pC.Distance < pT.Distance)
					pT = pC;
				
			}

			Matrix3 m3 = new Matrix3();
			float d3;
			Vector3 v = new Vector3();
			// Rotating by the negated normal angle gives a frame where y is the component that is
			// bounced and x the one traded with spin; the rotation by -fa below turns the result
			// back.
			float fa = -pT.Normal.ToAngle();
			m3 = Matrix3.CreateRotation(fa);
			v= (this.c_vSpeed) * m3;

			// c_fBounce sums the size of each impact's normal speed before damping.
			this.c_fBounce += System.Math.Abs(v.y);
			
			// The bounced component keeps 30% of its size plus 0.01 and is made positive, so -2
			// becomes 0.61.
			v.y = System.Math.Abs(v.y) * 0.3f +0.01f;
			// Surface speed and spin move 20% of the way toward each other: v.x 5 with spin 0
			// gives spin 1 and v.x 4.
			d3 = 0.2f * (v.x - this.c_fSpin);
			this.c_fSpin += d3;
			v.x -= d3;
			this.c_vSpeed = v * Matrix3.CreateRotation(-fa);

			return true;
		}

		public bool Jump(CWorldManager pParent)
		{
			System.Collections.ArrayList pCL = null;
			CWorldCollision pT = null;
			int n, j;
			float l = 0.0f;

			// No jump starts while the cooldown is above zero. The cooldown is set to 1 before
			// contacts are checked, so a jump with no contacts still uses it.
			if (this.c_fJump > 0.0f)
				return false;
			
			this.c_fJump = 1;

			pCL = pParent.CircleCollision(this.c_vLocation, 1.4f, 0);

			for (n = 0; n < pCL.Count; n++)
			{
				l += 1.4f - ((CWorldCollision)pCL[n]).Distance;
			}

			// l sums each contact's depth inside radius 1.4; one contact at distance 0.4 gives l =
			// 1, g = 4 and a push of 4, so a single contact always pushes by 4. With no contacts
			// the loop below never runs.
			float g = 4.0f / l;
			for (j = 0; j < pCL.Count; j++)
			{
				if (pCL.Count == 0)
				{
					return true;
				}
				pT = (CWorldCollision)pCL[j];
				// Each pass takes the closest contact by comparing pCL[j] with entries from index
				// 1 on. It then adds, along that contact's normal, a push of g times its depth
				// divided by the contact count.
				for (n = 1; n < pCL.Count; n++)
				{
					CWorldCollision pC = (CWorldCollision)pCL[n];
					if (pC.Distance < pT.Distance)
						pT = pC;
				}
				float d = -pT.Normal.ToAngle();
				Matrix3 m3 = Matrix3.CreateRotation(-d);
			
				Vector3 g3 = new Vector3(0.0f, (g * (1.4f - pT.Distance)) / pCL.Count, 0.0f);
				Vector3 v = g3 * m3;

				this.c_vSpeed.Add(v);
			}

			return true;
		}

		public override void Update(float fTime)
		{
 			// Counts down by 3 per unit of fTime and is clamped at zero, so starting from 1 it
 			// reaches zero after fTime totals 1/3.
 			this.c_fJump = System.Math.Max(0.0f, (this.c_fJump - (3.0f * fTime)));
		}

		public float JumpExp
		{
			get
			{
				return this.c_fJump;
			}
		}
		public bool Dieing
		{
			get
			{
				return this.c_bDieing;
			}
			set
			{
				this.c_bDieing = value;
			}
		}
	}
}
