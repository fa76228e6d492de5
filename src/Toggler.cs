/*
 * Each click on this object's Button shows or hides a target object, tinting an optional icon
 * green while shown and white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggler : MonoBehaviour
{
	public GameObject infoToToggle;

	private Button btn;

	public Image icon;

	private void Start()
	{
		btn = GetComponent<Button>();
		btn.onClick.AddListener(ToggleInfo);
	}

	private void ToggleInfo()
	{
		infoToToggle.SetActive(!infoToToggle.activeSelf);
		if (icon != null)
		{
			icon.color = (infoToToggle.activeSelf ? Color.green : Color.white);
		}
	}
}
