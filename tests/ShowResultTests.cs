using System.Threading.Tasks;
using Xunit;

public class ShowResultTests
{
    [Fact]
    public async Task ShowResultListsEachOptionWithItsCountAndBar()
    {
        int id = Site.AddVote("result", 0, false, 3, 1);
        string html = await Site.Browser().GetStringAsync("ShowResult.aspx?id=" + id);
        Assert.Contains("<td>result-1</td><td>3</td><td><img src=\"Image.aspx?per=75\"", html);
        Assert.Contains("<td>result-2</td><td>1</td><td><img src=\"Image.aspx?per=25\"", html);
    }

    [Fact]
    public async Task AVoteWithNoVotesYetHasBarsOfZero()
    {
        int id = Site.AddVote("unvoted", 0, false, 0, 0);
        string html = await Site.Browser().GetStringAsync("ShowResult.aspx?id=" + id);
        Assert.Contains("<td>unvoted-1</td><td>0</td><td><img src=\"Image.aspx?per=0\"", html);
        Assert.Contains("<td>unvoted-2</td><td>0</td><td><img src=\"Image.aspx?per=0\"", html);
    }
}
