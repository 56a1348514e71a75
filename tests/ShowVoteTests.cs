/*
 * Checks ShowVote.aspx against votes made directly with Site.AddVote: which vote is shown and
 * which are linked, radio buttons or check boxes by type, and the counts a posted vote adds, read
 * back through Count. Option ids come from Site.Option.
 */
using System;
using System.Threading.Tasks;
using Xunit;

public class ShowVoteTests
{
    /// <summary>
    /// ExecuteScalar answers an object, hence the conversion to int.
    /// </summary>
    static int Count(int vote, int n) => Convert.ToInt32(Site.Sql("SELECT count FROM VoteItem WHERE id = @p0", Site.Option(vote, n)));

    [Fact]
    public async Task ShowVoteShowsTheActiveVoteAndLinksTheOthers()
    {
        int other = Site.AddVote("other", 0, true, 0);
        // Both votes are active; the test expects the one added later to be shown and the other
        // linked.
        int id = Site.AddVote("active", 0, true, 2, 1);
        string html = await Site.Browser().GetStringAsync("ShowVote.aspx");
        Assert.Contains("<span id=\"lblQuestion\">active</span>", html);
        Assert.Contains("type=\"radio\" name=\"rblOptions\" value=\"" + Site.Option(id, 2) + "\"", html);
        // 3 is the sum of the counts 2 and 1.
        Assert.Contains("<span id=\"lblTotalCount\">3</span>", html);
        Assert.Contains("<a href=\"ShowVote.aspx?id=" + other + "\">other</a>", html);
        Assert.DoesNotContain("id=\"panelNoVote\"", html);
    }

    [Fact]
    public async Task AMultiChoiceVoteShowsCheckBoxes()
    {
        int id = Site.AddVote("multi", 1, false, 0, 0);
        string html = await Site.Browser().GetStringAsync("ShowVote.aspx?id=" + id);
        // Check box names count from 0, so cblOptions$1 carries the second option.
        Assert.Contains("type=\"checkbox\" name=\"cblOptions$1\" value=\"" + Site.Option(id, 2) + "\"", html);
        Assert.DoesNotContain("type=\"radio\"", html);
    }

    [Fact]
    public async Task WithNoActiveVoteTheNoVotePanelShows()
    {
        // Turns off every vote in the shared database, not only ones this test made.
        Site.Sql("UPDATE Vote SET active = FALSE");
        string html = await Site.Browser().GetStringAsync("ShowVote.aspx");
        Assert.Contains("id=\"panelNoVote\"", html);
        Assert.DoesNotContain("id=\"panelMain\"", html);
    }

    [Fact]
    public async Task AVoteCountsOnceABrowser()
    {
        int id = Site.AddVote("single", 0, true, 0, 4);
        var browser = Site.Browser();
        string page = await browser.GetStringAsync("ShowVote.aspx");

        string voted = await Site.PostBack(browser, "ShowVote.aspx", page, "lbVote", ("rblOptions", Site.Option(id, 1).ToString()));
        Assert.Contains("alert('投票成功！')", voted);
        // 5 is the earlier 0 and 4 plus this one vote.
        Assert.Contains("<span id=\"lblTotalCount\">5</span>", voted);
        Assert.Equal(1, Count(id, 1));

        // This post reuses the first page's form, so only state the browser kept from the first
        // post sets it apart.
        string again = await Site.PostBack(browser, "ShowVote.aspx", page, "lbVote", ("rblOptions", Site.Option(id, 2).ToString()));
        Assert.Contains("alert('您已经投过票了，谢谢！')", again);
        Assert.Equal(4, Count(id, 2));
    }

    [Fact]
    public async Task AMultiChoiceVoteCountsEachCheckedOption()
    {
        int id = Site.AddVote("checked", 1, false, 0, 0, 0);
        var browser = Site.Browser();
        string page = await browser.GetStringAsync("ShowVote.aspx?id=" + id);
        string voted = await Site.PostBack(browser, "ShowVote.aspx?id=" + id, page, "lbVote",
            ("cblOptions$0", Site.Option(id, 1).ToString()), ("cblOptions$2", Site.Option(id, 3).ToString()));
        Assert.Contains("alert('投票成功！')", voted);
        Assert.Equal(new[] { 1, 0, 1 }, new[] { Count(id, 1), Count(id, 2), Count(id, 3) });
    }

    [Fact]
    public async Task AVoteWithNothingChosenIsRefused()
    {
        int id = Site.AddVote("empty", 0, false, 0);
        var browser = Site.Browser();
        string page = await browser.GetStringAsync("ShowVote.aspx?id=" + id);
        // No option field is posted at all.
        string refused = await Site.PostBack(browser, "ShowVote.aspx?id=" + id, page, "lbVote");
        Assert.Contains("alert('请至少选择一个选项！')", refused);
        Assert.Equal(0, Count(id, 1));
    }
}
