using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void BootSceneLoadsTheNextScene()
        {
            Scenes.Register();
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 5));
        }
    }
}
