/*
 * Level object for the start position, which also holds an initial speed (X and Y) and a spin. It
 * can be built by copying, by reading from a binary stream, or empty. WriteToFile writes the name
 * followed by X, Y, SpeedX, SpeedY and Spin. getMenu shows the speed and spin as three text bars,
 * and setMenu reads them back by the same indices.
 */
using System.IO;

namespace ZENVOBEX.Engine.Objects
{
	sealed class CObjectStartPoint : CObject
	{
		private float c_fSpeedX, c_fSpeedY;
		private float c_fSpin;

		public CObjectStartPoint( CObjectStartPoint obj )
		{
			this.c_fX = obj.X;
			this.c_fY = obj.Y;

			this.c_fSpeedX = obj.SpeedX;
			this.c_fSpeedY = obj.SpeedY;

			this.c_fSpin = obj.Spin;
		}

		/// <summary>
		/// The field order must match WriteToFile after its leading name string: X, Y, SpeedX,
		/// SpeedY, Spin.
		/// </summary>
		public CObjectStartPoint( BinaryReader Reader )
		{
			this.c_fX = Reader.ReadSingle();
			this.c_fY = Reader.ReadSingle();

			this.c_fSpeedX = Reader.ReadSingle();
			this.c_fSpeedY = Reader.ReadSingle();

			this.c_fSpin = Reader.ReadSingle();
		}

		public CObjectStartPoint()
		{

		}

		public override string Name
		{
			get
			{
				return "Start Point";
			}
		}

		/// <summary>
		/// Any field added here must also be read in the same place by the BinaryReader
		/// constructor, or every later read in the stream shifts.
		/// </summary>
		public override void WriteToFile( BinaryWriter pWriter )
		{
			pWriter.Write( this.Name );

			pWriter.Write( this.c_fX );
			pWriter.Write( this.c_fY );

			pWriter.Write( this.c_fSpeedX );
			pWriter.Write( this.c_fSpeedY );

			pWriter.Write( this.c_fSpin );
		}

		public float SpeedX
		{
			get
			{
				return this.c_fSpeedX;
			}
		}

		public float SpeedY
		{
			get
			{
				return this.c_fSpeedY;
			}
		}

		public float Spin
		{
			get
			{
				return this.c_fSpin;
			}
		}

		public override CObject Duplicate()
		{
			return new CObjectStartPoint( this );
		}

		public override void getMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			System.Globalization.NumberFormatInfo nf = null;
			nf = new System.Globalization.NumberFormatInfo();
			nf.CurrencyDecimalSeparator = ",";

			pMenu.Clear();
			pMenu.AddItem( new JMenu.CMenuTextbar( "Speed X", this.c_fSpeedX.ToString( nf ) ) );
			pMenu.AddItem( new JMenu.CMenuTextbar( "Speed Y", this.c_fSpeedY.ToString( nf ) ) );
			pMenu.AddItem( new JMenu.CMenuTextbar( "Spin", this.c_fSpin.ToString( nf ) ) );

			pMenu.Reval();
		}

		/// <summary>
		/// Indices 0, 1 and 2 follow the order of the AddItem calls in getMenu.
		/// </summary>
		public override void setMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			this.c_fSpeedX = ReadTextbar( pMenu, 0, this.c_fSpeedX );
			this.c_fSpeedY = ReadTextbar( pMenu, 1, this.c_fSpeedY );
			this.c_fSpin = ReadTextbar( pMenu, 2, this.c_fSpin );
		}
	}
}
