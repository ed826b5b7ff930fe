using System;
using System.Collections;		// for ArrayList().
using System.IO;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Math;


namespace ZENVOBEX.Engine.EditorPhase
{	
	/// <summary>
	/// Keeps the editor's outlines and handles picking, realisation and binary save/load.
	/// </summary>
	class COutlineManager : CResource
	{
		#region Manage outlines

		public void AddOutline(COutline pOutline)
		{
			this.c_pOutlines.Add(pOutline);
		}

		public COutline AddOutline(float x, float y, CPoint pPointA, CPoint pPointB)
		{
			COutline pOutline = null;
			pOutline = new COutline(x,y,pPointA,pPointB);
			this.c_pOutlines.Add(pOutline);

			return pOutline;
		}

		public COutlineObject SelectAtPoint(float x, float y, float fRadius)
		{
			COutline pOutline = null;
			CPoint pPoint = null;
			int iPoint;
			for(int iOutline=0;iOutline<this.c_pOutlines.Count;iOutline++)
			{
				pOutline = (COutline)this.c_pOutlines[iOutline];
				// Pick position is made relative to the outline origin, since points and triangles
				// are stored in local coordinates.
				Vector3 vLocal = new Vector3(x - pOutline.X, y - pOutline.Y, 0.0f);
				// Points win over areas: all outlines are tried for a point within fRadius before
				// any triangle test; a radius of zero or less skips the point pass.
				if(fRadius>0.0f)
					for(iPoint=0;iPoint<pOutline.Count;iPoint++)
					{
						pPoint = (CPoint)pOutline.GetPoint(iPoint);
						if(Vector3.GetDistance(pPoint.X, pPoint.Y, vLocal)<fRadius)
						{
							pOutline.NeedUpdate=true;
							pOutline.IsSelected=true;
							return pPoint;
						}
					}
			}
			for(int iOutline=0;iOutline<this.c_pOutlines.Count;iOutline++)
			{
				pOutline = (COutline)this.c_pOutlines[iOutline];
				Vector3 vLocal = new Vector3(x - pOutline.X, y - pOutline.Y, 0.0f);
				// Triangles are stored as consecutive triples of points.
				for(iPoint=0;iPoint<pOutline.TriCount;iPoint+=3)
				{
					pPoint = (CPoint)pOutline.GetTriPoint(iPoint);
					Vector3 vA = new Vector3(pPoint.X, pPoint.Y, 0.0f);
					pPoint = (CPoint)pOutline.GetTriPoint(iPoint + 1);
					Vector3 vB = new Vector3(pPoint.X, pPoint.Y, 0.0f);
					pPoint = (CPoint)pOutline.GetTriPoint(iPoint + 2);
					Vector3 vC = new Vector3(pPoint.X, pPoint.Y, 0.0f);
					Line lineAB= Line.CreateByOtT(vA,vB);
					Line lineBC= Line.CreateByOtT(vB,vC);
					Line lineCA= Line.CreateByOtT(vC,vA);
										
					// Inside only when the point lies on the same tested side of all three edges,
					// so triangle winding must match what Side expects.
					if(lineAB.Side(vLocal) && lineBC.Side(vLocal) && lineCA.Side(vLocal))
					{
						pOutline.IsSelected=true;
						return pOutline;
					}
				}
			}
			return null;
		}

		public void RemoveOutline(COutline pOutline)
		{
			this.c_pOutlines.Remove(pOutline);
		}
		
		#endregion
		
		#region Realisation

		public void Realise()
		{
			COutline pOutline = null;
			for(int i=0;i<this.c_pOutlines.Count;i++)
			{
				pOutline = (COutline)this.c_pOutlines[i];
				// Only outlines flagged as changed are rebuilt.
				if(pOutline.NeedUpdate) pOutline.Realise();
			}
		}
		
		/// <summary>
		/// Forces realisation no matter what.
		/// </summary>
		public void RealiseAll()
		{
			for(int i=0;i<this.c_pOutlines.Count;i++)
				((COutline)this.c_pOutlines[i]).Realise();
		}

		#endregion

		#region Conversion, File and OpenGL
		
		public void DeselectAll()
		{
			for(int i=0;i<this.c_pOutlines.Count;i++)
			{
				((COutline)this.c_pOutlines[i]).IsSelected = false;
			}
		}
		#endregion

		#region File Input&Output
		public void ReadFromFile(BinaryReader pReader)
		{
			// Count is a 16-bit value, matching WriteToFile; more than 65535 outlines would wrap
			// on save.
			int iCount = pReader.ReadUInt16();
			for(int i=0;i<iCount;i++)
				this.c_pOutlines.Add(new COutline(pReader));
		}
		
		public void WriteToFile(BinaryWriter pWriter)
		{
			pWriter.Write((ushort)this.c_pOutlines.Count);
			for(int i=0;i<this.c_pOutlines.Count;i++)
				((COutline)this.c_pOutlines[i]).WriteToFile(pWriter);
			pWriter.Flush();
		}
		#endregion

		#region Internal
		private CMesh c_pRendermesh;
		private ArrayList c_pOutlines;
		private int c_iBuffersize;
		private int c_iBatchsize;
		#endregion
	}
}
