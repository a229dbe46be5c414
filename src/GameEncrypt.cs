/// <summary>
/// Save-file decoding for GameSaveLoadMng.loadStringFromFile(name, true). Every save this code
/// writes is plain text (saveStringToFile writes no cipher), so decrypt gives back what it is given.
/// </summary>
public static class GameEncrypt
{
	public static string decrypt(string s)
	{
		return s;
	}
}
