/*
 * Shows eggs and stands for a nest display; Awake hides every egg until SetEggs fills a slot.
 */
using UnityEngine;

public class NestEggPoint : MonoBehaviour
{
    public UISprite[] eggs = new UISprite[5];
    public GameObject[] stands = new GameObject[5];
    public Unity2DProgressBar[] progressBar = new Unity2DProgressBar[5];

    void Awake()
    {
        foreach (UISprite egg in eggs)
        {
            egg.gameObject.SetActive(false);
        }
    }

    void Start()
    {

    }

    public void SetEggs(int no, int dinoId)
    {
        // dinoId 0 hides the slot; otherwise the id is zero-padded to three digits, e.g. 7 gives
        // Egg007.
        if (dinoId == 0)
        {
            eggs[no].gameObject.SetActive(false);
        }
        else
        {
            eggs[no].gameObject.SetActive(true);
            eggs[no].spriteName = string.Format("Egg{0:d3}", dinoId);
            eggs[no].MakePixelPerfect();
        }
    }

    public void SetStand(int no)
    {
        for (int i = 0; i < stands.Length; ++i)
        {
            // Activates the first no stands: no = 2 shows stands 0 and 1.
            if (i < no)
                stands[i].SetActive(true);
            else
                stands[i].SetActive(false);
        }
    }
}
