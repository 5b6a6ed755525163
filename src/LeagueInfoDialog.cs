/*
 * Arena-page dialog whose only button closes it, ignoring presses while BusyDialog reports the
 * dialog as busy.
 */
using UnityEngine;
using DinosaurLib;

public class LeagueInfoDialog : Dialog
{
    public const string PB_PATH = "Prefab/Arena/LeagueInfoDialog";
    
    public void Initalize ()
    {
        SetAnchorCamera (Page_Kind.ARENA, null, false);
    }

    private void ButtonMessageReceiver (string val)
    {
        if (BusyDialog ()) {
            return;
        }
        
        switch (val) {
        case "CloseButton":
            CloseDialog (true, true);
            break;
        }
    }
}
