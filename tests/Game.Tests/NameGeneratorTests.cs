/*
 * Checks that the name generator's main words do not repeat over 90 draws after a reset, and that
 * a second reset makes earlier words available again, so the two sets of draws share at least one
 * word.
 */
using System.Collections.Generic;
using Xunit;

public class NameGeneratorTests : GameTest
{
    [Fact]
    public void MainWordsDoNotRepeatUntilResetRefillsThePool()
    {
        NameGenerator.Reset();
        var first = new HashSet<string>();
        for (int i = 0; i < 90; i++)
        {
            NameGenerator.RandomName(out string mainWord, out string descriptor);
            Assert.True(first.Add(mainWord), "repeated " + mainWord);
        }
        NameGenerator.Reset();
        var second = new HashSet<string>();
        for (int i = 0; i < 90; i++)
        {
            NameGenerator.RandomName(out string mainWord, out string descriptor);
            second.Add(mainWord);
        }
        Assert.True(second.Overlaps(first));
    }
}
