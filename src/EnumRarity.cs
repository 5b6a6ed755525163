/// <summary>
/// Rarity levels of a dinosaur master (rarity). From LEGEND up a hatch opens the rare dialog.
/// </summary>
public static class EnumRarity
{
    public const int RARE2 = 2;
    public const int RARE3 = 3;
    public const int RARE4 = 4;
    public const int LEGEND = 5;
}
