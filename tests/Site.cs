using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

// the tests share the site's one database, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the site that start.sh serves, and its database in MariaDB
static class Site
{
    // a new browser, with no cookies yet
    public static HttpClient Browser() => new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    // runs one statement in MariaDB with @p0, @p1, ... as its values; answers the first value it selects
    public static object Sql(string sql, params object[] values)
    {
        using var conn = new MySqlConnection("Server=127.0.0.1;Database=vote;User ID=vote;Password=vote");
        conn.Open();
        using var cmd = new MySqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    // a vote whose options, named question-1, question-2, ..., have these counts; answers its id
    public static int AddVote(string question, int type, bool active, params int[] counts)
    {
        int id = Convert.ToInt32(Sql("INSERT INTO Vote (question, start_date, end_date, type, active) " +
            "VALUES (@p0, '2026-01-01', '2026-12-31', @p1, @p2) RETURNING id", question, type, active));
        for (int i = 0; i < counts.Length; i++)
            Sql("INSERT INTO VoteItem (vote_id, content, count) VALUES (@p0, @p1, @p2)", id, question + "-" + (i + 1), counts[i]);
        return id;
    }

    // the id of option n (from 1) of a vote
    public static int Option(int vote, int n) =>
        Convert.ToInt32(Sql("SELECT id FROM VoteItem WHERE vote_id = @p0 ORDER BY id LIMIT 1 OFFSET @p1", vote, n - 1));

    // posts the form of a page back as a browser does when a link button is clicked: with its hidden
    // fields, text boxes and checked boxes, these fields changed, and target as __EVENTTARGET
    public static async Task<string> PostBack(HttpClient browser, string url, string html, string target,
        params (string Name, string Value)[] changed)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, "<input [^>]*>"))
        {
            string Attribute(string name) => WebUtility.HtmlDecode(Regex.Match(input.Value, " " + name + "=\"([^\"]*)\"").Groups[1].Value);
            if (Attribute("type") is "hidden" or "text" || input.Value.Contains("checked=\"checked\""))
                fields[Attribute("name")] = Attribute("value");
        }
        foreach (var (name, value) in changed)
            if (value == null) fields.Remove(name); else fields[name] = value;
        fields["__EVENTTARGET"] = target;
        var response = await browser.PostAsync(url, new FormUrlEncodedContent(fields));
        return await response.Content.ReadAsStringAsync();
    }
}
