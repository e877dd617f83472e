// Stand-in for PaperPlaneTools' rate box (not on this machine): there is no store page to send a
// player to, so the prompt shows nothing.
namespace PaperPlaneTools
{
	public class RateBox
	{
		static readonly RateBox instance = new RateBox();

		public static RateBox Instance
		{
			get { return instance; }
		}

		/// <summary>Shows nothing: no store is present to rate the game in.</summary>
		public void Show(string title, string message, string rateButton, string postponeButton, string rejectButton)
		{
		}
	}
}
