/// <summary>
/// The build status kept in a map object's data (status): 1 while it is being built, 2 once it is
/// done, 3 while an upgrade is being built.
/// </summary>
public static class MapObjectStatus
{
    public const int BUILD_IN_PROGRESS = 1;
    public const int BUILD_ENDED = 2;
    public const int BUILD_IN_PROGRESS_UPGRADE = 3;
}
