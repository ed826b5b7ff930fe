/*
 * Holds an editor outline: a polygon of points placed relative to the outline's position, its
 * triangulation, and a ring of inset points with its own triangulation. Points come and go through
 * AddPoint and RemovePoint, Center moves the position to the points' average, and Realise fixes
 * the winding, triangulates the polygon and then builds and triangulates the inset ring. The
 * triangle lists hold the same CPoint objects as the point lists. That sharing is what lets
 * WriteToFile store each corner as a byte index and the reading constructor rebuild it.
 */
using System;
using System.IO;
using System.Collections;
using ZENVOBEX.Engine.Math;

using WinForms = System.Windows.Forms;

namespace ZENVOBEX.Engine.EditorPhase
{
	// an outline used by worlds to represent level boundaries
	class COutline : COutlineObject
	{
		private ArrayList c_pPoints; // the points that make up the outline
		private ArrayList c_pInsetPoints; // the points that are incresed or deceased with width of an outline
		/// <summary>
		/// Three entries per triangle, each one of the objects in c_pPoints and not a copy.
		/// </summary>
		private ArrayList c_pTriangles; // the triangles that make up the mesh
		private ArrayList c_pInsetTriangles; // the triangles of the inset points
		private bool c_bSelected; // the outline is selected?
		/// <summary>
		/// Set by the point constructors and by Realise, and cleared only when Realise triangulates
		/// the inset ring; the reading constructor leaves it false.
		/// </summary>
		private bool c_bNeedUpdate; //inset triangles need to be updated 
		private byte c_iFlag; //outline flag
		/// <summary>
		/// Reads the layout WriteToFile writes: position, a byte point count with X and Y floats, a
		/// byte triangle count with three byte indexes each, the same again for the inset ring,
		/// then the flag.
		/// </summary>
		public COutline(BinaryReader pReader)
		{
			int iSize;
			float x;
			float y;
			int i, j;

			//Read the outline position
			c_fX = pReader.ReadSingle();
			c_fY = pReader.ReadSingle();
				
			iSize = pReader.ReadByte();//Read the number of points
			c_pPoints = new ArrayList(iSize);
			for (i = 0; i < iSize; i++)
			{
				
				x = pReader.ReadSingle();
				y = pReader.ReadSingle();
				c_pPoints.Add(new CPoint(x, y));

			}

			// The stored count is of triangles, so it is tripled to give the number of corner
			// indexes; each index picks an existing point, so the list shares those objects.
			iSize = pReader.ReadByte() * 3;
			c_pTriangles = new ArrayList(iSize);
			for (i = 0; i < iSize; i++)
			{
				j = pReader.ReadByte();

				c_pTriangles.Add(c_pPoints[j]);
			}


			iSize = pReader.ReadByte();//Read the number of points
			c_pInsetPoints = new ArrayList(iSize);
			for (i = 0; i < iSize; i++)
			{
				
				x = pReader.ReadSingle();
				y = pReader.ReadSingle();
				c_pInsetPoints.Add(new CPoint(x, y));

			}

			iSize = pReader.ReadByte() * 3;
			c_pInsetTriangles = new ArrayList(iSize);
			for (i = 0; i < iSize; i++)
			{
				j = pReader.ReadByte();

				c_pInsetTriangles.Add(c_pInsetPoints[j]);
			}

			c_iFlag = pReader.ReadByte();
			
		}

		/// <summary>
		/// Starts an outline while it is drawn; the triangle and inset lists stay null until
		/// Realise runs, and WriteToFile needs them.
		/// </summary>
		public COutline(float x, float y, CPoint Point1)
		{
			c_pPoints = new ArrayList();
			c_bNeedUpdate = true;

			c_fX = x;
			c_fY = y;

			c_pPoints.Add(Point1);
		}

		
		public COutline(float x, float y, CPoint Point1, CPoint Point2)
		{
			c_pPoints = new ArrayList();
			c_bNeedUpdate = true;

			c_fX = x;
			c_fY = y;

			c_pPoints.Add(Point1);
			c_pPoints.Add(Point2);

			
		}

		/// <summary>
		/// Counts and indexes go out as single bytes, matching what the reading constructor reads.
		/// </summary>
		public void WriteToFile(BinaryWriter pWriter)
		{
			CPoint pOutPoint = null;
			pWriter.Write(c_fX);
			pWriter.Write(c_fY);
		
				int i;

				//Write outline data
				pWriter.Write((byte)c_pPoints.Count);
			for (i = 0; i < c_pPoints.Count; i++)
			{
				pOutPoint = GetPoint(i);
				pWriter.Write(pOutPoint.X);
				pWriter.Write(pOutPoint.Y);
			}

			pWriter.Write((byte)(c_pTriangles.Count / 3));
			for (i = 0; i < c_pTriangles.Count; i++)
			{
				// IndexOf finds each corner because the triangle list holds the very objects of
				// the point list.
				pWriter.Write((byte)c_pPoints.IndexOf(c_pTriangles[i]));
			}

			pWriter.Write((byte)c_pInsetPoints.Count);
			for (i = 0; i < c_pInsetPoints.Count; i++)
			{
				pOutPoint = GetInsetPoint(i);
				pWriter.Write(pOutPoint.X);
				pWriter.Write(pOutPoint.Y);
			}

			pWriter.Write((byte)(c_pInsetTriangles.Count / 3));
			for (i = 0; i < c_pInsetTriangles.Count; i++)
			{
				pWriter.Write((byte)c_pInsetPoints.IndexOf(c_pInsetTriangles[i]));
			}

			pWriter.Write(c_iFlag);
		}
		public void AddPoint(CPoint Point)
		{
		     c_pPoints.Add(Point);
		}

		public void RemovePoint(CPoint Point)
		{
		     c_pPoints.Remove(Point);
		}
		

		/// <summary>
		/// Example: points (0,0), (4,0), (4,4), (0,4) average (2,2). The position moves by (2,2)
		/// and the points become (-2,-2) to (2,2). An empty outline is left as it is.
		/// </summary>
		public void Center()
		{
		     CPoint pPoint = null;
		
			if (c_pPoints.Count == 0) 
			{ 
				return;
			}
		     
			float AX = 0f, AY = 0f;
			for (int i = 0; i < c_pPoints.Count; i++)
			{
				pPoint = (CPoint)c_pPoints[i];

				AX += pPoint.X;
				AY += pPoint.Y;
			}

			AX = AX / c_pPoints.Count;
			AY = AY / c_pPoints.Count;

			// Adding the average to the position and taking it from every point leaves each
			// point's world place unchanged.
			c_fX += AX;
			c_fY += AY;

			for (int i = 0; i < c_pPoints.Count; i++)
			{
				pPoint = (CPoint)c_pPoints[i];
				pPoint.X -= AX;
				pPoint.Y -= AY;
			}
		}

		///<summary>
		///Realises the point angles to make a polygon
		///Also creates inset trianges needed for outlines to work
		///</summary>
		public void Realise()
		{
			CPoint pPoint1 = null;
			CPoint pPoint2 = null;
			float  fRotation;
			int j;
			
		     // Needs at least two points; the edge from point 0 to point 1 seeds the turning sum.
		     pPoint2 = (CPoint)c_pPoints[0];
			 pPoint1 = (CPoint)c_pPoints[1];

			Vector3 Angle = Vector3.GetNormal(pPoint2.X, pPoint2.Y, pPoint1.X, pPoint1.Y);
			ZENVOBEX.Engine.Math.Vector3 pVector = Angle;
			

			//Go thru points and set them

			j = 2;

			fRotation = 0f;

			c_pTriangles = new ArrayList();

			c_bNeedUpdate = true;

			// Each pass adds the turn from one edge to the next, with j wrapping to 0, so after
			// Count passes fRotation holds the total turning of the closed loop.
			for (int i = 0; i < c_pPoints.Count; i++)
			{
				if (j == c_pPoints.Count) { j = 0; }
				pPoint2 = pPoint1;
				pPoint1 = (CPoint)c_pPoints[j];

				Angle = Vector3.GetNormal(pPoint2.X, pPoint2.Y, pPoint1.X, pPoint1.Y);
				ZENVOBEX.Engine.Math.Vector3 pVector2 = Angle;

				
				fRotation += Vector3.Angle(pVector, pVector2);
				
				pVector = pVector2;

				j++;
			}

			// A negative total marks the clockwise winding, reversed so Triangulate gets the
			// points in one winding.
			if (fRotation < 0f) 
			{
				c_pPoints.Reverse(); //Is clockwise
			}


			int k;
			//Now triangulate the polygon
			if (!Triangulate(c_pTriangles, c_pPoints))
			{
				return;
			}
	
			//Now calculate inset, only from here if it can be reduced into triangles

			c_pInsetPoints = new ArrayList();
			c_pInsetTriangles = new ArrayList();
			
			//Now work out the angle per point
				
			pPoint2 = (CPoint)c_pPoints[c_pPoints.Count - 1];
			pPoint1 = (CPoint)c_pPoints[0];
			
			Angle = Vector3.GetNormal(pPoint2.X, pPoint2.Y, pPoint1.X, pPoint1.Y);
			ZENVOBEX.Engine.Math.Vector3 pVector3 = Angle;


			k = 1;
			for (j = 0; j < c_pPoints.Count; j++)
			{
				if (k == c_pPoints.Count) { k = 0; }
				pPoint2 = pPoint1;
				pPoint1 = (CPoint)c_pPoints[k];
				
				Angle = Vector3.GetNormal(pPoint2.X, pPoint2.Y, pPoint1.X, pPoint1.Y);
				ZENVOBEX.Engine.Math.Vector3 pVector2 = Angle;


				// Half the turn at this corner; the offset is the outgoing direction turned by
				// that half angle less a right angle, which points along the corner's bisector,
				// scaled by 0.25.
				fRotation = 0.5f * Vector3.Angle(pVector3, pVector2);

				ZENVOBEX.Engine.Math.Matrix3 m = Matrix3.CreateRotation(fRotation - (float)System.Math.PI / 2.0f);
				Vector3 pAngle = pVector2 * m;
				Angle = pAngle * 0.25f;

				ZENVOBEX.Engine.Math.Vector3 pInset = Angle;

				// Dividing by the cosine of the half angle keeps both neighbouring inset edges at
				// the same offset: with no turn the factor is 1, with a half angle of π/4 it is
				// about 1.41.
				float fDistance = 1f / (float)System.Math.Cos(fRotation);
				c_pInsetPoints.Add(new CPoint(pPoint2.X + pInset.x * fDistance, pPoint2.Y + pInset.y * fDistance));

				pVector3 = pVector2;
				k++;
			}
				
			if (Triangulate(c_pInsetTriangles, c_pInsetPoints))
			{
				c_bNeedUpdate = false;
			}

		}
		///<summary>
		///Triangulates the supplied polygon
		///</summary>
		public bool Triangulate(ArrayList Outline, ArrayList Poly)
		{

			int c = 0;
			int j, k;
			CPoint p1 = null;
			CPoint p2 = null;
			CPoint p3 = null;
			CPoint p4 = null;

			Poly = (ArrayList)Poly.Clone(); //Clone the polygon so it isn't modified

			ZENVOBEX.Engine.Math.Vector3 Angle;
			var pVector1 = new ZENVOBEX.Engine.Math.Vector3();
			var pVector2 = new ZENVOBEX.Engine.Math.Vector3();
			int i = 0;
			while (Poly.Count > 2)
			{
				j = i + 1; if (j == Poly.Count) { j = 0; }
				p1 = (CPoint)Poly[i];
				p2 = (CPoint)Poly[j];
	
				Angle = Vector3.GetNormal(p1.X, p1.Y, p2.X, p2.Y);
				pVector1 = Angle;

				if (Poly.Count == 0) { break; }
				k = j + 1;  if (k == Poly.Count) { k = 0; }

				p3 = (CPoint)Poly[k];
			
				Angle = Vector3.GetNormal(p1.X, p1.Y, p3.X, p3.Y);
				pVector2 = Angle;
	
				float fRotation = Vector3.Angle(pVector1, pVector2);

				// A turn that is not positive rejects the ear without the containment check.
				bool bCont = (fRotation > 0f) ? true : false;
				
				for (int c2 = 0; c2 < Poly.Count && bCont; c2++)
				{
					p4 = (CPoint)Poly[c2];
					if (p4 == p1 || p4 == p2 || p4 == p3) { continue; }

					
					ZENVOBEX.Engine.Math.Vector3 v1 = new Vector3(p1.X, p1.Y, 0);

					ZENVOBEX.Engine.Math.Vector3 v2 = new Vector3(p2.X, p2.Y, 0);

					ZENVOBEX.Engine.Math.Vector3 v3 = new Vector3(p3.X, p3.Y, 0);

					ZENVOBEX.Engine.Math.Vector3 v4 = new Vector3(p4.X, p4.Y, 0);

					ZENVOBEX.Engine.Math.Line l1 = ZENVOBEX.Engine.Math.Line.CreateByOtT(v1, v2);
					ZENVOBEX.Engine.Math.Line l2 = ZENVOBEX.Engine.Math.Line.CreateByOtT(v2, v3);
					ZENVOBEX.Engine.Math.Line l3 = ZENVOBEX.Engine.Math.Line.CreateByOtT(v3, v1);

					// A point only stops the ear when Side holds for all three edges, which places
					// it inside the triangle.
					if (!l1.Side(v4)) { continue; }
					if (!l2.Side(v4)) { continue; }
					if (!l3.Side(v4)) { continue; }

					bCont = false;
				}

				// After a cut the search resumes at p3 and the miss counter resets; after a miss
				// it moves on to p2.
				if (bCont) //Yes, so create polygon
				{
					Poly.Remove(p2);
					i = Poly.IndexOf(p1);
					Outline.Add(p1);	
					Outline.Add(p2);
					Outline.Add(p3);
					i = Poly.IndexOf(p3);
					c = 0;
				} else {
					i = Poly.IndexOf(p2);
					c++;
				}
				
				// More misses in a row than points left means a whole lap found no ear, so false
				// is returned and Outline keeps what was added.
				if (c > Poly.Count) 
				{
					return false;
				}
			}
			return true;
		}

		public int Count
		{
			get
			{
			     int Count = c_pPoints.Count;
			     return Count;
			}
		}

		/// <summary>
		/// Counts entries in the inset triangle list, three per triangle, and 0 before that list
		/// exists.
		/// </summary>
		public int TriCount
		{
			get
			{
				int Count;
				if (c_pInsetTriangles != null) 
				{
					Count = c_pInsetTriangles.Count;
				} else Count = 0;
				return Count;
			}
		}
		
		public bool NeedUpdate
		{
		     get
			{
			    bool Update = c_bNeedUpdate;
			    return Update;
			}
			set
			{
				c_bNeedUpdate = value;
			}
		}
		
		/// <summary>
		/// Indexes past the end wrap round; with 4 points, index 5 gives point 1.
		/// </summary>
		public CPoint GetPoint(int iIndex)
		{
			while (iIndex >= c_pPoints.Count) { iIndex = iIndex - c_pPoints.Count; };
			object pPoint = c_pPoints[iIndex];
	
			return (CPoint)pPoint; 
		}

		public CPoint GetInsetPoint(int iIndex)
		{
			while (iIndex >= c_pInsetPoints.Count) { iIndex = iIndex - c_pInsetPoints.Count; };
			object pPoint = c_pInsetPoints[iIndex];
	
			return (CPoint)pPoint; 
		}
		
		/// <summary>
		/// Reads the triangle list directly, three entries per triangle, with no wrapping.
		/// </summary>
		public CPoint GetTriPoint(int iIndex)
		{
			object pPoint = c_pTriangles[iIndex];
		
			return (CPoint)pPoint;
		}

		public CPoint GetInsetTriPoint(int iIndex)
		{
			object pPoint = c_pInsetTriangles[iIndex];
		
			return (CPoint)pPoint;
		}

		public byte Flag
		{
			get
			{
				byte iFlag = c_iFlag;
				return iFlag;
			}

			set{
				c_iFlag = value;
			}
		}

		public bool IsSelected
		{
			get 
			{
				bool bValue = c_bSelected;
	
				return bValue;
			}

			set
			{
				c_bSelected = value;
			}
		}
	}

	class CPoint : COutlineObject
	{
		public CPoint(float fX, float fY)
		{
			c_fX = fX;
			c_fY = fY;
		}

	}
}
