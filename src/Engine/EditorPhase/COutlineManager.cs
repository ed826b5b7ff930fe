/*
 * Keeps the editor's outlines in one list and works on them as a group: hit-testing a click to
 * select a point or an outline, rebuilding outlines flagged for update, saving and loading them,
 * and drawing them. Drawing streams triangles through one dynamic vertex mesh. Render locks it,
 * AddTriangle fills it three vertices at a time and calls Flush whenever a batch is full, and a
 * last Flush draws the remainder and leaves the mesh unlocked. Outline points are stored relative
 * to the outline's X and Y, so selection subtracts that offset and drawing adds it.
 */
using System;
using System.Collections;		// for ArrayList().
using System.IO;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;


namespace ZENVOBEX.Engine.EditorPhase
{	
	class COutlineManager : CResource
	{
		/// <param name="iBuffersize">Vertices in the render mesh</param>
		/// <param name="iBatchsize">Triangles drawn at once, three vertices each, within the mesh</param>
		public COutlineManager(CResourceGroup pParent, int iBuffersize, int iBatchsize) : base(pParent)
		{
			this.c_iBuffersize = iBuffersize;
			this.c_iBatchsize = iBatchsize;
			this.c_pOutlines = new ArrayList();
			// The mesh holds iBuffersize vertices, while AddTriangle writes up to 3 * iBatchsize
			// vertices between locks, so iBuffersize must be at least three times iBatchsize (a
			// batch of 100 triangles needs 300).
			this.c_pRendermesh = new CMesh(pParent, (uint)iBuffersize * PositionColorTexture.Size, D3D9.D3DUSAGE_DYNAMIC | D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_DEFAULT);
		}

		#region Manage outlines

		/// <summary>
		/// The first selected outline, or null.
		/// </summary>
		public COutline Selected
		{
			get
			{
				// Scans in list order. Several outlines can be selected at once, because
				// SelectAtPoint sets IsSelected without clearing other outlines.
				for(int i=0;i<this.c_pOutlines.Count;i++)
					if(((COutline)this.c_pOutlines[i]).IsSelected)
						return (COutline)this.c_pOutlines[i];
				return null;
			}
		}

		public void AddOutline(COutline pOutline)
		{
			this.c_pOutlines.Add(pOutline);
		}

		public COutline AddOutline(float x, float y, CPoint pPointA, CPoint pPointB)
		{
			COutline pOutline = null;
			// Builds the outline from a position and two points, appends it, and returns it to the
			// caller.
			pOutline = new COutline(x,y,pPointA,pPointB);
			this.c_pOutlines.Add(pOutline);

			return pOutline;
		}

		/// <summary>
		/// Hit-tests in two passes and returns the first hit, so the points of every outline take
		/// priority over any outline's triangles. The click is moved into each outline's local
		/// space by subtracting the outline's X and Y.
		/// </summary>
		public COutlineObject SelectAtPoint(float x, float y, float fRadius)
		{
			COutline pOutline = null;
			CPoint pPoint = null;
			int iPoint;
			for(int iOutline=0;iOutline<this.c_pOutlines.Count;iOutline++)
			{
				pOutline = (COutline)this.c_pOutlines[iOutline];
				Vector3 vLocal = new Vector3(x - pOutline.X, y - pOutline.Y, 0.0f);
				// A radius of zero or less skips point picking, so only whole outlines can be hit.
				if(fRadius>0.0f)
					for(iPoint=0;iPoint<pOutline.Count;iPoint++)
					{
						pPoint = (CPoint)pOutline.GetPoint(iPoint);
						// Example: an outline at (10, 10) clicked at (12, 10) gives local (2, 0);
						// a point at (2, 0.5) is 0.5 away and is picked with a radius of 1.
						if(Vector3.GetDistance(pPoint.X, pPoint.Y, vLocal)<fRadius)
						{
							// Flags the outline so that the next manager Realise call rebuilds it.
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
				// Walks the triangle list three indices at a time, with each triple forming one
				// triangle in local coordinates.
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
										
					// The click counts as inside only when Side returns true for all three edges
					// AB, BC and CA.
					if(lineAB.Side(vLocal) && lineBC.Side(vLocal) && lineCA.Side(vLocal))
					{
						pOutline.IsSelected=true;
						return pOutline;
					}
				}
			}
			// Neither a point nor a triangle was hit.
			return null;
		}

		public void RemoveOutline(COutline pOutline)
		{
			// Removes the first matching reference and does nothing if the outline is not in the
			// list.
			this.c_pOutlines.Remove(pOutline);
		}
		
		#endregion
		
		#region Realisation

		/// <summary>
		/// Rebuilds only the outlines flagged NeedUpdate, for example by point selection;
		/// RealiseAll ignores the flag.
		/// </summary>
		public void Realise()
		{
			COutline pOutline = null;
			for(int i=0;i<this.c_pOutlines.Count;i++)
			{
				pOutline = (COutline)this.c_pOutlines[i];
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

		#region Rendering

		/// <summary>
		/// Draws every outline in level coordinates: its triangles (red when deadly), its inset
		/// darker over them, and its points; the selected outline is drawn yellow.
		/// </summary>
		public unsafe void Render(float fPointSize)
		{
			RGBA vGround = PositionColorTexture.Colour(60, 160, 60, 255);
			RGBA vDeadly = PositionColorTexture.Colour(200, 40, 40, 255);
			RGBA vSelected = PositionColorTexture.Colour(230, 210, 40, 255);
			// Black at alpha 90, so the inset darkens the triangle colour drawn beneath it instead
			// of replacing it.
			RGBA vInset = PositionColorTexture.Colour(0, 0, 0, 90);
			RGBA vPoint = PositionColorTexture.Colour(255, 255, 255, 255);

			CDirect3d.Instance.SetWorld(0.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f);
			// Clears any texture left on stage 0 by other drawing, such as the cursor's.
			CDirect3d.Instance.Device->SetTexture(0, null);
			this.c_pRendermesh.SetBuffer(PositionColorTexture.Size);
			// Resets the batch before locking, because AddTriangle writes through c_pBatch until
			// Flush unlocks the mesh.
			this.c_iBatchCount = 0;
			this.c_pBatch = (PositionColorTexture*)this.c_pRendermesh.Lock();

			for(int i=0;i<this.c_pOutlines.Count;i++)
			{
				COutline pOutline = (COutline)this.c_pOutlines[i];
				// Selection overrides Flag, so a selected deadly outline (Flag 2) is drawn yellow,
				// not red.
				RGBA vColour = pOutline.IsSelected ? vSelected : (pOutline.Flag == 2 ? vDeadly : vGround);
				int iPoint;
				for(iPoint=0;iPoint+2<pOutline.TriCount;iPoint+=3)
					this.AddTriangle(pOutline, pOutline.GetTriPoint(iPoint), pOutline.GetTriPoint(iPoint + 1), pOutline.GetTriPoint(iPoint + 2), vColour);
				// Inset triangles use the same TriCount and are added after the outline's own
				// triangles, so they are drawn on top.
				for(iPoint=0;iPoint+2<pOutline.TriCount;iPoint+=3)
					this.AddTriangle(pOutline, pOutline.GetInsetTriPoint(iPoint), pOutline.GetInsetTriPoint(iPoint + 1), pOutline.GetInsetTriPoint(iPoint + 2), vInset);
				for(iPoint=0;iPoint<pOutline.Count;iPoint++)
				{
					CPoint pPoint = pOutline.GetPoint(iPoint);
					// Each point becomes a square of half-width fPointSize made of two triangles;
					// with fPointSize 0.5, a point at (5, 5) covers (4.5, 4.5) to (5.5, 5.5).
					CPoint pA = new CPoint(pPoint.X - fPointSize, pPoint.Y - fPointSize);
					CPoint pB = new CPoint(pPoint.X + fPointSize, pPoint.Y + fPointSize);
					this.AddTriangle(pOutline, pA, new CPoint(pA.X, pB.Y), pB, vPoint);
					this.AddTriangle(pOutline, pA, pB, new CPoint(pB.X, pA.Y), vPoint);
				}
			}
			// Draws whatever is left and leaves the mesh unlocked; if the last triangle had just
			// filled a batch, nothing remains and only the unlock happens.
			this.Flush(false);
		}

		/// <summary>
		/// Adds a triangle of an outline's local points to the batch, drawing the batch when it
		/// is full.
		/// </summary>
		private unsafe void AddTriangle(COutline pOutline, CPoint pA, CPoint pB, CPoint pC, RGBA vColour)
		{
			// Shifts local points by the outline's X and Y into level coordinates.
			this.c_pBatch[0] = new PositionColorTexture(pOutline.X + pA.X, pOutline.Y + pA.Y, 0.0f, vColour, 0.0f, 0.0f);
			this.c_pBatch[1] = new PositionColorTexture(pOutline.X + pB.X, pOutline.Y + pB.Y, 0.0f, vColour, 0.0f, 0.0f);
			this.c_pBatch[2] = new PositionColorTexture(pOutline.X + pC.X, pOutline.Y + pC.Y, 0.0f, vColour, 0.0f, 0.0f);
			this.c_pBatch += 3;
			// When the count reaches c_iBatchsize, the batch is drawn and the mesh relocked, so
			// writing restarts for the next batch.
			if(++this.c_iBatchCount == this.c_iBatchsize)
				this.Flush(true);
		}

		/// <summary>
		/// Always unlocks, so it must follow a Lock. It draws only if triangles were added since
		/// the last flush, and relocks only when bMore asks for more writes.
		/// </summary>
		private unsafe void Flush(bool bMore)
		{
			this.c_pRendermesh.Unlock();
			if(this.c_iBatchCount > 0)
				this.c_pRendermesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, (uint)this.c_iBatchCount);
			this.c_iBatchCount = 0;
			if(bMore)
				this.c_pBatch = (PositionColorTexture*)this.c_pRendermesh.Lock();
		}

		#endregion

		#region File Input&Output
		public void ReadFromFile(BinaryReader pReader)
		{
			// The count is a 16-bit value, and outlines are appended to any already in the list,
			// which is not cleared first.
			int iCount = pReader.ReadUInt16();
			for(int i=0;i<iCount;i++)
				this.c_pOutlines.Add(new COutline(pReader));
		}
		
		public void WriteToFile(BinaryWriter pWriter)
		{
			// The count is written as a ushort to match ReadFromFile, which limits a file to 65535
			// outlines; each outline then writes itself in list order.
			pWriter.Write((ushort)this.c_pOutlines.Count);
			for(int i=0;i<this.c_pOutlines.Count;i++)
				((COutline)this.c_pOutlines[i]).WriteToFile(pWriter);
			pWriter.Flush();
		}
		#endregion

		#region Internal
		/// <summary>
		/// Dynamic, write-only mesh in the default pool, refilled on every Render.
		/// </summary>
		private CMesh c_pRendermesh;
		private ArrayList c_pOutlines;
		private int c_iBuffersize;
		private int c_iBatchsize;
		/// <summary>
		/// Next vertex to write, valid only between a Lock and the following Flush.
		/// </summary>
		private unsafe PositionColorTexture* c_pBatch;
		/// <summary>
		/// Triangles written since the last Flush.
		/// </summary>
		private int c_iBatchCount;
		#endregion
	}
}
