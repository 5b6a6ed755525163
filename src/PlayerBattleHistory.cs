/*
 * Exposes the player's `clearAreaId` from the received player data.
 */
using DinosaurLib;

public class PlayerBattleHistory {
    public static int ClearAreaId() {
        return DApiReceiverData.playerData.clearAreaId;
    }
}
