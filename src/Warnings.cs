/// <summary>
/// Names thirty-seven cases covering deletions, empty text, character limits, JSON errors, saving,
/// quitting and preview availability. Members are declared in case-insensitive alphabetical order,
/// and their implicit integer values follow that order, so inserting an entry shifts the value of
/// every later member.
/// </summary>
public enum Warnings
{
	AboutToQuit,
	AlternativesExistsInMoreThanTwoMainPhrases,
	AlternativesNotEqualMainPhrases,
	charactersLimit,
	charactersMinLimit,
	CloseEditingAtaka,
	DeleteAlternativeAtaka,
	DeleteAtaka,
	DeleteAtakesWarning,
	DeleteBasicNodeWarning,
	DeleteDialogue,
	DeleteLastMainAtaka,
	DeleteNodeWarning,
	DeleteScenario,
	DeselectCharacterWarning,
	EditingNewAtaka,
	EditScenario,
	EmptyAtakaText,
	EmptyDialogueDescText,
	EmptyDialogueTitleText,
	EmptyPhraseText,
	few_nodes,
	few_phrases,
	JsonError,
	KidsHasCommonName,
	KidsHasNoName,
	mainAtakesWithAlternativesError_1,
	mainAtakesWithAlternativesError_2,
	new_node_few_phrases,
	null_phrases,
	OnExitWarning,
	OnSuccessSaved,
	PreviewMainDialogueUnavailable,
	PreviewUnavailable,
	ReturnFromAlternativeAtakaToMainAtaka,
	ThereAreLessAlternatives,
	TotalMainAndAlternativesLimit
}
