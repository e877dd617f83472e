// Stand-in for UnityEngine (Unity is not on this machine): the languages the game names (Unity's numbers).
namespace UnityEngine
{
	/// <summary>The languages the game names (Unity's numbers).</summary>
	public enum SystemLanguage
	{
		Arabic = 1,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Finnish = 13,
		French = 14,
		German = 15,
		Hungarian = 18,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		ChineseSimplified = 40,
		ChineseTraditional = 41
	}
}
