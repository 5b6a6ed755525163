/*
 * Stores on/off settings in PlayerPrefs, one int per setting keyed by the enum member's name, and
 * keeps the current visit mode in a static field.
 */
using UnityEngine;
using DinosaurLib;

public static class Option
{
    public enum OPTION_TYPE
    {
        GIFT_NOTIFICATION_ENABLED,
        EXPLORE_NOTIFICATION_ENABLED,
        HABITATS_NOTIFICATION_ENABLED,
        EGGS_NOTIFICATION_ENABLED,
        BREED_NOTIFICATION_ENABLED,
        EVOLUTION_NOTIFICATION_ENABLED,
        SE_ENABLED,
        BGM_ENABLED
    }

    public enum VISIT_TYPE
    {
        NORMAL,
        FRIEND,
        RANDOM,
    }
    public static VISIT_TYPE VisitType = VISIT_TYPE.NORMAL;

    public static void SetOption(OPTION_TYPE type, bool isEnabled)
    {
        DebugPlayMode.Log("savename:" + System.Enum.GetName(type.GetType(), type));
        // The key is the member name, such as "SE_ENABLED", so renaming a member loses its saved
        // value.
        PlayerPrefs.SetInt(System.Enum.GetName(type.GetType(), type), isEnabled ? 1 : 0);
    }

    public static bool GetOption(OPTION_TYPE type)
    {
        // Unsaved settings read as the default 1, so options start enabled; any stored value other
        // than 1 means disabled.
        int option = PlayerPrefs.GetInt(System.Enum.GetName(type.GetType(), type), 1);

        return option == 1 ? true : false;
    }
}
