/*
 * Button whose press tints every Image on itself and its children with its pressed color, and
 * whose release sets them all back to white; non-interactable buttons ignore both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class DoubleButton : Button {

	public override void OnPointerDown(PointerEventData eventData)
	{
		if(interactable)
		{
			base.OnPointerDown(eventData);

			foreach (var image in transform.GetComponentsInChildren<Image>()) {
				image.color = GetComponent<Button>().colors.pressedColor;
			}
		}
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		if(interactable)
		{
			base.OnPointerUp(eventData);

			foreach (var image in transform.GetComponentsInChildren<Image>()) {
				image.color = Color.white;
			}
		}
	}
}
