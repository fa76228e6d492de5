// The engine's life cycle as the scripts rely on it: Start runs before the first Update, and a
// destroyed object stays until the frame ends, then equals null and is false.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineLifeCycleTests
    {
        private class Probe : MonoBehaviour
        {
            public readonly List<string> Calls = new List<string>();

            private void Start() => Calls.Add("Start");

            private void Update() => Calls.Add("Update");
        }

        [Fact]
        public void StartRunsBeforeFirstUpdateAndDestroyedObjectIsNullAfterTheFrame()
        {
            Engine.Reset(Scenes.NewRunFolder());
            var go = new GameObject("probe");
            var probe = go.AddComponent<Probe>();

            Engine.Step();
            Assert.Equal(new[] { "Start", "Update" }, probe.Calls);

            Object.Destroy(go);
            Assert.True(go != null);

            Engine.Step();
            Assert.True(go == null);
            Assert.False(go);
            Assert.False(probe);
            Assert.Empty(Engine.Errors);
        }
    }
}
