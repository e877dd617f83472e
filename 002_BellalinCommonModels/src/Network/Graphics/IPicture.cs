namespace Bellalin.Common.Models.Network.Graphics
{
	/// <summary>
	/// A player's picture. Id changes whenever the image does, so views can tell when to redraw.
	/// </summary>
	public interface IPicture
	{
		uint Id { get; }

		/// <summary>
		/// True once after the image has changed since the last call.
		/// </summary>
		bool NeedsRefreshedSinceLastQuery();
	}
}
