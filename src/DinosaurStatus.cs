/// <summary>
/// DinosaurData.status values set by the sample screens. 1 is a dinosaur awake in its habitat
/// (Habitat reads only those); breeding (2) and evolving (4) are read as plain numbers, and a
/// finished breeding puts the parents back to 1 (Lab).
/// </summary>
public static class DinosaurStatus
{
	public const int WakeUp = 1;
	public const int BreadingComplete = 1;
}
