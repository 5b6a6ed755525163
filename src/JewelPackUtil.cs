/*
 * Checks whether the player owns dinosaur master 80 in storage eggs, nests or hatched dinosaurs,
 * caching a positive result in a static flag. It also reports jewel pack availability from
 * `jewelPackStatus`, where a status of 0 counts as available.
 */
using DinosaurLib;
using UnityEngine;

public class JewelPackUtil : MonoBehaviour {

    private static bool haveAngry = false;

    /// <summary>
    /// キレドラを持っているか確認
    /// </summary>
    /// <returns><c>true</c>, if for angry dragon was checked, <c>false</c> otherwise.</returns>
    public static bool CheckForAngryDragon() {

        // Only a true result is cached; a false result is searched again on every call.
        if (haveAngry) {
            return haveAngry;
        }

        // 80: キレドラのマスターID
        if (DApiReceiverData.playerData.havingStorageEggs != null &&
            DApiReceiverData.playerData.havingStorageEggs.Contains(80)) {

            haveAngry = true;
            return true;
        }

        // The search falls through from storage eggs to nests to hatched dinosaurs.
        return CheckForAngryOnNest();
    }

    /// <summary>
    /// 譲渡中のキレドラがいるかチェック
    /// </summary>
    private static bool CheckForAngryOnNest() {
        if (DApiReceiverData.nestDataLists != null) {
            foreach (var aListOfNest in DApiReceiverData.nestDataLists) {
                foreach (var aDinosaurData in aListOfNest.dinosaurDatas) {
                    // キレドラが見つかった場合は終了
                    if (aDinosaurData.dinosaurMasId == 80) {
                        haveAngry = true;
                        return true;
                    }
                }
            }
        }

        return CheckForAngryHatched();
    }

    /// <summary>
    /// 取得済の内からキレドラを探す
    /// </summary>
    private static bool CheckForAngryHatched() {
        // キレドラを既に持っているかチェック
        if (DApiReceiverData.dinosaurDatas != null) {
            foreach (var aDinosaurData in DApiReceiverData.dinosaurDatas) {
                // キレドラが見つかった場合は終了
                if (aDinosaurData.dinosaurMasId == 80) {
                    haveAngry = true;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// セールができるかチェック
    /// </summary>
    public static bool CheckForJewelPackAvailability() {
        // Returns true if any pack's status is 0.
        foreach (int checkAvailability in DApiReceiverData.playerData.jewelPackStatus) {
            if (checkAvailability == 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 白金薬セールができるかチェック
    /// </summary>
    public static bool CheckForPlatinumPackAvailability() {
        // The status array is indexed by the `JewelPackGrade.Platinum` enum value.
        if (DApiReceiverData.playerData.jewelPackStatus[(int)JewelPackGrade.Platinum] == 0) {
            return true;
        }

        return false;
    }
}
