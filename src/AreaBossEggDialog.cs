/*
 * Shows the egg earned from an area boss on the battle page. Initialize raises the fireworks'
 * render queue, starts a delayed effect coroutine, plays a sound, and fills the info text and egg
 * sprite from the egg id. The coroutine waits for running actions to end, then after 0.5 s shows
 * and plays the fireworks and sets the animator's Idle flag. OK closes the dialog.
 */
using System.Collections;
using DinosaurLib;
using UnityEngine;

public class AreaBossEggDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Dialog/AreaBossEggDialog";

    private const string SPRITE_NAME_BOSS_EGG = "Icon_Battle_Battle_BossEgg{0}";

    [SerializeField]
    public SsSprite firework;

    [SerializeField]
    public Animator animator;

    [SerializeField]
    private UILabel _info;
    [SerializeField]
    private UISprite _bossEgg;

    private int _eggId;

    /// <summary>
    /// 表示
    /// </summary>
    public void Initialize(int eggId)
    {
        _eggId = eggId;

        this.SetAnchorCamera(Page_Kind.BATTLE);

        var changeQueue = firework.gameObject.GetComponent<ChangeRenderQueue>();
        // The fireworks draw 15 queues above the panel's start, e.g. 3000 gives 3015.
        var startQueue = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        startQueue += 15;
        changeQueue.ChangeQueue(startQueue);

        StartCoroutine(StartAnimation());

        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);

        // The egg id also keys the dinosaur master data, and that name is inserted into the
        // localized info text.
        var name = Dinosaur.GetMasterData(_eggId).name;
        _info.text = string.Format(Localization.Get("AreaBossEggInfo"), name);
        // The id is zero-padded to three digits, e.g. 7 gives "007" and the sprite
        // Icon_Battle_Battle_BossEgg007; ids above 999 keep all their digits.
        _bossEgg.spriteName = string.Format(SPRITE_NAME_BOSS_EGG, string.Format("{0:d3}", _eggId));
    }

    void Awake()
    {
        firework.gameObject.SetActive(false);
    }

    private IEnumerator StartAnimation()
    {
        // Polls every frame until ActionManager.action is false before the fireworks start.
        while (ActionManager.action)
            yield return 0;

        yield return new WaitForSeconds(0.5f);
        firework.gameObject.SetActive(true);
        if (firework != null)
        {
            firework.Play();
        }

        animator.SetBool("Idle", true);
    }

    /// <summary>
    /// OKボタンが押された
    /// </summary>
    private void CloseDialog()
    {
        this.CloseDialog(true, true);
    }

    private void ButtonMessageReceiver(string val)
    {
        // 他のページ入場中は行わない
        if (BusyDialog())
        {
            return;
        }

        switch (val)
        {
            case ("OKButton"):
                this.CloseDialog();
                break;
        }
    }
}
