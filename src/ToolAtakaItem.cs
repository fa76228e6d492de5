/*
 * A card in the dialogue tool that displays one jAtaka: its id, its character name, its text, a
 * look-direction label and a kid portrait. Init copies the data in. Only on the first call does it
 * also record the parent container, load the portrait and size the card. RefreshAtakaItem re-runs
 * Init from the stored jAtaka. While the card is enabled, it listens to ToolEvents so it can
 * resize on view toggles and show or hide its start-node button, and its buttons raise edit or
 * start-node events. The colour methods tint every image in imgColors.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Linq;

public class ToolAtakaItem : MonoBehaviour
{
	public bool isAlternative;

	[Space]
	public string atakaID;
	public string characterName;
	[Space]
	public TextMeshProUGUI titleText;
	[Space]
	public TextMeshProUGUI atakaText;
	[Space]
	public TextMeshProUGUI lookText;
	public Button btnEdit;
	public Button btnSelectForNodeStart;
	public RawImage kidImage;

	[Space]
	public jAtaka atakaClass;
	public Transform parentContainer;
	public List<Image> imgColors = new List<Image>();
	// The blank placeholders of this card's row in the other columns (empty mode).
	public List<GameObject> nullItems = new List<GameObject>();

	private RectTransform m_rect;
	bool hasInited;
	Color colAlternative = Color.white;

	private void OnEnable()
	{
		// Parsed on each enable; if parsing fails, the alternative tint keeps its white default.
		Color parsedColor;
		if (ColorUtility.TryParseHtmlString("#00FFF2", out parsedColor))
		{
			colAlternative = parsedColor;
		}
		// Clearing before adding keeps repeated enables from stacking duplicate click handlers.
		btnEdit.onClick.RemoveAllListeners();
		btnEdit.onClick.AddListener(EditAtaka);

		btnSelectForNodeStart.onClick.RemoveAllListeners();
		btnSelectForNodeStart.onClick.AddListener(StartNodeAtaka);

		if (m_rect == null)
			m_rect = GetComponent<RectTransform>();

		// These subscriptions are paired with the removals in OnDisable, so a disabled card
		// ignores these events.
		ToolEvents.OnToggleAtakesView += OnToggleAtakesView;
		ToolEvents.OnEnableAtakesButtonSelectForNode += OnEnableAtakesButtonSelectForNode;
		ToolEvents.OnDisableAtakesButtonSelectForNode += OnDisableAtakesButtonSelectForNode;
	}

	private void OnEnableAtakesButtonSelectForNode()
	{
		btnSelectForNodeStart.gameObject.SetActive(true);
	}

	private void OnDisableAtakesButtonSelectForNode()
	{
		btnSelectForNodeStart.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		ToolEvents.OnToggleAtakesView -= OnToggleAtakesView;
		ToolEvents.OnEnableAtakesButtonSelectForNode -= OnEnableAtakesButtonSelectForNode;
		ToolEvents.OnDisableAtakesButtonSelectForNode -= OnDisableAtakesButtonSelectForNode;
		btnEdit.onClick.RemoveAllListeners();
		btnSelectForNodeStart.onClick.RemoveAllListeners();
	}

	private void OnDestroy()
	{
		// The placeholders live outside this card, so they must be destroyed explicitly with it.
		nullItems.ForEach(b => Destroy(b));
	}

	/// <summary>
    /// defines if we see all atakes (commonView) or only the associated ones to the story
	/// </summary>
	/// <param name="isCommonView"></param>
	void OnToggleAtakesView(bool isCommonView)
	{
		SetSize();
	}

	void EditAtaka()
	{
		ToolEvents.OnAtakaEdit?.Invoke(atakaID);
	}

	void StartNodeAtaka()
	{
		// Uses atakaClass rather than atakaID, so Init must have run first.
		ToolEvents.OnAtakaNodeStartSelected?.Invoke(atakaClass.ID);
	}

	/// <summary>
	/// refreshes atakaItem texts
	/// </summary>
	public void RefreshAtakaItem()
	{
		if (atakaClass != null)
		{
			Init(atakaClass);
		}
	}

	/// <summary>
	/// Assigns atakas parameter values into atakaItem
	/// </summary>
	/// <param name="_ataka"></param>
	/// <param name="_parent"></param>
	public void Init(jAtaka _ataka, Transform _parent = null)
	{
		atakaID = _ataka.ataka_id;
		atakaClass = _ataka;
		characterName = ToolScenarioCreationHolder.Instance.GetCharacterNameFromId(_ataka.CharacterID);

		isAlternative = _ataka.isAlternative;
		atakaText.text = _ataka.ataka_text;
		titleText.text = atakaID + " " + characterName;
		SetColors();

		if (lookText != null)
		{
			// A target of 0 means no target and 1 means the camera; values from 2 up index the
			// character positions, so 2 maps to index 0.
			if (_ataka.lookAtTargetId.Equals(0))
			{
				lookText.text = LocalizationManager.Instance.GetTermText(Terms.LookDirection.ToString()) + ": " + LocalizationManager.Instance.GetTermText(Terms.LookDirectionNone.ToString());
			}
			else if (_ataka.lookAtTargetId.Equals(1))
			{
				lookText.text = LocalizationManager.Instance.GetTermText(Terms.LookDirection.ToString()) + ": " + LocalizationManager.Instance.GetTermText(Terms.LookDirectionCamera.ToString());
			}
			else
			{
				int index = _ataka.lookAtTargetId - 2;
				// A negative index returns here, before the first-init block, leaving the parent,
				// portrait and size unset.
				if (index < 0)
					return;
				
				Scenario scenario = ToolScenarioCreationHolder.Instance.GetCurrentScenario;
				if (scenario != null)
				{
					List<jCharacterPosition> list = scenario.dialogue.characters_positions.ToList();
					// After sorting by scene_position, the third entry moves to the front:
					// [A,B,C,D] becomes [C,A,B,C,D], and RemoveAt(3) drops the old C, giving
					// [C,A,B,D].
					list.Sort((p1, p2) => p1.scene_position.CompareTo(p2.scene_position));
					if (list.Count > 2)
					{
						list.Insert(0, list[2]);
						list.RemoveAt(3);
					}


					// A target past the position list finds no position.
					jCharacterPosition char_pos = index < list.Count ? list[index] : null;
					if (char_pos != null)
					{
						lookText.text = LocalizationManager.Instance.GetTermText(Terms.LookDirection.ToString()) + ": " + char_pos.character_name;
					}
					else
					{
						if (Application.isEditor)
							Debug.LogWarning("LOOK AT jCharacterPosition IS NULL");
					}
				}
			}
		}
		if (!hasInited)
		{
			// RestoreParent later re-parents the card to this container.
			parentContainer = _parent != null ? _parent : transform.parent;
			// The portrait is looked up under Resources/kids by the trimmed character_id.
			kidImage.texture = Resources.Load<Texture>("kids/" + atakaClass.character_id.Trim());
			SetSize();
			hasInited = true;
		}
	}

	/// <summary>
	/// modifies atakasItem parent story width size accordingly
	/// </summary>
	private void SetSize()
	{
		if (m_rect == null)
			m_rect = GetComponent<RectTransform>();

		Vector3 temp = m_rect.rect.size;
		// Only the width changes: 410 in story view, 340 otherwise. The height keeps the current
		// rect size.
		temp.x = ToolDialogueCreation.Instance.IsStoryView ? 410 : 340;
		m_rect.sizeDelta = temp;

		kidImage.gameObject.SetActive(ToolDialogueCreation.Instance.IsStoryView);
	}

	public void RestoreParent()
	{
		transform.SetParent(parentContainer);
	}

	public void SetColors()
	{
		Color col = isAlternative ? colAlternative : Color.white;
		imgColors.ForEach(b => b.color = col);
		// Re-shows the edit button that SetEditMode hides.
		btnEdit.gameObject.SetActive(true);
	}

	public void SetEditMode()
	{
		imgColors.ForEach(b => b.color = Color.yellow);
		btnEdit.gameObject.SetActive(false);
	}

	public void SetAlternativeColor()
	{
		imgColors.ForEach(b => b.color = colAlternative);
	}
}
