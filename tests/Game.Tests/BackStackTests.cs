using Xunit;

namespace Game.Tests
{
    public class BackStackTests
    {
        static BackStackObject Menu(string name)
        {
            var o = new BackStackObject();
            o.MenuName = name;
            return o;
        }

        [Fact]
        public void PushThenPopReturnsTheLatestMenu()
        {
            var stack = new BackStack();
            stack.add("MainMenu", Menu("MainMenu"));
            stack.add("SettingsMenu", Menu("SettingsMenu"));
            Assert.Equal("SettingsMenu", stack.pop().MenuName);
            Assert.Equal("MainMenu", stack.getPreviousMenuName());
        }
    }
}
