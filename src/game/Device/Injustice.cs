/*
 * Reports the outsider check result; Check always returns Code.NONE.
 */
namespace Game
{
	namespace Device
	{
		/// <summary>
		/// 部外者チェック
		/// </summary>
		public class Injustice
		{
			public static Game.Error.Code Check( )
			{
				return Game.Error.Code.NONE;
			}
		}
	}
}
