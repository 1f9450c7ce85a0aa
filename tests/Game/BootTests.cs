using dalnevex.soccer;
using Sky;
using Xunit;

namespace Tests.Game
{
    public class BootTests
    {
        [Fact]
        public void BootCreatesAndDrivesTheManagers()
        {
            using (GameBoot boot = new GameBoot())
            {
                Assert.True(ManagerBehaviour.Initialized);
                Assert.True(Manager<GameStateManager>.Initialized);
                Assert.False(string.IsNullOrEmpty(SkyClient.installationID));
            }
        }
    }
}
