// Stand-in for PaperPlaneTools' rate box (not on this machine): on Android it is a native dialog
// (rate, later, never) that would send a player who rates to the store page. The dialog is
// recorded in Engine.JavaCalls like the other native dialogs; no choice is made and no store
// page is opened.
namespace PaperPlaneTools
{
	public class RateBox
	{
		static readonly RateBox instance = new RateBox();

		public static RateBox Instance
		{
			get { return instance; }
		}

		/// <summary>Records the dialog the player would see; no store is present to rate the game in.</summary>
		public void Show(string title, string message, string rateButton, string postponeButton, string rejectButton)
		{
			UnityEngine.Engine.JavaCalls.Add("PaperPlaneTools.RateBox.Show(" + string.Join(" | ", title, message, rateButton, postponeButton, rejectButton) + ")");
		}
	}
}
