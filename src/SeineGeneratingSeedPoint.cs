/*
 * Shows the seed slots, stands and upgrade-dependent background for a seed display; Awake hides
 * all seeds and background sprites until the setters fill them.
 */
using UnityEngine;

public class SeineGeneratingSeedPoint : MonoBehaviour
{
    /// <summary>背景画像</summary>
    public UISprite bg;
    /// <summary>背景画像のファイル名フォーマット</summary>
    private const string BG_IMAGE_NAME_FORMAT = "SPF{0}";

    /// <summary>種</summary>
    public UISprite[] seeds = new UISprite[5];
    public GameObject[] stands = new GameObject[5];

    public UISprite[] backGrounds = new UISprite[5];

    public Unity2DProgressBar[] progressBar = new Unity2DProgressBar[5];

    void Awake()
    {
        foreach (UISprite seed in this.seeds)
        {
            seed.gameObject.SetActive(false);
        }
        foreach (UISprite sg in this.backGrounds)
        {
            sg.gameObject.SetActive(false);
        }
    }
    
    public void SetBackGroundImageActive(int upgrade)
    {
        // upgrade is 1-based: 1 selects backGrounds[0]; a value above the array length changes
        // nothing.
        if (upgrade <= this.backGrounds.Length)
        {
            foreach (var sg in this.backGrounds)
            {
                sg.gameObject.SetActive(false);
            }

            var tu = this.backGrounds[upgrade - 1];
            // The local position is saved before the converter runs and restored after, so the
            // conversion does not change where the sprite sits.
            var tempPosition = tu.transform.localPosition;
            tu.gameObject.SetActive(true);
            Unity2dSpriteConverter.ConverterSpriteRenderer(tu.gameObject);
            tu.transform.localPosition = tempPosition;
        }
    }

    public void SetBackGroundImage(int upgrade)
    {
        this.bg.gameObject.SetActive(true);
        // e.g. upgrade 3 gives the sprite name SPF3.
        this.bg.spriteName = string.Format(BG_IMAGE_NAME_FORMAT, upgrade);
        this.bg.MakePixelPerfect();
    }

    public void SetSeeds(int no, int kind, int attribute)
    {
        // kind 0 hides the slot; otherwise the name joins kind and attribute, e.g. kind 2,
        // attribute 4 gives Sd2_4.
        if (kind == 0)
        {
            this.seeds[no].gameObject.SetActive(false);
        }
        else
        {
            this.seeds[no].gameObject.SetActive(true);
            this.seeds[no].spriteName = string.Format("Sd{0}_{1}", kind, attribute);
            this.seeds[no].MakePixelPerfect();
        }
    }

    public void SetStand(int no)
    {
        for (int i = 0; i < this.stands.Length; ++i)
        {
            // Only the first no stands stay active; no = 0 hides them all.
            if (i < no)
                this.stands[i].SetActive(true);
            else
                this.stands[i].SetActive(false);
        }
    }
}
