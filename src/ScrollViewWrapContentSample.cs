/*
 * Hooks a UIWrapContent so that each item it initializes is logged and labelled with its negated
 * real index; realIndex 3 shows -3.
 */
using UnityEngine;

public class ScrollViewWrapContentSample : MonoBehaviour {

    [SerializeField]
    private UIWrapContent con;

	// Use this for initialization
	void Start () {
        con.onInitializeItem += OnInitializeItem;
	}

    void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        Debug.Log("name:" + go.name + " wrapIndex:" + wrapIndex + " realIndex:" + realIndex);
        WrapItemSample wrapItemSample = go.GetComponent<WrapItemSample>();
        int number = (-1) * realIndex;
        wrapItemSample.SetNumber(number);
    }
}
