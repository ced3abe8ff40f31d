/*
 * Floats collected-pickup text up to riseAmount on local Y over moveTime with DOTween, then fades
 * its Text to transparent over fadeTime, and destroys the object once the fade completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PickupText : MonoBehaviour
{
    [Tooltip("How far up the screen the text moves")]
    public float riseAmount;
    [Tooltip("How long it takes for the text to move")]
    public float moveTime;
    [Tooltip("How long it takes for the text to fade")]
    public float fadeTime;

    private void Start()
    {
        transform.localScale = new Vector3(1, 1, 1);
        transform.DOLocalMoveY(riseAmount, moveTime).OnComplete(()=>
        {
            GetComponent<Text>().DOFade(0, fadeTime).OnComplete(()=>
            {
                Destroy(gameObject);
            });
        });
    }
}
