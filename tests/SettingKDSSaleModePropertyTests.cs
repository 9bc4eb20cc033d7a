/*
 * End-to-end tests of the KDS sale-mode settings page. Each test reseeds the database with Sql,
 * loads the page with Get, and submits it with Post, which rebuilds the browser's form from the
 * last response. The html field holds that response, and every parser (Form, Value, Error,
 * Banners, Links) reads it, so each call depends on the Get or Post before it. The client keeps
 * cookies, and the later Gets of ?page=n rely on the shop chosen earlier in Report. Settings reads
 * the saved rows straight from the table to check what a save wrote.
 */
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

/// <summary>
/// Drives the page over HTTP as a browser does, against the site and the database that run.sh starts.
/// </summary>
public class SettingKDSSaleModePropertyTests
{
    /// <summary>
    /// Get appends a query such as ?page=2 to this address, and Post always posts back to it
    /// without a query.
    /// </summary>
    private const string Url = "http://127.0.0.1:8080/settingKDSSaleModeProperty.aspx";

    // Shops 2 and 3 are listed, sale modes 1 and 2, and shop 2 has a saved row for sale mode 1.
    private const string Seed = @"
        DELETE FROM property; DELETE FROM productlevel; DELETE FROM salemode; DELETE FROM printers; DELETE FROM kds_salemodepropertysetting;
        INSERT INTO property VALUES (1);
        INSERT INTO productlevel VALUES (1, 'HQ', 'Head Office', 0, 0), (2, 'S01', 'Siam', 1, 0), (3, 'S02', 'Chiang Mai', 1, 0), (4, 'S03', 'Phuket', 1, 1);
        INSERT INTO salemode VALUES (1, 'Dine In', 0), (2, 'Take Away', 0), (3, 'Delivery', 1);
        INSERT INTO printers VALUES (-1, 'None', 0), (1, 'Kitchen', 0), (2, 'Bar', 1);
        INSERT INTO kds_salemodepropertysetting VALUES (2, 1, 5, 10, 3, 1, 2, 1, 1, 1);";

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty cookie jar.
    /// </summary>
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    /// <summary>
    /// Holds the last response body and stays empty until the first Get or Post.
    /// </summary>
    private string html = "";

    /// <summary>
    /// Runs the statements and returns the first column of the rows, joined by ';'.
    /// </summary>
    private static string Sql(string sql)
    {
        using var conn = new MySqlConnection("Server=127.0.0.1;Database=kds;Uid=kds;Pwd=kds");
        conn.Open();
        // Only the first result set is read. For the seed's DELETE and INSERT batch, Read finds no
        // rows and the result is "".
        using var reader = new MySqlCommand(sql, conn).ExecuteReader();
        var rows = new List<string>();

        while (reader.Read())
        {
            // GetString needs a text column, which is why Settings wraps its columns in CONCAT_WS.
            rows.Add(reader.GetString(0));
        }

        return string.Join(";", rows);
    }

    private static string Settings()
    {
        // Sorted by shop, then by sale mode. The seed row comes back as
        // "2,1,5.00,10.00,3.00,1,2,1,1,1".
        return Sql("SELECT CONCAT_WS(',', ProductLevelID, SaleMode, KDSHeaderWarningTime, KDSHeaderCriticalTime, DisplayTimeInScreenAfterFinish, IsPrintToPrinter, IsPrintSummaryToPrinter, SummaryPrinterID, InsertDataToKDSTransactionAfterPaid, KDSSummaryType) FROM kds_salemodepropertysetting ORDER BY ProductLevelID, SaleMode");
    }

    private void Get(string query = "")
    {
        // Blocks on the request. A non-success status makes GetStringAsync fail, so the html field
        // keeps its old value.
        this.html = this.client.GetStringAsync(Url + query).Result;
    }

    /// <summary>
    /// The fields that a browser posts from the last page, in document order: the hidden fields,
    /// the text boxes and each list's selected option, or its first when none is selected.
    /// </summary>
    private List<KeyValuePair<string, string>> Form()
    {
        var form = new List<KeyValuePair<string, string>>();

        // A single alternation scan keeps document order. An input matches only when its type
        // attribute comes first, and a select only when its name comes first. Buttons are skipped
        // here, and Post adds the pressed one itself.
        foreach (Match m in Regex.Matches(this.html, "<input type=['\"](?:text|hidden)['\"][^>]*>|<select name=['\"](\\w+)['\"][^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // Group 1 succeeds only on the select branch.
            if (m.Groups[1].Success)
            {
                var options = Regex.Matches(m.Groups[2].Value, "<option ([^>]*)>").Select(o => o.Groups[1].Value);
                // With no selected option, the first option's value is used, as a browser would
                // post it.
                form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, Attribute(options.FirstOrDefault(o => o.Contains("selected")) ?? options.First(), "value")));
            }
            else
            {
                // A missing value attribute gives "", because a failed match yields an empty
                // group.
                form.Add(new KeyValuePair<string, string>(Attribute(m.Value, "name"), Attribute(m.Value, "value")));
            }
        }

        return form;
    }

    private static string Attribute(string tag, string name)
    {
        // Decoding turns entities such as &amp; back into the characters a browser sends.
        return WebUtility.HtmlDecode(Regex.Match(tag, "\\b" + name + "=['\"]([^'\"]*)['\"]").Groups[1].Value);
    }

    /// <summary>
    /// The values of one field joined by commas, as Request.Form gives them.
    /// </summary>
    private string Value(string name)
    {
        // One part per row, so an empty box leaves an empty part. For example, "5.00," means row
        // 2's box is blank.
        return string.Join(",", this.Form().Where(f => f.Key == name).Select(f => f.Value));
    }

    /// <summary>
    /// Presses a button of the last page, with each change setting the row-th field of that name.
    /// </summary>
    private void Post(string button, params (string name, int row, string value)[] changes)
    {
        var form = this.Form();

        foreach (var change in changes)
        {
            // Finds the position of the row-th field with that name. For example, ("txtWarning",
            // 1, "4") finds the second txtWarning. A row past the last occurrence makes ElementAt
            // throw.
            int index = form.Select((f, i) => (f, i)).Where(p => p.f.Key == change.name).ElementAt(change.row).i;
            // Replaced in place, so the field order the page expects is kept.
            form[index] = new KeyValuePair<string, string>(change.name, change.value);
        }

        // Only the pressed button is added, with its caption scraped from the page. This needs
        // name to come before value, both in double quotes.
        form.Add(new KeyValuePair<string, string>(button, Regex.Match(this.html, "name=\"" + button + "\" value=\"([^\"]*)\"").Groups[1].Value));
        // The body is read whatever the status, so error pages still reach Error.
        this.html = this.client.PostAsync(Url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    private string Error()
    {
        // Gives "" when the label is empty or absent.
        return Regex.Match(this.html, "<span id=\"lbError\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value;
    }

    private string Banners()
    {
        // One entry per shop banner, in page order.
        return string.Join(";", Regex.Matches(this.html, "Shop : ([^<]*)</td>").Select(m => m.Groups[1].Value));
    }

    /// <summary>
    /// The page links as "text>page", the current page as its number.
    /// </summary>
    private string Links()
    {
        string links = Regex.Match(this.html, "<td align='right' colspan='11'>(.*?)</td>").Groups[1].Value;
        // Each link becomes " text>page ". The current page is plain text and stays a bare number,
        // so "1 2>2" means page 1 with a link to page 2.
        links = Regex.Replace(links, "<a href='settingKDSSaleModeProperty.aspx\\?page=(\\d+)' onClick='submitForm\\(\\);'>([^<]*)</a>", " $2>$1 ");

        return Regex.Replace(links, "\\s+", " ").Trim();
    }

    private void Report(string shopID)
    {
        // A fresh Get supplies the form that btnReport is posted from.
        this.Get();
        // "-1" is the All Shop option.
        this.Post("btnReport", ("ddListShop", 0, shopID));
    }

    [Fact]
    public void OpenShowsThaiLabelsAndTheShopsThatAreListed()
    {
        Sql(Seed);
        this.Get();

        Assert.Contains("<span id=\"Label3\">ระบุร้านค้า :</span>", this.html);
        Assert.Contains("name=\"btnReport\" value=\"เรียกดู\"", this.html);
        // HQ and Phuket stay out of the list, and All Shop comes first.
        Assert.Equal("-1 All Shop;2 Siam;3 Chiang Mai", string.Join(";", Regex.Matches(this.html, "<option (?:selected=\"selected\" )?value=\"([^\"]*)\">([^<]*)<").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value)));
        Assert.Equal("", this.Error());
    }

    [Fact]
    public void CreateReportShowsARowPerSaleModeWithTheSavedValues()
    {
        Sql(Seed);
        this.Report("2");

        Assert.Equal("S01 Siam", this.Banners());
        // Row IDs are shop_salemode. Sale mode 3 gets no row.
        Assert.Equal("2_1,2_2", this.Value("hdRowID"));
        Assert.Equal("5.00,", this.Value("txtWarning"));
        Assert.Equal("10.00,", this.Value("txtCritical"));
        Assert.Equal("3.00,", this.Value("txtTimeAfterFinish"));
        // Row 2 has no saved row, so its lists fall back to their first options, such as -1 for
        // the summary printer.
        Assert.Equal("1,0|2,0|1,-1|1,0|1,0", string.Join("|", new[] { "printToPrinter", "printSummaryToPrinter", "summary_printer", "insertDataToKDS", "kdsSummary" }.Select(this.Value)));
        // Only the saved row's five lists carry a selected option.
        Assert.Equal(5, Regex.Matches(this.html, "selected>").Count);
        Assert.Contains("name=\"btnSave1\"", this.html);
        Assert.Contains("name=\"btnSave2\"", this.html);

        // Reporting from the grid page with All Shop lists both shops.
        this.Post("btnReport", ("ddListShop", 0, "-1"));

        Assert.Equal("S01 Siam;S02 Chiang Mai", this.Banners());
    }

    [Fact]
    public void SaveWritesTheGridAndReloadsPageOne()
    {
        Sql(Seed);
        this.Report("2");
        // Pressing btnSave1 writes every row of the grid. "1,000" is stored as 1000.
        this.Post("btnSave1", ("txtWarning", 0, "1,000"), ("txtWarning", 1, "4"), ("txtCritical", 1, "8.5"), ("printToPrinter", 1, "1"), ("summary_printer", 1, "1"), ("kdsSummary", 0, "0"));

        // The blank time box of row 2 is saved as 2.00.
        Assert.Equal("2,1,1000.00,10.00,3.00,1,2,1,1,0;2,2,4.00,8.50,2.00,1,0,1,0,0", Settings());
        Assert.Contains("alert('แก้ไขข้อมูลสำเร็จ');window.location.href='settingKDSSaleModeProperty.aspx?page=1';", this.html);

        // The shop chosen in the session is kept when page 1 is loaded again.
        this.Get("?page=1");

        Assert.Equal("1000.00,4.00", this.Value("txtWarning"));
        Assert.Equal("1,1", this.Value("summary_printer"));
        Assert.Equal("0,0", this.Value("kdsSummary"));
    }

    [Fact]
    public void PageLinksShowTheShopsOfThatPage()
    {
        // The MariaDB sequence table adds 60 shops, 11 to 70, for 62 in all.
        Sql(Seed + "INSERT INTO productlevel SELECT seq + 10, CONCAT('P', seq), CONCAT('Shop ', seq), 1, 0 FROM seq_1_to_60;");
        this.Report("-1");

        Assert.Equal(50, this.Banners().Split(';').Length);
        Assert.Equal("1 2>2", this.Links());

        this.Get("?page=2");

        // Page 1 holds S01, S02 and P1 to P48, which leaves P49 to P60 for page 2.
        Assert.Equal(string.Join(";", Enumerable.Range(49, 12).Select(i => "P" + i + " Shop " + i)), this.Banners());
        Assert.Equal("1>1 2", this.Links());
    }

    [Fact]
    public void EmptyPropertyTableIsReported()
    {
        Sql(Seed + "DELETE FROM property;");
        this.Get();

        Assert.NotEqual("", this.Error());
    }

    [Fact]
    public void ReportWithoutShopsOrSaleModes()
    {
        Sql(Seed + "DELETE FROM salemode;");
        this.Report("2");

        Assert.Equal("S01 Siam", this.Banners());
        // Without sale modes the shop still gets a banner but no save buttons.
        Assert.DoesNotContain("btnSave", this.html);

        Sql("DELETE FROM productlevel;");
        this.Report("-1");

        // With no shops at all, the grid shows its single empty-data cell.
        Assert.Contains("<td colspan='10' align='center'>ไม่มีข้อมูล</td>", this.html);
    }

    [Fact]
    public void EmptyBoxesGetDefaultsAndSavingAgainKeepsOneRowEach()
    {
        Sql(Seed);
        this.Report("2");
        // Blank warning and critical boxes become 0.00. The time box becomes 2.00, and row 2's
        // lists save their defaults.
        this.Post("btnSave2", ("txtWarning", 0, ""), ("txtCritical", 0, ""), ("txtTimeAfterFinish", 0, ""));

        Assert.Equal("2,1,0.00,0.00,2.00,1,2,1,1,1;2,2,0.00,0.00,2.00,0,0,-1,0,0", Settings());

        this.Get("?page=1");
        // Saving again updates the existing rows instead of adding new ones.
        this.Post("btnSave2", ("txtWarning", 0, "1"));

        Assert.Equal("2,1,1.00,0.00,2.00,1,2,1,1,1;2,2,0.00,0.00,2.00,0,0,-1,0,0", Settings());
    }

    [Fact]
    public void NonNumberIsReportedAndNothingIsWritten()
    {
        Sql(Seed);
        this.Report("2");
        // The valid "6" on row 1 is not written either, because the bad "x" fails the save before
        // anything is stored.
        this.Post("btnSave1", ("txtWarning", 0, "6"), ("txtTimeAfterFinish", 1, "x"));

        Assert.StartsWith("Input string was not in a correct format.", this.Error());
        Assert.Equal("2,1,5.00,10.00,3.00,1,2,1,1,1", Settings());
    }

    [Fact]
    public void PageWithoutAChosenShopIsReported()
    {
        Sql(Seed);
        // A fresh session that was never given a shop gets an error and no grid.
        this.Get("?page=1");

        Assert.NotEqual("", this.Error());
        Assert.Equal("", this.Banners());
    }

    [Fact]
    public void PageLinksComeInWindowsOfFive()
    {
        // There are 562 shops at 50 per page, which makes 12 pages.
        Sql(Seed + "INSERT INTO productlevel SELECT seq + 10, CONCAT('P', seq), CONCAT('Shop ', seq), 1, 0 FROM seq_1_to_560;");
        this.Report("-1");
        this.Get("?page=7");

        // Pages 6 to 10 form the window, with "..." links to 5 before it and to 11 after it.
        Assert.Equal("first >1 ... >5 6>6 7 8>8 9>9 10>10 ...>11 last>12", this.Links());

        this.Get("?page=10");

        Assert.Equal("first >1 ... >5 6>6 7>7 8>8 9>9 10 ...>11 last>12", this.Links());

        this.Get("?page=12");

        // The last window holds only 11 and 12, so there is no trailing "..." or last link.
        Assert.Equal("first >1 ... >10 11>11 12", this.Links());
    }
}
