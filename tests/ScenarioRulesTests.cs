// The data model's rules that every job rests on: node membership of a phrase and the first
// free node ID.
using System.Linq;
using EnumsHolder;
using Xunit;

namespace Tests
{
    public class ScenarioRulesTests
    {
        /// <summary>
        /// Builds a phrase with the given ID whose node list is the given node IDs in order; node 0
        /// is the main node in these tests.
        /// </summary>
        private static jAtaka Phrase(int id, params int[] nodes)
        {
            return new jAtaka { ID = id, dialogue_node_ids = nodes.ToList() };
        }

        [Fact]
        public void MembershipTellsMainFromAlternativeNodes()
        {
            // Four membership shapes: [0] main only, [0, 1] main and one alternative, [2] one
            // alternative only, [1, 2] two alternatives.
            jAtaka mainOnly = Phrase(1, 0), shared = Phrase(2, 0, 1), altOnly = Phrase(3, 2), twoAlts = Phrase(4, 1, 2);

            Assert.True(mainOnly.BelongsOnlyToMainNode());
            // "Also" needs the main node plus another one, so a phrase only in node 0 answers
            // false here while [0, 1] answers true.
            Assert.False(mainOnly.BelongsAlsoToMainNode());
            Assert.False(mainOnly.BelongsOnlyInOneNodeAndNotTheMainNode());

            Assert.True(shared.BelongsToNode(1));
            Assert.False(shared.BelongsOnlyToNode(1));
            Assert.False(shared.BelongsOnlyToMainNode());
            Assert.True(shared.BelongsAlsoToMainNode());

            Assert.True(altOnly.BelongsOnlyToNode(2));
            Assert.False(altOnly.BelongsToNode(0));
            Assert.True(altOnly.BelongsOnlyInOneNodeAndNotTheMainNode());

            // Two alternatives fail the "only one node" check, and without node 0 they fail the
            // "also main" check too.
            Assert.False(twoAlts.BelongsOnlyInOneNodeAndNotTheMainNode());
            Assert.False(twoAlts.BelongsAlsoToMainNode());

            // A phrase built with no node list belongs to no node, not even the main one.
            Assert.False(new jAtaka().BelongsOnlyToNode(0));
        }

        [Fact]
        public void FirstAvailableNodeIdFillsTheGap()
        {
            var dialogue = new jDialogue();
            Assert.Equal(0, dialogue.GetFirstAvailableNodeID());

            // IDs added out of order, 3 then 0 then 1, leave 2 as the lowest free ID; with no
            // nodes at all the answer is 0.
            foreach (int id in new[] { 3, 0, 1 })
            {
                // Node 0 gets the MAIN type and every other node ALTERNATIVE.
                dialogue.AddNode(new jDialogueNode { ID = id, Type = id == 0 ? DialogueNodeType.MAIN : DialogueNodeType.ALTERNATIVE });
            }

            Assert.Equal(2, dialogue.GetFirstAvailableNodeID());
        }
    }
}
