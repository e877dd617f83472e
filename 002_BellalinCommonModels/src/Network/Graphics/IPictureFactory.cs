namespace Bellalin.Common.Models.Network.Graphics
{
	/// <summary>
	/// Makes pictures: from raw RGBA pixels received over the network, or empty ones that the
	/// platform fills in later.
	/// </summary>
	public interface IPictureFactory
	{
		IPicture CreatePicture(int width, int height, byte[] rgba);
		IPicture CreateUpdatablePicture();
	}
}
