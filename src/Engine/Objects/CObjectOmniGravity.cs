/*
 * Level object that applies one constant force, the same at every position. It can be built by
 * copying another instance, by reading its fields from a binary stream, or empty. WriteToFile
 * writes its name followed by the fields. getMenu shows the two force components as text bars, and
 * setMenu reads them back by the same indices.
 */
using ZENVOBEX.Engine.Math;
using System.IO;

namespace ZENVOBEX.Engine.Objects
{
	sealed class CObjectOmniGravity : CObjectForce
	{
		private float c_fForceX, c_fForceY;

		public CObjectOmniGravity( CObjectOmniGravity obj )
		{
			this.c_fX = obj.X;
			this.c_fY = obj.Y;

			this.c_fForceX = obj.ForceX;
			this.c_fForceY = obj.ForceY;
		}

		/// <summary>
		/// Reads X, Y, ForceX and ForceY in the order WriteToFile writes them after the name, so
		/// the stream must already be past the name string.
		/// </summary>
		public CObjectOmniGravity( BinaryReader Reader )
		{
			this.c_fX = Reader.ReadSingle();
			this.c_fY = Reader.ReadSingle();

			this.c_fForceX = Reader.ReadSingle();
			this.c_fForceY = Reader.ReadSingle();
		}

		public CObjectOmniGravity()
		{

		}

		public override string Name
		{
			get
			{
				return "Omni Gravity";
			}
		}

		public override void WriteToFile( BinaryWriter pWriter )
		{
			// The name goes ahead of the fields, and the reading constructor does not read it.
			pWriter.Write( this.Name );

			pWriter.Write( this.c_fX );
			pWriter.Write( this.c_fY );

			pWriter.Write( this.c_fForceX );
			pWriter.Write( this.c_fForceY );
		}

		public float ForceX
		{
			get
			{
				return this.c_fForceX;
			}
		}

		public float ForceY
		{
			get
			{
				return this.c_fForceY;
			}
		}

		public override CObject Duplicate()
		{
			return new CObjectOmniGravity( this );
		}

		/// <summary>
		/// The position arguments are ignored, so the force is uniform across the level with no z
		/// part.
		/// </summary>
		public override Vector3 getForce( float x, float y )
		{
			return new Vector3( this.c_fForceX, this.c_fForceY, 0.0f );
		}

		public override void getMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			System.Globalization.NumberFormatInfo nf = null;
			nf = new System.Globalization.NumberFormatInfo();
			nf.CurrencyDecimalSeparator = ",";

			pMenu.Clear();
			pMenu.AddItem( new JMenu.CMenuTextbar( "Force X", this.c_fForceX.ToString( nf ) ) );
			pMenu.AddItem( new JMenu.CMenuTextbar( "Force Y", this.c_fForceY.ToString( nf ) ) );

			pMenu.Reval();
		}

		public override void setMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			// Indices 0 and 1 match the order in which getMenu adds the Force X and Force Y bars.
			this.c_fForceX = ReadTextbar( pMenu, 0, this.c_fForceX );
			this.c_fForceY = ReadTextbar( pMenu, 1, this.c_fForceY );
		}
	}
}
