/*
 * Drives ManageVote.aspx as a browser would, posting each form back through Site.PostBack and
 * checking both the rendered grids and the tables read with Site.Sql. Link and Name read their
 * targets and field names out of the html of the step before, so every step must pass on the html
 * it got back. Questions carry a new Guid because all tests share one database.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class ManageVoteTests
{
    // the __EVENTTARGET of the link named text in the row of grid whose hidden field holds id
    static string Link(string html, string grid, object id, string text) => Regex.Match(html, "id=\"" + grid +
        "_[^\"]*\" type=\"hidden\" value=\"" + id + "\"[\\s\\S]*?__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + text + "</a>").Groups[1].Value;

    // the name under which the row in edit mode posts its control id
    static string Name(string html, string id) => Regex.Match(html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

    /// <summary>
    /// ExecuteScalar answers null when no row matches, which the Assert.Null checks below rely on.
    /// </summary>
    static object VoteID(string question) => Site.Sql("SELECT id FROM Vote WHERE question = @p0", question);

    [Fact]
    public async Task AVoteCanBeAddedEditedAndDeleted()
    {
        var browser = Site.Browser();
        string question = "managed " + Guid.NewGuid(), changed = "changed " + Guid.NewGuid();
        string html = await browser.GetStringAsync("ManageVote.aspx");
        // The add link comes first; the second postback then sends the add form's text boxes with
        // only the multi box checked.
        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAddVote");
        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAdd", ("tbQuestionAdd", question),
            ("tbStartdateAdd", "2026-03-01"), ("tbEnddateAdd", "2026-03-31"), ("cbMultiAdd", "on"));
        object id = VoteID(question);
        // The two yes/no cells, 是 and 否, follow the multi box that was checked and the active box
        // that was not.
        Assert.Matches(question + "\\s*</td><td>2026-03-01</td><td>2026-03-31</td><td>是</td><td>否</td>", html);
        Assert.DoesNotContain("id=\"panelAddVote\"", html);

        // Link's lazy match takes the first 编辑 link after the hidden field holding this vote's id;
        // with no match it answers an empty string.
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", id, "编辑"));
        // A null value removes the field, as a browser leaves an unchecked box out of its post, so
        // multi turns off while active turns on.
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", id, "更新"),
            (Name(html, "tbQuestion"), changed), (Name(html, "tbStartdate"), "2026-04-01"), (Name(html, "tbEnddate"), "2026-04-30"),
            (Name(html, "cbMultiEdit"), null), (Name(html, "cbActiveEdit"), "on"));
        Assert.Matches(changed + "\\s*</td><td>2026-04-01</td><td>2026-04-30</td><td>否</td><td>是</td>", html);

        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", id, "编辑"));
        // Only a row in edit mode renders a control named with $tbQuestion, so these two checks
        // show that 取消 leaves edit mode.
        Assert.Contains("$tbQuestion\"", html);
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", id, "取消"));
        Assert.DoesNotContain("$tbQuestion\"", html);

        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", id, "删除"));
        Assert.DoesNotContain(changed, html);
        Assert.Null(VoteID(changed));
    }

    [Fact]
    public async Task AVotesOptionsCanBeAddedEditedAndDeleted()
    {
        var browser = Site.Browser();
        // A single-choice, inactive vote with no options, so the two added below are its first and
        // second.
        int vote = Site.AddVote("options " + Guid.NewGuid(), 0, false);
        string html = await browser.GetStringAsync("ManageVote.aspx");
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", vote, "选项"));
        Assert.Contains("id=\"panelOption\"", html);

        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAddOption", ("tbNewOption", "first"));
        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAddOption", ("tbNewOption", "second"));
        // Site.Option orders by id, so 1 and 2 are the options in the order they were added.
        int first = Site.Option(vote, 1), second = Site.Option(vote, 2);
        Assert.Matches("value=\"" + first + "\" />first\\s*</td>[\\s\\S]*value=\"" + second + "\" />second\\s*</td>", html);

        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgOptions", first, "编辑"));
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgOptions", first, "更新"),
            (Name(html, "tbContentEdit"), "renamed"));
        Assert.Matches("value=\"" + first + "\" />renamed\\s*</td>", html);

        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgOptions", second, "删除"));
        Assert.DoesNotContain(">second", html);
        // MariaDB answers COUNT(*) as a long, hence 1L.
        Assert.Equal(1L, Site.Sql("SELECT COUNT(*) FROM VoteItem WHERE vote_id = @p0", vote));

        // deleting the vote whose options are shown closes them and selects no other vote, such as the next one
        Site.AddVote("next " + Guid.NewGuid(), 0, false);
        html = await Site.PostBack(browser, "ManageVote.aspx", html, Link(html, "dgVotes", vote, "删除"));
        Assert.DoesNotContain("id=\"panelOption\"", html);
        Assert.DoesNotContain("LightBlue", html);
    }

    [Fact]
    public async Task ADateThatMariaDBRejectsIsShownAndAddsNoVote()
    {
        var browser = Site.Browser();
        string question = "bad date " + Guid.NewGuid();
        string html = await browser.GetStringAsync("ManageVote.aspx");
        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAddVote");
        html = await Site.PostBack(browser, "ManageVote.aspx", html, "lbAdd", ("tbQuestionAdd", question),
            ("tbStartdateAdd", "someday"), ("tbEnddateAdd", "2026-03-31"));
        // The text is MariaDB's own error about the start date, shown on the page.
        Assert.Contains("Incorrect datetime value: 'someday'", html);
        Assert.Null(VoteID(question));
    }

    [Fact]
    public async Task ReturnGoesBackToShowVote()
    {
        var browser = Site.Browser();
        string html = await Site.PostBack(browser, "ManageVote.aspx", await browser.GetStringAsync("ManageVote.aspx"), "lbReturn");
        Assert.Contains("<title>网上投票</title>", html);
    }
}
