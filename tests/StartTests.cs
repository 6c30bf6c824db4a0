using Example;
using polymorphic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void BootsToTheUnlockedMainMenuAndMovesThroughIt()
        {
            var host = Game.MainMenu();
            Assert.Contains("state Menu (was Console) | menu control on", host.Screen());
            Assert.Contains("> Play", host.Screen());

            host.Do("DownArrow");
            Assert.Contains("> Settings", host.Screen());
            host.Do("Return");
            Assert.Contains("SETTINGS", host.Screen());
            Assert.DoesNotContain("MAIN MENU", host.Screen());
        }
    }
}
