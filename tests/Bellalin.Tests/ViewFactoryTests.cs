/*
 * Checks that the view pool hands back a view released with SoftDestroy and never gives out a view
 * still in use. ModelView records its bound string so the test can see which model a reused view
 * holds.
 */
using System.Collections.Generic;
using Bellalin.Unity.Assets;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class ViewFactoryTests
    {
        /// <summary>A pooled view that keeps the model it was last bound to.</summary>
        public class ModelView : ViewBase<string>
        {
            public string Shown;

            protected override void OnInitialize()
            {
                // This keeps the last bound model, so the test can check that a reused view was
                // bound again.
                this.Shown = this.DataContext;
            }
        }

        [Fact]
        public void AViewHandedBackIsHandedOutAgainAndActiveOnesAreNot()
        {
            Engine.Reset();
            Engine.PersistentDataPath = ModelSetup.NewFolder();
            new GameObject("ViewPoolRoot");
            ViewFactory.Initialize();
            var prefab = Engine.NewPrefab("ModelPrefab", typeof(ModelView));
            var parent = new GameObject("Parent").transform;

            GameObject first = ViewFactory.CreateFromPool<string, ModelView>("first", prefab, ViewType.ChainLink1, parent);
            first.GetComponent<ModelView>().SoftDestroy();

            var handedOut = new HashSet<GameObject> { first };
            GameObject next = null;
            // The limit of 100 ends the loop if first is never returned, and Assert.Same then
            // fails.
            for (int i = 0; i < 100 && next != first; i++)
            {
                next = ViewFactory.CreateFromPool<string, ModelView>("next", prefab, ViewType.ChainLink1, parent);
                // HashSet.Add returns false for a view already seen, so any repeat other than
                // first fails.
                Assert.True(next == first || handedOut.Add(next), "an active view was handed out again");
            }

            Assert.Same(first, next);
            Assert.True(first.activeSelf);
            Assert.Same(parent, first.transform.parent);
            // A reused view is active again, sits under the requested parent and shows the newer
            // model.
            Assert.Equal("next", first.GetComponent<ModelView>().Shown);

            // Every pooled view is now in use: the next one is none of them.
            Assert.DoesNotContain(ViewFactory.CreateFromPool<string, ModelView>("more", prefab, ViewType.ChainLink1, parent), handedOut);
        }
    }
}
