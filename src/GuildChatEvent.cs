/*
 * Renders one timeline event row in the chat. Initialize picks localized text, background colour
 * and height from the event type, and can stretch the collider one frame later. HideMessage and
 * ShowMessage swap the background to a nearly transparent colour and back. ShowMessage restores
 * the real colour only after HideMessage has stored it.
 */
using UnityEngine;
using System.Text;
using System.Collections;

/// <summary>
/// チャット画面内のイベントメッセージ管理用スクリプト
/// </summary>
public class GuildChatEvent : MonoBehaviour
{
    /// <summary>
    /// プレハブファイルパス
    /// </summary>
    public const string PB_PATH = "Prefab/Guild/GuildChatEvent";

    [SerializeField]
    public UILabel label;
    [SerializeField]
    private UISprite _rootBg;
    [SerializeField]
    private BoxCollider _collider;

    private Color _originalCol;
    /// <summary>
    /// Near-transparent white with alpha 1/255, not zero.
    /// </summary>
    private Color _hideColor = new Color(1f, 1f, 1f, 1f / 255f);
    private Color _redColor = new Color(229f / 255f, 132f / 255f, 223f / 255f, 1f);
    private Color _greenColor = new Color(136f / 255f, 223f / 255f, 191f / 255f, 1f);
    /// <summary>
    /// Background heights: 40 for one-line events, and 80 for Approval and Rejection.
    /// </summary>
    private const int MESSAGE_LINE_1 = 40;
    private const int MESSAGE_LINE_2 = 80;

    public void Initialize(int type, string targetName, string optionName, float offset = 0f, float tableOffset = 0f)
    {
        SetEventInfo(type, targetName, optionName);

        // With an offset of zero or below, the collider keeps its prefab size.
        if (offset > 0f)
        {
            StartCoroutine(FixBoxCollider(offset, tableOffset));
        }
    }

    private void SetEventInfo(int type, string targetName, string optionName)
    {
        StringBuilder builder = new StringBuilder();
        // A type with no case leaves the text empty and the background unchanged.
        switch (type)
        {
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.Join:
                builder.AppendFormat(Localization.Get("GuildChatJoinedTheClan"), targetName);
                _rootBg.color = _greenColor;
                _rootBg.height = MESSAGE_LINE_1;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.Withdrawal:
                builder.AppendFormat(Localization.Get("GuildChatHasLeftTheClan"), targetName);
                _rootBg.color = _redColor;
                _rootBg.height = MESSAGE_LINE_1;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.Kick:
                builder.AppendFormat(Localization.Get("GuildChatHasBeenKick"), targetName, optionName);
                _rootBg.color = _redColor;
                _rootBg.height = MESSAGE_LINE_1;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.Approval:
                builder.AppendFormat(Localization.Get("GuildChatAccepted2"), targetName, optionName);
                _rootBg.color = _greenColor;
                _rootBg.height = MESSAGE_LINE_2;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.Rejection:
                builder.AppendFormat(Localization.Get("GuildChatAccepted"), targetName, optionName);
                _rootBg.color = _redColor;
                _rootBg.height = MESSAGE_LINE_2;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.PetitionPromotion:
                builder.AppendFormat(Localization.Get("GuildChatPromoted"), targetName, optionName);
                _rootBg.color = _greenColor;
                _rootBg.height = MESSAGE_LINE_1;
                break;
            case (int)DinosaurLib.GuildSettingParam.TimeLineType.PetitionRelegation:
                builder.AppendFormat(Localization.Get("GuildChatWasDemoted"), targetName, optionName);
                _rootBg.color = _redColor;
                _rootBg.height = MESSAGE_LINE_1;
                break;
        }

        label.text = builder.ToString();
    }

    private IEnumerator FixBoxCollider(float offset, float tableOffset)
    {
        // Waits one frame before reading the collider size.
        yield return null;

        Vector3 fixSize = _collider.size;
        // The height grows by both offsets, and the center moves to minus half the height, so the
        // box hangs down from the top edge. For example, 40 + 20 + 10 gives 70, with a center y of
        // -35.
        fixSize.y = _collider.size.y + offset + tableOffset;
        _collider.size = fixSize;
        Vector3 fixCenter = _collider.center;
        fixCenter.y = (_collider.size.y / 2f) * -1;
        _collider.center = fixCenter;
    }

    public void HideMessage()
    {
        // Stores the colour for ShowMessage. Calling HideMessage twice stores the hidden colour
        // instead.
        _originalCol = _rootBg.color;
        _rootBg.color = _hideColor;
    }

    public void ShowMessage()
    {
        _rootBg.color = _originalCol;
    }
}
