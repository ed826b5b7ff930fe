/*
 * Runs the play-level simulation over world outlines read from a level stream, dynamic objects,
 * force objects and save points. Each Update lets every dynamic object tick, applies each force to
 * every unfrozen object and moves it in move-and-retry steps, passing the manager to
 * CheckSolidCollision so the object can query it, for example through CircleCollision. Outlines
 * hold points, inset points and index data read in one pass. Dynamic objects keep current,
 * previous and saved copies of their motion, so a move can be undone and the world snapshotted
 * with Save and restored with Load.
 */
using System;
using System.IO;
using System.Collections;
using ZENVOBEX.Engine.Objects;
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CWorldManager
	{
		CWorldOutline[] c_pWorldOutlines;

		CWorldObject[] c_pWorldObjects;
		CDynamicObject[] c_pDynamicObjects;

		CObjectForce[] c_pForces;
        CObject[] c_pSaves;

		/// <summary>
		/// Reads a UInt16 outline count followed by that many outlines. The dynamic object array
		/// gets one empty slot, which SetDynamicObject must fill before Update. Forces start empty,
		/// and saves stay null until SetSaves is called.
		/// </summary>
		public CWorldManager( BinaryReader pReader )
		{
			this.c_pWorldObjects = new CWorldObject[0];
			this.c_pDynamicObjects = new CDynamicObject[1];
			this.c_pForces = new CObjectForce[0];

			int i;
			
			int nCount = pReader.ReadUInt16();
			this.c_pWorldOutlines = new CWorldOutline[nCount];

			for ( i = 0; i < nCount; ++i )
			{
				this.c_pWorldOutlines[i] = new CWorldOutline( pReader );
			}
		}

		/// <summary>
		/// This constructor leaves the outlines unset, so WorldOutlines and CircleCollision need
		/// the stream constructor.
		/// </summary>
		public CWorldManager( int WorldObjectCount, int DynamicObjectCount, int ForceCount )
		{
			this.c_pWorldObjects = new CWorldObject[WorldObjectCount];

			this.c_pDynamicObjects = new CDynamicObject[DynamicObjectCount];

			this.c_pForces = new CObjectForce[0];
		}

		/// <summary>
		/// The first pass ticks every object and clears its Bounce. The second pass skips frozen
		/// objects, so they still tick but neither gain force nor move.
		/// </summary>
		public void Update( float TimeDifference )
		{
			int i;

			for ( i = 0; i < this.c_pDynamicObjects.Length; ++i )
			{
				this.c_pDynamicObjects[i].Update( TimeDifference );
				this.c_pDynamicObjects[i].Bounce = 0.0f;
			}

			for ( i = 0; i < this.c_pDynamicObjects.Length; ++i )
			{
                if ( this.c_pDynamicObjects[i].Frozen == true ) continue;
                // Each force goes through its own ApplyForces call, so the spin decay in
                // ApplyForces runs once per force. With no forces, neither speed nor spin changes
                // here.
                for ( int j = 0; j < this.c_pForces.Length; ++j )
                {
                    Vector3 vForce = this.c_pForces[j].getForce(this.c_pDynamicObjects[i].LocationX, this.c_pDynamicObjects[i].LocationY);
                    this.c_pDynamicObjects[i].ApplyForces(TimeDifference, vForce);
                }


                // Each of the ten steps moves by the full TimeDifference, so an object can travel
                // up to ten times speed times TimeDifference in one Update: speed 5 with a step of
                // 0.01 gives 0.5.
                for (int j = 0; j < 10; ++j)
				{
					for ( int loop = 0; loop < 10; loop++ )
					{
						this.c_pDynamicObjects[i].Move( TimeDifference );

						// A collision-free move ends the retries. Otherwise the move is undone,
						// and Move depends only on speed, spin and Time, so a retry lands
						// elsewhere only if CheckSolidCollision changed them. After ten failed
						// tries the object stays at its previous location.
						if ( this.c_pDynamicObjects[i].CheckSolidCollision( this ) == false ) break;

						this.c_pDynamicObjects[i].ResetMove();
					}
				}
			}
		}

		/// <summary>
		/// There is no bounds check: pos must lie inside the array size set by the constructor.
		/// </summary>
		public void SetWorldObject( int pos, CWorldObject pObj )
		{
			this.c_pWorldObjects[pos] = pObj;
		}
		
		public void SetDynamicObject( int pos, CDynamicObject pObj  )
		{
			this.c_pDynamicObjects[pos] = pObj;
		}

        /// <summary>
        /// Stores the caller's array reference, so later changes to that array take effect in
        /// Update.
        /// </summary>
        public void SetForces(CObjectForce[] pForces)
        {
            this.c_pForces = pForces;
        }

        public void SetSaves(CObject[] pSaves)
        {
            this.c_pSaves = pSaves;
        }

        /// <summary>
        /// Sums every force at (x, y) into one vector and returns zero when there are no forces.
        /// </summary>
        public Vector3 GetForces( float x, float y )
		{
			Vector3 pCalculated = new Vector3( 0.0f, 0.0f, 0.0f );
			
			for ( int i = 0; i < this.c_pForces.Length; ++i )
			{
				Vector3 pTemp = this.c_pForces[i].getForce( x, y );
				pCalculated.Add( pTemp );
			}

			return pCalculated;
		}

        /// <summary>
        /// Returns the smallest distance from (x, y) to any save point, or 1000000 when the list is
        /// empty. SetSaves must have been called first.
        /// </summary>
        public float GetDistanceToSave(float x, float y)
        {
            float fDist = 1000000.0f;
            for (int i = 0; i < this.c_pSaves.Length; ++i)
            {
                float fCurrent = Vector3.GetDistance(this.c_pSaves[i].X, this.c_pSaves[i].Y, x, y);
                if (fCurrent < fDist) fDist = fCurrent;
            }
            return fDist;
        }

		public CObjectForce[] GetAllForces()
		{
			return this.c_pForces;
		}

		/// <summary>
		/// Snapshots every dynamic object, and Load restores them all, so each slot must be filled
		/// before either is called.
		/// </summary>
		public void Save()
		{
			for ( int i = 0; i < this.c_pDynamicObjects.Length; ++i )
			{
				this.c_pDynamicObjects[i].Save();
			}
		}

		public void Load()
		{
			for ( int i = 0; i < this.c_pDynamicObjects.Length; ++i )
			{
				this.c_pDynamicObjects[i].Load();
			}
		}

		public CWorldOutline[] WorldOutlines
		{
			get
			{
				return c_pWorldOutlines;
			}
		}

		/// <summary>
		/// Tests a circle against every outline, with the centre made relative to each outline's
		/// position. The first pass checks vertices inside the radius using the two edges meeting
		/// there. The second pass checks each edge, including the one from the last point back to
		/// the first. Only the edge pass stops once nMaxCollisions entries exist.
		/// </summary>
		public ArrayList CircleCollision( Vector3 vCenterPosition, float fRadius, int nMaxCollisions )
		{
			Vector3[] pPoints = null;
			ArrayList pCollisions = new ArrayList( nMaxCollisions );

			Vector3 vInner = new Vector3();

			Line pLine;
			Line pLine2;
			Line pLine3;

			Line pLeft;
			Line pRight;

			for ( int outlines = 0; outlines < this.c_pWorldOutlines.Length; ++outlines )
			{
				Vector3 pPosition = this.c_pWorldOutlines[outlines].Position;
				Vector3 pTempPosition = new Vector3( pPosition );

				vInner.x = vCenterPosition.x - pTempPosition.x;
				vInner.y = vCenterPosition.y - pTempPosition.y;
				vInner.z = 1.0f;

				pPoints = this.c_pWorldOutlines[outlines].Points;

				for ( int i = 0; i < pPoints.Length; ++i )
				{
					int j;

					Vector3 vOne = new Vector3( pPoints[i] );

					float col = 0.0f;
					col = Vector3.GetDistance( vOne, vInner ) < fRadius ? 1 : 0;

					if ( col != 0 )
					{
						// The neighbours wrap around, so vertex 0 uses the last point as its
						// previous one, and the last vertex uses point 0 as its next one.
						if ( i - 1 < 0 )
						{
							j = pPoints.Length - 1;
						}
						else
						{
							j = i - 1;
						}

						Vector3 vPrevious = new Vector3( pPoints[j] );

						if ( i + 1 >= pPoints.Length )
						{
							j = 0;
						}
						else
						{
							j = i + 1;
						}

						Vector3 vNext = new Vector3( pPoints[j] );

						pLeft = Line.CreateByOtT( vPrevious, vOne );
						pRight = Line.CreateByOtT( vOne, vNext );

						pLeft.LParapen();

						pLeft.Origin = new Vector3( vOne );

						pRight.LParapen();

						// A vertex counts only when the centre gives the required Side results for
						// both adjusted neighbour lines.
						if ( pLeft.Side( vInner ) == false && pRight.Side( vInner ) == true )
						{
							Vector3 vVerInner = vInner - vOne;
							vVerInner.LParapen();

							pCollisions.Add( new CWorldCollision( vVerInner, col, this.c_pWorldOutlines[outlines].Flag ) );
						}

						continue;
					}
				}

				for ( int i = 0; i < pPoints.Length; ++i )
				{
					int j;

					Vector3 p1 = new Vector3( pPoints[i] );

					if ( i + 1 < pPoints.Length ) j = i + 1;
					else j = 0;

					Vector3 p2 = new Vector3( pPoints[j] );

					pLine = Line.CreateByOtT( p1, p2 );

					float col = 0.0f;
					col = pLine.Distance( vInner );

					// Edges at a distance of exactly 0, or at fRadius or more, are skipped.
					if ( col > 0.0f && col < fRadius )
					{
						pLine2 = pLine;
						pLine2.LParapen();

						pLine3 = pLine2;
						pLine3.Origin = new Vector3( p2 );

						col = pLine.Distance( vInner );

						// pLine2 is the edge after LParapen, and pLine3 is that line moved to p2.
						// The centre must fall on the false side of the first and the true side of
						// the second.
						if ( pLine2.Side( vInner ) == false && pLine3.Side( vInner ) == true )
						{
							pCollisions.Add( new CWorldCollision( pLine.Normal, col, this.c_pWorldOutlines[outlines].Flag ) );

							if ( pCollisions.Count == nMaxCollisions ) return pCollisions;
						}
					}
				}
			}
			return pCollisions;
		}
	}

	/// <summary>
	/// One contact result: a normal, a distance and the flag byte of the outline that was hit.
	/// </summary>
	class CWorldCollision
	{
		public float Distance;
		public Vector3 Normal;
		public byte Flag;

		public CWorldCollision( Vector3 _Normal, float _Distance, byte _Flag )
		{
			this.Distance = _Distance;
			this.Normal = new Vector3( _Normal );
			this.Flag = _Flag;
		}
	}

	class CWorldOutline
	{
		Vector3 c_vPosition;

		Vector3[] c_pPoints;
		Vector3[] c_pInsetPoints;
		Vector3[] c_pConvex;

		float c_fCircum;

		byte c_iFlags;

		/// <summary>
		/// Stream layout: position x and y, a byte point count, then the points. Next comes a byte
		/// count whose times-three bytes are skipped, then a byte inset count with the inset
		/// points, then a byte count whose times-three bytes are indices into the inset points, and
		/// finally the flags byte. Each count is therefore limited to 255.
		/// </summary>
		public CWorldOutline( BinaryReader pReader )
		{
			this.c_vPosition.x = pReader.ReadSingle();
			this.c_vPosition.y = pReader.ReadSingle();

			int nCount;

			nCount = pReader.ReadByte();
			this.c_pPoints = new Vector3[nCount];

			for ( int i = 0; i < nCount; ++i )
			{
				this.c_pPoints[i] = new Vector3( pReader.ReadSingle(), pReader.ReadSingle(), 0.0f );
			}

			// Each point's z holds the length of the edge to the next point, wrapping from last to
			// first: for (0,0) then (3,4), both get z = 5.
			for ( int i = 0; i < nCount; ++i )
			{
				int j;
				if ( i + 1 < nCount ) j = i + 1;
				else j = 0;
				this.c_pPoints[i].z = ZENVOBEX.Engine.Math.Vector3.GetDistance( this.c_pPoints[j], this.c_pPoints[i] );
			}

			nCount = pReader.ReadByte() * 3;
			for ( int i = 0; i != nCount; i++ ) pReader.ReadByte();

			nCount = pReader.ReadByte();
			this.c_pInsetPoints = new Vector3[nCount];

			for ( int i = 0; i < nCount; ++i )
			{
				this.c_pInsetPoints[i] = new Vector3( pReader.ReadSingle(), pReader.ReadSingle(), 1.0f );
			}

			nCount = pReader.ReadByte() * 3;

			this.c_pConvex = new Vector3[nCount];

			for ( int i = 0; i < nCount; ++i )
			{
				// Each index byte must be smaller than the inset point count read just above.
				this.c_pConvex[i] = new Vector3( this.c_pInsetPoints[pReader.ReadByte()] );
			}

			this.c_iFlags = pReader.ReadByte();
		}

		public Vector3 Position
		{
			get
			{
				return this.c_vPosition;
			}
		}

		public Vector3[] Convexes
		{
			get
			{
				return this.c_pConvex;
			}
		}

		public int ConvexCount
		{
			get
			{
				return this.c_pConvex.Length;
			}
		}

		public Vector3[] Points
		{
			get
			{
				return this.c_pPoints;
			}
		}

		public int PointCount
		{
			get
			{
				return this.c_pPoints.Length;
			}
		}

		public float Circum
		{
			get
			{
				return this.c_fCircum;
			}
		}

		public byte Flag
		{
			get
			{
				return this.c_iFlags;
			}
		}

		/// <summary>
		/// The returned point's z is the edge length computed in the constructor, not a coordinate.
		/// </summary>
		public Vector3 GetPoint( int iNum )
		{
			return this.c_pPoints[iNum];
		}

		public Vector3 GetInsetPoint( int iNum )
		{
			return this.c_pInsetPoints[iNum];
		}
	}


	/// <summary>
	/// Holds an array of lines. The count constructor leaves every slot empty until SetLine fills
	/// it.
	/// </summary>
	class CWorldObject
	{
		Line[] c_pConvex;

		public CWorldObject( Line[] pLines )
		{
			this.c_pConvex = pLines;
		}

		public CWorldObject( int LineCount )
		{
			this.c_pConvex = new Line[LineCount];
		}

		public Line[] Lines
		{
			get
			{
				return this.c_pConvex;
			}
		}

		public void SetLine( int pos, Line pLine )
		{
			this.c_pConvex[pos] = pLine;
		}
	}

	/// <summary>
	/// Base for moving objects, with three copies of their state: current, last (which ResetMove
	/// restores) and saved (which Save and Load use). The constructor sets location z to 1 and
	/// leaves speed, rotation and spin at zero.
	/// </summary>
	abstract class CDynamicObject
	{
		protected Vector3 c_vSavedLocation;
		protected Vector3 c_vSavedSpeed;
		protected float c_fSavedRotation;
		protected float c_fSavedSpin;

		protected Vector3 c_vLastLocation;
		protected Vector3 c_vLocation;
		protected Vector3 c_vSpeed;
		protected float c_fLastRotation;
		protected float c_fRotation;
		protected float c_fSpin;
		protected float c_fBounce;
		protected bool  c_bFrozen;

		public CDynamicObject()
		{
			this.c_vLocation = new Vector3( 0.0f, 0.0f, 1.0f );
			this.c_vSpeed = new Vector3( 0.0f, 0.0f, 0.0f );
			this.c_fRotation = 0.0f;
			this.c_fSpin = 0.0f;
		}

		public abstract bool CheckSolidCollision( CWorldManager pParent );

		/// <summary>
		/// Adds Time times Acceleration to the speed and decays the spin by a factor of 1 - 0.5 *
		/// Time: spin 4 with Time 0.1 becomes 3.8.
		/// </summary>
		public virtual void ApplyForces( float Time, Vector3 Acceleration )
		{
			Vector3 vTempSpeed = Time * Acceleration;
			this.c_vSpeed.Add( vTempSpeed );

			this.c_fSpin = this.c_fSpin - this.c_fSpin * 0.5f * Time;
		}

		/// <summary>
		/// Records the last location and rotation first, so ResetMove can undo exactly this step,
		/// then advances both by speed and spin times Time.
		/// </summary>
		public void Move( float Time )
		{
			this.c_vLastLocation = new Vector3( this.c_vLocation );

			Vector3 vSpeed = this.c_vSpeed * Time;
			this.c_vLocation.Add( vSpeed );

			this.c_fLastRotation = this.c_fRotation;
			this.c_fRotation = this.c_fRotation + this.c_fSpin * Time;
		}

		public virtual void Update( float TimeDifference )
		{

		}

		/// <summary>
		/// Restores only location and rotation. Speed and spin keep any change made since the move.
		/// </summary>
		public void ResetMove()
		{
			this.c_vLocation = new Vector3( this.c_vLastLocation );
			this.c_fRotation = this.c_fLastRotation;
		}

		public void ForceLocation( Vector3 Position )
		{
			this.c_vLocation = new Vector3( Position );
		}
		
		/// <summary>
		/// Sets only x and y, so the z of the speed is kept.
		/// </summary>
		public void ForceSpeed( float x, float y )
		{
			this.c_vSpeed.x = x;
			this.c_vSpeed.y = y;
		}

		public void ForceRotation( float Rotation )
		{
			this.c_fRotation = Rotation;
		}

		public void IncreaseRotation( float Rotation )
		{
			this.c_fRotation = this.c_fRotation + Rotation;
		}

		public void ForceSpin( float Speed )
		{
			this.c_fSpin = Speed;
		}

		public void IncreaseSpin( float Speed )
		{
			this.c_fSpin = this.c_fSpin + Speed;
		}

		/// <summary>
		/// Captures location, speed, spin and rotation. Last location, Bounce and Frozen are not
		/// saved.
		/// </summary>
		public void Save()
		{
			this.c_vSavedLocation = new Vector3( this.c_vLocation );
			this.c_vSavedSpeed = new Vector3( this.c_vSpeed );
			this.c_fSavedSpin = this.c_fSpin;
			this.c_fSavedRotation = this.c_fRotation;
		}

		public void Load()
		{
			this.c_vLocation = new Vector3( this.c_vSavedLocation );
			this.c_vSpeed = new Vector3( this.c_vSavedSpeed );
			this.c_fSpin = this.c_fSavedSpin;
			this.c_fRotation = this.c_fSavedRotation;
		}

		public float LocationX
		{
			get
			{
				return this.c_vLocation.x;
			}
		}

		public float LocationY
		{
			get
			{
				return this.c_vLocation.y;
			}
		}

		public Vector3 Location
		{
			get
			{
				return this.c_vLocation;
			}
		}

		/// <summary>
		/// Returns the internal angle negated: an internal 0.5 reads as -0.5.
		/// </summary>
		public float Rotation
		{
			get
			{
				return -this.c_fRotation;
			}
		}

		public float Spin
		{
			get
			{
				return this.c_fSpin;
			}
		}

		public Vector3 Speed
		{
			get
			{
				return this.c_vSpeed;
			}
		}

		public bool Frozen
		{
			get
			{
				return this.c_bFrozen;
			}
			set
			{
				this.c_bFrozen = value;
			}
		}

		public float Bounce
		{
			get
			{
				return this.c_fBounce;
			}

			set
			{
				this.c_fBounce = value;
			}
		}
	}

	class CForce
	{
		int c_iType;

		public CForce()
		{
				
		}
	}
}
