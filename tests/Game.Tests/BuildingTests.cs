/*
 * Exercises destructible buildings. Parts collapse once their supports are gone, LOD objects swap
 * to a full base object, auto-hiders follow camera range, and a builder prepares a hand-made
 * tower. Scenes come either from the played game or from objects built with Child and Block. These
 * start inactive far off the road and are woken with SetActive(true) only after their fields are
 * set, so their wake code sees finished objects.
 */
using System.Linq;
using Game.Objects;
using Game.Objects.Buildings;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildingTests : EngineTest
    {
        // An object far off the road, built inactive and woken once set up, as a scene wakes.
        static GameObject Child(GameObject parent, string name, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                go.SetActive(false);
            }
            else
            {
                go.transform.SetParent(parent.transform, false);
            }
            // Only the root is placed at x 500; children sit at x 0 relative to it, so the whole
            // assembled scene stays off the road.
            go.transform.localPosition = new Vector3(parent == null ? 500 : 0, y, z);
            return go;
        }

        static GameObject Block(GameObject parent, string name, float y)
        {
            var go = Child(parent, name, y);
            // Each block is 4 by 3 by 4, so blocks centred at heights 1.5, 4.5 and 7.5 stack with
            // their faces touching.
            go.AddComponent<BoxCollider>().size = new Vector3(4, 3, 4);
            go.AddComponent<MeshRenderer>();
            return go;
        }

        [Fact]
        public void HouseCollapsesFromBelowAndCountsOnceHalfIsDown()
        {
            PlayGame();
            var info = GameInfo.Instance;
            // The house nearest the start is taken. Its parts named Floor0 form the ground floor,
            // and every other part rests above them.
            var house = Object.FindObjectsOfType<Building>().OrderBy(b => b.transform.position.z).First();
            var parts = house.GetComponentsInChildren<Part>();
            var lower = parts.Where(p => p.name == "Floor0").ToArray();
            var upper = parts.Except(lower).ToArray();
            var score = info.Score;

            lower[0].Hit(100, null);
            // Destroying one ground part fells the upper part whose first support it is. That part
            // gets a 700 mass rigidbody, but the building is not counted yet.
            var above = upper.Single(p => p.dependentParts[0] == lower[0]);
            Assert.False(above.IsAlive);
            Assert.Equal(700, above.GetComponent<Rigidbody>().mass);
            Assert.Equal(0, info.GetDestroyed(Destroyable.ObjectType.Building));

            lower[1].Hit(100, null);
            Assert.All(upper, p => Assert.False(p.IsAlive));
            Assert.Equal(1, info.GetDestroyed(Destroyable.ObjectType.Building));
            // The score rises by 10 for each of the four upper parts plus 50 for the building
            // itself, counted once.
            Assert.Equal(score + 4 * 10 + 50, info.Score);
        }

        [Fact]
        public void PartFallsWhenAllItsSupportsFallOrItsJointGoes()
        {
            PlayGame();
            var root = Child(null, "Ruin");
            var left = Block(root, "Left", 1.5f).AddComponent<Part>();
            var right = Block(root, "Right", 1.5f).AddComponent<Part>();
            var top = Block(root, "Top", 4.5f).AddComponent<Part>();
            // Top rests on both blocks, so it must stay up while either one stands.
            top.dependentParts = new[] { left, right };
            var hinged = Block(root, "Hinged", 7.5f).AddComponent<PartWithJoint>();
            root.SetActive(true);

            left.Hit(100, null);
            Assert.True(top.IsAlive);
            right.Hit(100, null);
            Assert.False(top.IsAlive);

            // The jointed part stays alive while its Joint exists. It falls once the joint is
            // destroyed, keeping its Rigidbody, and the checks are spread over frames to see that.
            Engine.Run(0.1f);
            Assert.True(hinged.IsAlive);
            Object.Destroy(hinged.GetComponent<Joint>());
            Engine.Run(0.1f);
            Assert.False(hinged.IsAlive);
            Assert.NotNull(hinged.GetComponent<Rigidbody>());
        }

        [Fact]
        public void LodSwapsToItsBaseObjectNearTheTankOrWhenHit()
        {
            PlayGame();
            var root = Child(null, "Lods");
            root.transform.position = Vector3.zero;
            // One LOD sits at z 300 and one at z 60. After about a second only the near one has
            // swapped to its base object, while a hit swaps the far one at once.
            var far = Lod(root, 300, out var farBase);
            var near = Lod(root, 60, out var nearBase);
            root.SetActive(true);
            // Neither base object is shown on wake, so each LOD starts as its light object.
            Assert.False(farBase.activeSelf || nearBase.activeSelf);

            Engine.Run(1.1f);
            Assert.True(nearBase.activeSelf && !near.gameObject.activeSelf);
            Assert.False(farBase.activeSelf);

            far.Hit(1, null);
            Assert.True(farBase.activeSelf);
        }

        static LOD Lod(GameObject root, float z, out GameObject full)
        {
            var lod = Child(root, "Lod", 0, z).AddComponent<LOD>();
            // Scenes.Set fills the serialized baseObject field, which has to be in place before
            // the root is activated.
            Scenes.Set(lod, "baseObject", full = Child(root, "Base", 0, z));
            return lod;
        }

        [Fact]
        public void AutoHidersHideOutOfCameraRangeAndLodAutoHiderSwapsNearTheTank()
        {
            PlayGame();
            var root = Child(null, "Hiders");
            root.transform.position = Vector3.zero;
            // Both hiders start 300 ahead, outside camera range, so after a second both are
            // expected to be inactive.
            var hider = Child(root, "Hider", 0, 300).AddComponent<AutoHider>();
            var lodHider = Child(root, "LodHider", 0, 300).AddComponent<LODAutoHider>();
            var lod = Block(lodHider.gameObject, "Lod", 0).AddComponent<Destroyable>();
            var full = Child(lodHider.gameObject, "Base");
            Scenes.Set(lodHider, "lodObject", lod);
            Scenes.Set(lodHider, "baseObject", full);
            root.SetActive(true);
            Assert.True(lod.gameObject.activeSelf && !full.activeSelf);

            Engine.Run(1.1f);
            Assert.False(hider.gameObject.activeSelf || lodHider.gameObject.activeSelf);

            var cameraZ = Camera.main.transform.position.z;
            // Once moved to 50 ahead of the camera, both wake, and the LOD hider also swaps its
            // lod object for the base.
            hider.transform.position = lodHider.transform.position = new Vector3(0, 0, cameraZ + 50);
            Engine.Run(1f);
            Assert.True(hider.gameObject.activeSelf && lodHider.gameObject.activeSelf);
            Assert.True(full.activeSelf && !lod.gameObject.activeSelf);

            // A position 20 units behind the camera also counts as out of range.
            hider.transform.position = new Vector3(0, 0, Camera.main.transform.position.z - 20);
            Engine.Run(1f);
            Assert.False(hider.gameObject.activeSelf);
        }

        [Fact]
        public void BuilderSetsMaterialPartsCollidersAndNearestSupport()
        {
            PlayGame();
            var root = Child(null, "Tower");
            var bottom = Block(root, "Bottom", 1.5f).AddComponent<Part>();
            var middle = Block(root, "Middle", 4.5f);
            var top = Block(root, "Top", 7.5f).AddComponent<Part>();
            // The sign has a mesh renderer but no box collider, and it is expected to end up with
            // a convex mesh collider.
            var sign = Child(root, "Sign", 1.5f, 20);
            sign.AddComponent<MeshRenderer>();
            var builder = root.AddComponent<Builder>();
            var material = new Material(Shader.Find("Standard"));
            Scenes.Set(builder, "material", material);
            root.SetActive(true);

            // The builder's steps run in this order: material, then parts and colliders, then
            // dependents, which look up the parts the previous step added.
            builder.SetMaterial();
            Assert.All(root.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(material, r.sharedMaterial));

            builder.SetPartsAndColliders();
            // An existing Part is not duplicated. The bare middle block gains a Part and keeps its
            // box collider, with no mesh collider added.
            Assert.Single(top.GetComponents<Part>());
            Assert.Null(middle.GetComponent<MeshCollider>());
            Assert.True(sign.GetComponent<MeshCollider>().convex);
            var part = middle.GetComponent<Part>();
            // Init is called by hand as the game would on wake, after which a new part has health
            // 10.
            part.Init(); // as the game wakes it
            Assert.Equal(10, part.Health);

            // Each part's support is the part directly below it: bottom has none, middle rests on
            // bottom, and top rests on middle.
            builder.SetDependents();
            Assert.Empty(bottom.dependentParts);
            Assert.Equal(new[] { bottom }, part.dependentParts);
            Assert.Equal(new[] { part }, top.dependentParts);
        }
    }
}
