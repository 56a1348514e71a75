/*
 * Fetches Image.aspx with several per values and checks the PNG's media type, its width read from
 * IHDR, and its fixed height of 15.
 */
using System.Threading.Tasks;
using Xunit;

public class ImageTests
{
    /// <summary>
    /// The expected widths are 1.5 pixels a percent, with 200 held to 150 and an empty or zero
    /// share giving 1.
    /// </summary>
    [Theory]
    [InlineData("?per=50", 75)]
    [InlineData("", 1)]
    [InlineData("?per=0", 1)]
    [InlineData("?per=200", 150)]
    public async Task ImageDrawsABarOfTheShare(string query, int width)
    {
        var response = await Site.Browser().GetAsync("Image.aspx" + query);
        Assert.Equal("image/Png", response.Content.Headers.ContentType.MediaType);
        byte[] png = await response.Content.ReadAsByteArrayAsync();
        // the PNG header's IHDR holds width and height, big-endian, at bytes 16 and 20
        Assert.Equal(width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
        Assert.Equal(15, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
    }
}
