using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstRunShowsTheBoardTheCardsAndTheTutorial()
        {
            Assert.NotNull(engine.environment);
            Assert.Contains("Main", scene.VisibleScreens());
            Assert.Contains("Lumberjack", scene.Buttons().Keys);
            Assert.Equal(1, vals.getCurrentLevel());
        }
    }
}
