using System.IO;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class BootTests
    {
        private readonly GameFixture fixture;

        public BootTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void GameBootsAndWritesItsConfig()
        {
            fixture.Frames(5);
            Assert.True(File.Exists("Config/gameConfig.ini"));
        }
    }
}
