/// <summary>
/// Kinds of the ticket master (mastermTicket.kind).
/// </summary>
public static class EnumPickData
{
    public enum Ticket
    {
        HATCH_SPEED_UP = 1,       // ふ化スピードアップ
        BREED_SPEED_UP = 2,       // しゅうたいスピードアップ
        IMPROVEMENT_SPEED_UP = 3, // ぞうせつスピードアップ
        ENERGY_UP = 4,            // たいりょくかいふく
        ORB_RECOVERY = 5,         // オーブかいふくアイテム
        BREED_RATE_UP = 6,        // しゅうたいアップチケット
    }
}
