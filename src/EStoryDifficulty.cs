/// <summary>
/// Index into the Difficulties list of the stats.
/// </summary>
public enum EStoryDifficulty
{
	SD_Easy,
	SD_Medium,
	SD_Hard
}
