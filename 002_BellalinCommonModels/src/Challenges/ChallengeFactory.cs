namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// Where a challenge's numbered images are: the full-size image is the resource
	/// Challenges/Challenge&lt;n&gt;; the thumbnail is entry n of the matching sprite atlas.
	/// </summary>
	public static class ChallengeFactory
	{
		public static string GetImageFilePath(int texture)
		{
			return "Challenges/Challenge" + texture;
		}

		public static int GetImageThumbnailFilePath(int texture)
		{
			return texture;
		}
	}
}
