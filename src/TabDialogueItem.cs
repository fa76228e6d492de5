/*
 * Draws a tab button for one dialogue node, labels it with the node ID mapped through a localized
 * comma-separated alphabet, and colors its border by node type. A click broadcasts the node
 * through Eventer.OnDialogueNodeSelected. Every enabled tab hears that event and turns itself
 * active or inactive by comparing node IDs, so one click restyles all tabs. InitTab sets the node
 * that the click and event handlers read.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TabDialogueItem : MonoBehaviour
{
	public Button btnTab;

	public TextMeshProUGUI textTab;

	public Image tabBorder;

	public jDialogueNode dialogueNode;

	public Color colorAlternative;

	public Color colorBasic;

	public Color colorInactive;

	public Color colorActive;

	private bool isAlternative;

	private List<string> alphabet = new List<string>();

	private GameObject tab;

	private RectTransform rectTransformTab;

	/// <summary>
	/// The node ID doubles as sibling index, so tabs sit in ID order.
	/// </summary>
	private void SetOrder()
	{
		rectTransformTab.SetSiblingIndex(dialogueNode.ID);
		Application.runInBackground = true;
	}

	public void InitTab(jDialogueNode node)
	{
		rectTransformTab = GetComponent<RectTransform>();
		tab = base.gameObject;
		dialogueNode = node;
		if (textTab == null)
		{
			textTab = btnTab.GetComponentInChildren<TextMeshProUGUI>();
		}
		SetupTab(node);
	}

	private void SetupTab(jDialogueNode node)
	{
		isAlternative = node.Type == EnumsHolder.DialogueNodeType.ALTERNATIVE;
		if (tabBorder)
		{
			tabBorder.color = (isAlternative ? colorAlternative : colorBasic);
		}
		btnTab.onClick.AddListener(OnTabClicked);
		string alphabetChar = GetAlphabetChar(node.ID);
		if (textTab)
		{
			textTab.text = alphabetChar;
		}
	}

	private void OnTabClicked()
	{
		Debug.LogWarningFormat("NODE {0} SELECTED",dialogueNode.ID);
		Eventer.OnDialogueNodeSelected?.Invoke(dialogueNode);
	}

	/// <summary>
	/// Each tab compares the ID with its own node, so the call can go to every tab and only the
	/// matching one is destroyed.
	/// </summary>
	public void DeleteTab(int tabID)
	{
		if (dialogueNode.ID.Equals(tabID))
		{
			if (!btnTab)
			{
				btnTab = GetComponent<Button>();
			}
			Destroy(tab);
		}
	}

	public void DestroyTab()
	{
		Destroy(tab);
	}

	private void OnEnable()
	{
		Eventer.OnDialogueNodeSelected += OnDialogueNodeSelected;
		Eventer.OnLanguageChanged += GetAlphabet;
	}

	private void OnDisable()
	{
		Eventer.OnDialogueNodeSelected -= OnDialogueNodeSelected;
		Eventer.OnLanguageChanged -= GetAlphabet;
	}

	private void GetAlphabet()
	{
		// Trim removes spaces only at both ends of the whole term, not around commas, so "A, B"
		// splits into "A" and " B".
		string term = GetTerm(Terms.alphabet);
		term = term.Trim(' ');
		alphabet = term.Split(",").ToList();
	}

	private string GetAlphabetChar(int indx)
	{
		GetAlphabet();
		// IDs beyond the alphabet fall back to digits: with alphabet A,B,C, ID 1 gives "B" and ID
		// 5 gives "5".
		if (indx >= alphabet.Count)
		{
			return indx.ToString();
		}
		return alphabet[indx];
	}

	public void ChangeAlphabetID()
	{
		if (dialogueNode == null)
		{
			return;
		}
		GetAlphabet();
		string alphabetChar = GetAlphabetChar(dialogueNode.ID);
		if (textTab)
		{
			textTab.text = alphabetChar;
		}
	}

	private void OnDialogueNodeSelected(jDialogueNode node)
	{
		if (dialogueNode.ID.Equals(node.ID))
		{
			SetTabActive();
		}
		else
		{
			SetTabInactive();
		}
	}

	public void SetTabActive()
	{
		// The node type is read again so the border moves from the inactive color back to its type
		// color.
		isAlternative = dialogueNode.Type == EnumsHolder.DialogueNodeType.ALTERNATIVE;
		if (tabBorder)
		{
			tabBorder.color = (isAlternative ? colorAlternative : colorBasic);
		}
		if (textTab)
		{
			textTab.color = colorActive;
		}
	}

	public void SetTabInactive()
	{
		if (tabBorder)
		{
			tabBorder.color = colorInactive;
		}
		if (textTab)
		{
			textTab.color = colorInactive;
		}
	}

	private string GetTerm(Terms key)
	{
		return LocalizationManager.Instance.GetTermText(key.ToString());
	}
}
