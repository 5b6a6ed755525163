/*
 * A dialog whose single method shows or hides its coat-of-arms selection object.
 */
using UnityEngine;

public class GuildCoatArmDialog : Dialog
{
	public const string PB_PATH = "Prefab/Dialog/GuildCoatArmsDialog";

	public GameObject guildCoatArmsDialog;

	public void showMarkSelectView(bool choosean)
	{
		guildCoatArmsDialog.SetActive (choosean);
	}
}
