/*
 * Shows a number as the text of its assigned UILabel.
 */
using UnityEngine;

public class WrapItemSample : MonoBehaviour {

    [SerializeField]
    private UILabel label;

    public void SetNumber(int number)
    {
        label.text = number.ToString();
    }
}
