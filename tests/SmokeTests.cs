using System.Linq;
using UnityEngine;
using Xunit;

namespace Glow.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TwoClientsJoinAndSpawn()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Assert.NotNull(lan.server.Find("Alice"));
                Assert.NotNull(lan.clients[1].Find("Alice"));
            }
        }
    }
}
