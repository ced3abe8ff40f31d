/*
 * Each frame, sets the button's width to its first child's width plus 10, keeping the button's
 * height.
 */
using UnityEngine;

public class KeyboardButtonFitter : MonoBehaviour {
    RectTransform rectTransform;
    RectTransform textRectTransform;

    void Start () {
        rectTransform = GetComponent<RectTransform>();
        textRectTransform = transform.GetChild(0).GetComponent<RectTransform>();

    }

    void Update () {
        // For example, a child 120 units wide makes the button 130 wide.
        rectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x + 10, rectTransform.sizeDelta.y);
    }
}
