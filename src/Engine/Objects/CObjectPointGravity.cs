/*
 * Level object that pushes along the line from its own position to the queried point, with an
 * optional linear falloff band. Force is the strength: a positive value points away from the
 * object and a negative one points toward it. Copying, stream reading, WriteToFile and the three
 * menu text bars all use the same field order: Force, FalloffStart, FalloffLength.
 */
using ZENVOBEX.Engine.Math;
using System.IO;

namespace ZENVOBEX.Engine.Objects
{
	sealed class CObjectPointGravity : CObjectForce
	{
		private float c_fForce;
		private float c_fFalloffStart, c_fFalloffLength;

		public CObjectPointGravity( CObjectPointGravity obj )
		{
			this.c_fX = obj.X;
			this.c_fY = obj.Y;

			this.c_fForce = obj.Force;
			this.c_fFalloffStart = obj.FalloffStart;
			this.c_fFalloffLength = obj.FalloffLength;
		}

		/// <summary>
		/// Reads X and Y, then Force, FalloffStart and FalloffLength, matching WriteToFile after
		/// the name string.
		/// </summary>
		public CObjectPointGravity( BinaryReader Reader )
		{
			this.c_fX = Reader.ReadSingle();
			this.c_fY = Reader.ReadSingle();

			this.c_fForce = Reader.ReadSingle();
			this.c_fFalloffStart = Reader.ReadSingle();
			this.c_fFalloffLength = Reader.ReadSingle();
		}

		public CObjectPointGravity()
		{
			
		}

		public override string Name
		{
			get
			{
				return "Point Gravity";
			}
		}

		public override void WriteToFile( BinaryWriter pWriter )
		{
			pWriter.Write( this.Name );

			pWriter.Write( this.c_fX );
			pWriter.Write( this.c_fY );

			pWriter.Write( this.c_fForce );
			pWriter.Write( this.c_fFalloffStart );
			pWriter.Write( this.c_fFalloffLength );
		}

		public float Force
		{
			get
			{
				return this.c_fForce;
			}
		}

		public float FalloffStart
		{
			get
			{
				return this.c_fFalloffStart;
			}
		}

		public float FalloffLength
		{
            get
            {
                return this.c_fFalloffLength;
            }
        }

		/// <summary>
		/// The direction runs from this object to (x, y) and is scaled to unit length, so the sign
		/// of Force alone decides between push and pull.
		/// </summary>
		public override Vector3 getForce( float x, float y )
		{
			Vector3 pDirection = new Vector3( x - this.c_fX, y - this.c_fY, 0.0f );
			
			// With a falloff the direction is also scaled to unit length once the distance is
			// known, so strength is Force inside the start and fades over the band.
			if ( this.c_fFalloffStart > 0.0f )
			{
				float fDistance = pDirection.Normal;
				pDirection.Normal = 1.0f;
				if ( fDistance < this.c_fFalloffStart ) return this.c_fForce * pDirection;
				// Beyond FalloffStart + FalloffLength there is no force at all.
				if ( fDistance > this.c_fFalloffStart + this.c_fFalloffLength ) return new Vector3( 0.0f, 0.0f, 0.0f );
				// The strength falls linearly across the band: with start 10, length 20 and
				// distance 20, it is (1 - 10/20) * Force = 0.5 * Force, and at distance 30 it
				// reaches 0.
				float fForce = ( 1.0f - ( fDistance - this.c_fFalloffStart ) / this.c_fFalloffLength ) * this.c_fForce;
				return fForce * pDirection;
			}
			else
			{
				// With FalloffStart zero or negative, the full Force applies at any distance.
				pDirection.Normal = 1.0f;
				return this.c_fForce * pDirection;
			}
		}

		public override void getMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			System.Globalization.NumberFormatInfo nf = null;
			nf = new System.Globalization.NumberFormatInfo();
			nf.CurrencyDecimalSeparator = ",";

			pMenu.Clear();
			pMenu.AddItem( new JMenu.CMenuTextbar( "Force", this.c_fForce.ToString( nf ) ) );
			pMenu.AddItem( new JMenu.CMenuTextbar( "Falloff start", this.c_fFalloffStart.ToString( nf ) ) );
			pMenu.AddItem( new JMenu.CMenuTextbar( "Falloff length", this.c_fFalloffLength.ToString( nf ) ) );

			pMenu.Reval();
		}

		public override void setMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			// Indices 0, 1 and 2 match the order in which getMenu adds the bars.
			this.c_fForce = ReadTextbar( pMenu, 0, this.c_fForce );
			this.c_fFalloffStart = ReadTextbar( pMenu, 1, this.c_fFalloffStart );
			this.c_fFalloffLength = ReadTextbar( pMenu, 2, this.c_fFalloffLength );
		}

		public override CObject Duplicate()
		{
			return new CObjectPointGravity( this );
		}
	}
}
