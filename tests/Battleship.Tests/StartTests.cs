using Host;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void FirstStartReachesTheAgeGate()
        {
            var output = new StringWriter();
            var save = Path.Combine(Path.GetTempPath(), "bs-test-" + Guid.NewGuid());
            Scenes.Start(save);
            var commands = new Commands(output);
            commands.Run("wait 5");
            Assert.Contains("AgeGate", commands.Screen());
        }
    }
}
