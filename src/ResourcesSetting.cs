/// <summary>
/// Readies a dinosaur's art before a dialog shows it (MainGUI.SetCheckEggRewardDialog). The art
/// is not shipped, so there is nothing to load and the call does nothing visible.
/// </summary>
public static class ResourcesSetting
{
	public static void SetDinosaurResources(int dinosaurId, bool isLoad)
	{
	}
}
