using System;
using System.Net.Http;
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
}
