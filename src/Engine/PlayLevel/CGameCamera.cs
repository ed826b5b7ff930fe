namespace ZENVOBEX.Engine.PlayLevel
{
	/// <summary>
	/// Follows a position and sets the view.
	/// </summary>
	class CGameCamera
	{
	}
}
