/*
 * Checks that ShowResult.aspx lists each option of a vote with its count and a bar image whose per
 * is its share.
 */
using System.Threading.Tasks;
using Xunit;

public class ShowResultTests
{
    // a vote with no votes yet has bars of 0
    [Theory]
    [InlineData(3, 1, 75, 25)]
    [InlineData(0, 0, 0, 0)]
    public async Task ShowResultListsEachOptionWithItsCountAndBar(int count1, int count2, int per1, int per2)
    {
        int id = Site.AddVote("result", 0, false, count1, count2);
        string html = await Site.Browser().GetStringAsync("ShowResult.aspx?id=" + id);
        // With counts 3 and 1 the shares of the total 4 are 75 and 25.
        Assert.Contains($"<td>result-1</td><td>{count1}</td><td><img src=\"Image.aspx?per={per1}\"", html);
        Assert.Contains($"<td>result-2</td><td>{count2}</td><td><img src=\"Image.aspx?per={per2}\"", html);
    }
}
