/*
 * Turns the relative movement left in the shared mouse object into an absolute cursor position
 * clamped to four bounds. Each Update adds the scaled movement, then zeros the mouse's X and Y so
 * the same motion is not counted twice, then clamps. Button reads pass straight through and
 * consume the edge states.
 */
using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace MouseManager
		{
			class CMouseManager
			{
   				CDirectMouse c_pDirectMouse;
				private float c_fX;
				private float c_fY;
				private float c_fSpeed;
				private float c_fLeftBound;   
				private float c_fRightBound;
				private float c_fTopBound;
				private float c_fBottomBound;
				/// <summary>
				/// The mouse instance must already exist or this throws. Speed and all bounds start
				/// at 0, so until they are set Update keeps the position at 0,0.
				/// </summary>
				public CMouseManager()
 				{
					c_pDirectMouse = CDirectMouse.Instance;
					c_fX = 0.0f;
					c_fY = 0.0f;
				}
				public void Update()
				{   
					c_fX = c_fX + c_pDirectMouse.X * c_fSpeed;
					// Y is subtracted, so a positive mouse Y lowers the cursor; with speed 0.5 and
					// Y 4, c_fY drops by 2.
					c_fY = c_fY - c_pDirectMouse.Y * c_fSpeed; 

					c_pDirectMouse.X = 0;
					c_pDirectMouse.Y = 0;
 
					// Left is applied before right, so if LeftBound exceeds RightBound the
					// position ends at RightBound; the Y pair works the same way with TopBound
					// winning.
					c_fX = (c_fLeftBound > c_fX ? c_fLeftBound : c_fX);
					c_fX = (c_fRightBound < c_fX ? c_fRightBound : c_fX); 
					c_fY = (c_fBottomBound > c_fY ? c_fBottomBound : c_fY);
					c_fY = (c_fTopBound < c_fY ? c_fTopBound : c_fY);
				}

				public float Speed
				{
					set
					{
						c_fSpeed = value;
					}
				}

				public float LeftBound
				{
					get 
					{
						return c_fLeftBound;
					}

					set
					{
						c_fLeftBound = value;
					}
				}

  				public float RightBound 
				{
					get 
					{ 
						return c_fRightBound; 
					}
 
					set 
					{ 
						c_fRightBound = value; 
					}
				}
 
				public float TopBound 
				{ 
					get 
					{ 
						return c_fTopBound;
					}
 
					set 
					{ 
						c_fTopBound = value;
					}
				}

				public float BottomBound 
				{ 
					get 
					{ 
						return c_fBottomBound;
					}

					set 
					{ 
						c_fBottomBound = value;
					}
				}

				public float MouseX
				{
					get
					{
						return c_fX;
					}
				}
  
				public float MouseY 
				{
					get 
					{ 
						return c_fY; 
					}
				}

				public int LeftButton 
				{
					get
					{
						return c_pDirectMouse.LeftButton;
					}
				}

				public int RightButton 
				{
					get
					{
						return c_pDirectMouse.RightButton;
					}
				}
			}
		}
	}
}
