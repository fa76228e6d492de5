/*
 * Shows one scenario's image and dialogue description as a list entry; clicking its button raises
 * ToolEvents.OnScenarioStartDialogue with that scenario.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioItemRuntime : MonoBehaviour
{
	public TextMeshProUGUI txtDesc;

	public RawImage sceneImage;

	public Button btnSelectScenario;

	public Scenario scenario;

	public void Init(Scenario _scenario, Texture texture2D)
	{
		sceneImage.texture = texture2D;
		scenario = _scenario;
		txtDesc.text = scenario.dialogue.dialogue_description;
		// Clearing listeners first keeps repeated Init calls from stacking handlers.
		btnSelectScenario.onClick.RemoveAllListeners();
		btnSelectScenario.onClick.AddListener(StartScenario);
	}

	private void StartScenario()
	{
		ToolEvents.OnScenarioStartDialogue?.Invoke(scenario);
	}
}
