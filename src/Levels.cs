/// <summary>
/// Scene build indices. The loader scene is 0; Application.loadedLevel is compared with these.
/// </summary>
public static class Levels
{
	public const int Loader = 0;
	public const int Game = 1;
	public const int LoaderExtras = 2;
}
