/// <summary>
/// Jewel pack grades numbered Platinum (1), Gold (2) and Silver (3).
/// </summary>
public enum JewelPackGrade
{
	Platinum = 1,
	Gold = 2,
	Silver = 3
}
