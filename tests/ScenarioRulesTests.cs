// The data model's rules that every job rests on: node membership of a phrase, the first free
// node ID, the node ID shift after a node is deleted, and a scenario stored and read back.
using System.Collections.Generic;
using System.Linq;
using EnumsHolder;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScenarioRulesTests
    {
        private static jAtaka Phrase(int id, params int[] nodes)
        {
            return new jAtaka { ID = id, dialogue_node_ids = nodes.ToList() };
        }

        [Fact]
        public void MembershipTellsMainFromAlternativeNodes()
        {
            jAtaka mainOnly = Phrase(1, 0), shared = Phrase(2, 0, 1), altOnly = Phrase(3, 2), twoAlts = Phrase(4, 1, 2);

            Assert.True(mainOnly.BelongsOnlyToMainNode());
            Assert.False(mainOnly.BelongsAlsoToMainNode());
            Assert.False(mainOnly.BelongsOnlyInOneNodeAndNotTheMainNode());

            Assert.True(shared.BelongsToNode(1));
            Assert.False(shared.BelongsOnlyToNode(1));
            Assert.False(shared.BelongsOnlyToMainNode());
            Assert.True(shared.BelongsAlsoToMainNode());

            Assert.True(altOnly.BelongsOnlyToNode(2));
            Assert.False(altOnly.BelongsToNode(0));
            Assert.True(altOnly.BelongsOnlyInOneNodeAndNotTheMainNode());

            Assert.False(twoAlts.BelongsOnlyInOneNodeAndNotTheMainNode());
            Assert.False(twoAlts.BelongsAlsoToMainNode());

            Assert.False(new jAtaka().BelongsOnlyToNode(0));
        }

        [Fact]
        public void FirstAvailableNodeIdFillsTheGap()
        {
            var dialogue = new jDialogue();
            Assert.Equal(0, dialogue.GetFirstAvailableNodeID());

            foreach (int id in new[] { 3, 0, 1 })
            {
                dialogue.AddNode(new jDialogueNode { ID = id, Type = id == 0 ? DialogueNodeType.MAIN : DialogueNodeType.ALTERNATIVE });
            }

            Assert.Equal(2, dialogue.GetFirstAvailableNodeID());
        }

        [Fact]
        public void DeletingANodeDropsItsOwnPhrasesAndShiftsTheHigherIds()
        {
            // Nodes 0..3; node 2 is deleted exactly as DialoguePhrasesCreation.JustDeleteNode does it.
            var atakes = new List<jAtaka>
            {
                Phrase(1, 0), Phrase(2, 0, 2), Phrase(3, 2), Phrase(4, 0, 2, 3), Phrase(5, 3), Phrase(6, 1)
            };
            var nodes = Enumerable.Range(0, 4).Select(i => new jDialogueNode { ID = i }).ToList();
            int nodeID = 2;

            atakes.RemoveAll(b => b.BelongsOnlyToNode(nodeID));
            atakes.ForEach(b => b.DecreaseNodeID(nodeID));
            atakes.ForEach(b => b.RemoveNodeIDandDecreaseTheRest(nodeID));
            nodes.Remove(nodes.Find(b => b.ID == nodeID));
            nodes.ForEach(b => b.DecreaseNodeID(nodeID));

            Assert.Equal(new[] { 1, 2, 4, 5, 6 }, atakes.Select(a => a.ID));
            Assert.Equal(new[] { "0", "0", "0,2", "2", "1" }, atakes.Select(a => string.Join(",", a.dialogue_node_ids)));
            Assert.Equal(new[] { 0, 1, 2 }, nodes.Select(n => n.ID));
        }

        [Fact]
        public void ScenarioSurvivesJsonAndIdsFollowTheirStoredStrings()
        {
            var ataka = new jAtaka
            {
                ID = 7, CharacterID = 0, ataka_text = "Γεια", isAlternative = true, body_animation = 3,
                facial_expression = 2, facial_expression_weight = 0.5f, lookAtTargetId = 1, next_ataka_id = "8",
                dialogue_node_ids = new List<int> { 0, 1 }
            };
            var scenario = new Scenario
            {
                scenarioID = "s1",
                scene = new jScene { scene_id = "3", scene_name = "gym" },
                dialogue = new jDialogue
                {
                    dialogue_title = "Title", first_ataka_id = "7", scene_id = "3",
                    characters_positions = new List<jCharacterPosition> { new jCharacterPosition { character_id = 2, character_name = "Nikos", scene_position = 1 } },
                    nodes = new List<jDialogueNode> { new jDialogueNode { ID = 0 }, new jDialogueNode { ID = 1, Type = DialogueNodeType.ALTERNATIVE } }
                },
                atakes = new List<jAtaka> { ataka }
            };

            string json = JsonUtility.ToJson(scenario);
            Scenario back = JsonUtility.FromJson<Scenario>(json);

            Assert.Contains("\"ataka_id\":\"7\"", json);
            Assert.Contains("\"character_id\":\"0\"", json);
            Assert.DoesNotContain("\"ID\":7", json);
            Assert.DoesNotContain("CharacterID", json);
            Assert.Equal(json, JsonUtility.ToJson(back));

            jAtaka read = back.atakes.Single();
            Assert.Equal(7, read.ID);
            Assert.Equal(0, read.CharacterID);
            Assert.Equal(new[] { 0, 1 }, read.dialogue_node_ids);
            Assert.Equal(0.5f, read.facial_expression_weight);
            Assert.Equal(3, back.scene.GetSceneID());
            Assert.Equal("Nikos", back.dialogue.characters_positions.Single().character_name);
            Assert.Equal(DialogueNodeType.ALTERNATIVE, back.dialogue.nodes[1].Type);

            read.ataka_id = "12";
            read.character_id = string.Empty;
            Assert.Equal(12, read.ID);
            Assert.Equal(-1, read.CharacterID);
        }
    }
}
