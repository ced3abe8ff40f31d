/*
 * Lets a UI element be dragged with the mouse and zoomed with the scroll wheel. BeginDrag records
 * the element-to-cursor offset, and OnDrag reapplies it so the element keeps its grip point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDrag : MonoBehaviour
{
	public float scaleFactor;
	Vector2 offset;
	Vector2 scale;

	void Update()
	{
		if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			// Steps run only while x scale is below 5 or above 1, so one step can pass those
			// bounds, e.g. 4.9 + 0.5 = 5.4.
			if(transform.localScale.x < 5)
			{
				OnScale(true);
			}
		}
		else if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			if(this.transform.localScale.x > 1)
			{
				OnScale(false);
			}
		}

	}
	public void BeginDrag()
	{
		offset.x = transform.position.x - Input.mousePosition.x;
		offset.y = transform.position.y - Input.mousePosition.y;
	}
	public void OnDrag()
	{
		transform.position = new Vector3(offset.x + Input.mousePosition.x, offset.y + Input.mousePosition.y);
	}
	public void BeginScale()
	{
		
	}
	public void OnScale(bool up)
	{
		scale.x = this.GetComponent<RectTransform>().localScale.x;
		scale.y = this.GetComponent<RectTransform>().localScale.y;
		if(up)
		{
			transform.localScale = new Vector3(scale.x + scaleFactor, scale.y + scaleFactor);
		}
		else if(up == false)
		{
			transform.localScale = new Vector3(scale.x - scaleFactor, scale.y - scaleFactor);
		}
	}
}
