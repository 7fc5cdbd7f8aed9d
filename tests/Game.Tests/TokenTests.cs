/*
 * Checks how the ID checker reads tokens from its settings JSON. A name in the google_play block
 * wins over the top-level params, and the other platform's block is not used. Names match
 * regardless of case, values are trimmed, and an unknown name gives "". An answer carrying an
 * error gives "" even for names it lists.
 */
using System.Linq;
using Dordevel.IDChecker;
using IDCheckerInternalDordevel;
using Xunit;

namespace Game.Tests
{
    public class TokenTests : EngineTest
    {
        [Fact]
        public void PlatformTokensComeFirstThenTheTopLevelParams()
        {
            DordevelIDSettings.Instance.SetJSON("{\"params\":{\"a\":\" top \",\"b\":\"top\"},\"platforms\":[" +
                "{\"platform\":\"amazon\",\"params\":{\"a\":\"amazon\"}},{\"platform\":\"google_play\",\"params\":{\"b\":\" gp \"}}]}");
            Assert.Equal(new[] { "top", "gp", "" }, new[] { "a", "B", "c" }.Select(DordevelIDChecker.GetTokenByName));
        }

        [Fact]
        public void AnErrorAnswerGivesNoTokens()
        {
            DordevelIDSettings.Instance.SetJSON("{\"error\":\"unknown bundle\",\"params\":{\"a\":\"x\"},\"platforms\":[]}");
            Assert.Equal("", DordevelIDChecker.GetTokenByName("a"));
        }
    }
}
