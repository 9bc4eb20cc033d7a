using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Preferences_settingKDSSaleModeProperty : System.Web.UI.Page
{
    /// <summary>
    /// Page_Load replaces this with the connection from db.EstablishConnection, and every query on
    /// the page then shares that one connection until Page_Unload closes it. Page_Load runs before
    /// any button handler in the page lifecycle, so the save and report handlers see the
    /// established connection.
    /// </summary>
    private MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection();
    private POSMySQL.POSControl.CDBUtil db = new POSMySQL.POSControl.CDBUtil();
    private ClsGenTable.genTable generate = new ClsGenTable.genTable();
    private ClsService.PropertyService property = new ClsService.PropertyService();
    private ClsUtils.Utils util = new ClsUtils.Utils();
    private BackOfficeClass.Configuration.CCategory getInfo = new BackOfficeClass.Configuration.CCategory();
    /// <summary>
    /// Holds the client script that saveData registers after a successful save: an alert followed
    /// by a redirect to page 1.
    /// </summary>
    public string script = "";
    /// <summary>
    /// Set on every request from the HeadOrBranch column of the first row of the property table.
    /// </summary>
    public string headOrBranch = "";
    public string columnHeaderColor = "#507093";
    public string summaryColor = "#EBEBEB";

    /// <summary>
    /// Runs on every request and always hides both save buttons first; only
    /// createKDSSaleModePropertySettingTable makes them visible again. The grid itself is built
    /// here only on a non-postback request that carries a page query value, which is how the pager
    /// links and the redirect after saving arrive.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lbError.Text = "";

        // Language 2 selects the Thai labels throughout the page, and any other value gives
        // English. A session with no language yet defaults to 2.
        if (Session["LangID"] == null)
        {
            Session["LangID"] = 2;
        }

        try
        {
            string sql = "SELECT * FROM property";
            int lang = Convert.ToInt32(Session["LangID"]);

            this.setTheme(lang);

            btnSave1.Visible = false;
            btnSave2.Visible = false;
            this.conn = db.EstablishConnection();
            DataTable dt = db.List(sql, conn);
            // An empty property table makes Rows[0] throw, which the catch below turns into the
            // error label text.
            this.headOrBranch = dt.Rows[0]["HeadOrBranch"].ToString();

            if (!IsPostBack)
            {
                // The shop list is filled only on the first request; on postbacks the drop-down
                // keeps its items and selection through view state, so ddListShop.SelectedValue in
                // btnClick reflects the user's choice.
                this.createDDListShop();

                if (Request.QueryString.Get("page") != null)
                {
                    int page = Convert.ToInt32(Request.QueryString.Get("page"));
                    // The shop comes from the session, set by btnClick, because the pager links
                    // and the post-save redirect carry only the page number. If the session has no
                    // shop yet, ToString throws and the catch shows the message instead of the
                    // grid.
                    string shopID = Session["shopID"].ToString();
                    DataTable rsShop = new DataTable();
                    DataTable rs = new DataTable();
                    DataTable rsSaleMode = new DataTable();
                    DataTable rsPrinter = new DataTable();
                    string shopName = "";

                    rsShop = this.getProductLevelData(shopID);

                    // The value -1 stands for all shops: getProductLevelData then returns every
                    // shop, and the label becomes a language-specific all-shops text instead of
                    // one shop's name.
                    if (shopID != "-1")
                    {
                        shopName = rsShop.Rows[0]["ProductLevelName"].ToString();
                    }
                    else
                    {
                        if (lang == 2)
                        {
                            shopName = "ทุกร้านค้า";
                        }
                        else
                        {
                            shopName = "All Shop";
                        }
                    }

                    rsSaleMode = this.getSaleModeData();
                    rsPrinter = this.getPrinterData();
                    // Sale modes are loaded first because the settings query restricts itself to
                    // the sale mode IDs that are currently present.
                    rs = this.getKDSSaleModePropertySettingData(shopID, rsSaleMode);
                    this.createKDSSaleModePropertySettingTable(rsShop, rsSaleMode, rsPrinter, rs, lang, page, shopName);
                }
            }
        }
        catch (Exception ex)
        {
            this.lbError.Text = ex.Message;
        }
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Closes the shared connection after the page has rendered, whichever path the request
        // took.
        this.conn.Close();
    }

    /// <summary>
    /// Sets the page title, the shop label and the report button text for the language; lang 2 gets
    /// Thai text, and any other value gets English.
    /// </summary>
    protected void setTheme(int lang)
    {
        if (lang == 2)
        {
            Label1.Text = "KDS Setting";
            Label3.Text = "ระบุร้านค้า :";
            btnReport.Text = "เรียกดู";
        }
        else
        {
            Label1.Text = "KDS Setting";
            Label3.Text = "Shop :";
            btnReport.Text = "Create Report";
        }
    }

    /// <summary>
    /// Lists every shop that is not deleted, with an extra first item "All Shop" whose value -1 the
    /// other methods read as no shop filter. That inserted item is English in both languages.
    /// </summary>
    protected void createDDListShop()
    {
        string sql = "SELECT * FROM productlevel WHERE deleted = 0";
        sql = sql + "\r\n AND IsShop = 1";

        DataTable dt = db.List(sql, conn);
        ddListShop.DataSource = dt;
        ddListShop.DataTextField = "ProductLevelName";
        ddListShop.DataValueField = "ProductLevelID";
        ddListShop.DataBind();

        ddListShop.Items.Insert(0, "All Shop");
        ddListShop.Items[0].Value = "-1";
    }

    protected void btnReport_Click(object sender, EventArgs e)
    {
        this.btnClick();
    }

    /// <summary>
    /// Rebuilds the grid for the selected shop, always starting at page 1. It stores the shop in
    /// the session so that later pager requests, which carry only a page number, render the same
    /// shop. It repeats the lookup sequence of Page_Load.
    /// </summary>
    protected void btnClick()
    {
        this.showReport.InnerHtml = "";
        string shopID = "";
        int lang = Convert.ToInt32(Session["LangID"]);
        int page = 1;
        
        // The drop-down value is "-1" for all shops, or a ProductLevelID.
        shopID = ddListShop.SelectedValue;
        Session["shopID"] = shopID;

        DataTable rsShop = new DataTable();
        DataTable rs = new DataTable();
        DataTable rsSaleMode = new DataTable();
        DataTable rsPrinter = new DataTable();
        string shopName = "";

        rsShop = this.getProductLevelData(shopID);

        if (shopID != "-1")
        {
            shopName = rsShop.Rows[0]["ProductLevelName"].ToString();
        }
        else
        {
            if (lang == 2)
            {
                shopName = "ทุกร้านค้า";
            }
            else
            {
                shopName = "All Shop";
            }
        }

        rsSaleMode = this.getSaleModeData();
        rsPrinter = this.getPrinterData();
        rs = this.getKDSSaleModePropertySettingData(shopID, rsSaleMode);
        this.createKDSSaleModePropertySettingTable(rsShop, rsSaleMode, rsPrinter, rs, lang, page, shopName);
    }

    protected void btnSave1_Click(object sender, EventArgs e)
    {
        this.saveData();
    }

    protected void btnSave2_Click(object sender, EventArgs e)
    {
        this.saveData();
    }

    /// <summary>
    /// Writes the grid into the showReport element and shows the save buttons only when at least
    /// one sale mode exists, since without sale modes the grid has no input rows to post back.
    /// </summary>
    protected void createKDSSaleModePropertySettingTable(DataTable rsShop, DataTable rsSaleMode, DataTable rsPrinter, DataTable rs, int lang, int page, string shopName)
    {
        StringBuilder myreportgen = this.genKDSSaleModePropertySettingTable(rsShop, rsSaleMode, rsPrinter, rs, lang, page, shopName);

        if (rsSaleMode.Rows.Count > 0)
        {
            btnSave1.Visible = true;
            btnSave2.Visible = true;
        }
        else
        {
            btnSave1.Visible = false;
            btnSave2.Visible = false;
        }

        showReport.InnerHtml = myreportgen.ToString();
    }

    /// <summary>
    /// Normalises a number to invariant form before it is placed into SQL text. NumberStyles.Number
    /// accepts surrounding white space, a leading or trailing sign, thousands separators and a
    /// decimal point, so " 1,234.50 " becomes "1234.50". The returned text holds only digits, an
    /// optional minus sign and a point. Anything that is not a number throws FormatException, which
    /// the caller's catch reports.
    /// </summary>
    protected string toSqlNumber(string value)
    {
        return decimal.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Every grid row renders one input of each name, in the same order, so the browser posts each
    /// name once with its values joined by commas. Splitting on ',' gives parallel arrays where
    /// index i in every array belongs to the same shop and sale mode pair. The text boxes are read
    /// value by value instead, as a comma typed into one must not move the values of the rows after it.
    /// </summary>
    protected void saveData()
    {
        try
        {
            StringBuilder sb = new StringBuilder();

            string idList = "";
            string saleModeIdList = "";
            string sRowID = "";
            string sWarningArr = "";
            string sCriticalArr = "";
            string sTimeAfterFinishArr = "";
            string sPrintToPrinterArr = "";
            string sPrintSummaryToPrinterArr = "";
            string sSummaryPrinterArr = "";
            string sInsertDataToKDSArr = "";
            string sKDSSummaryArr = "";
            string warning = "";
            string critical = "";
            string timeAfterFinish = "";
            string[] rowIDArr = null;
            string[] rowIDElem = null;
            string[] warningArr = null;
            string[] criticalArr = null;
            string[] timeAfterFinishArr = null;
            string[] printToPrinterArr = null;
            string[] printSummaryToPrinterArr = null;
            string[] summaryPrinterArr = null;
            string[] insertDataToKDSArr = null;
            string[] kdsSummaryArr = null;
            int lang = Convert.ToInt32(Session["LangID"]);

            // Request.Form[name] joins repeated fields with commas, which the Split calls below
            // undo. A field that is absent yields null, so ToString throws before any SQL is
            // built, and the catch reports it.
            sRowID = Request.Form["hdRowID"].ToString();
            sWarningArr = Request.Form["txtWarning"].ToString();
            sCriticalArr = Request.Form["txtCritical"].ToString();
            sTimeAfterFinishArr = Request.Form["txtTimeAfterFinish"].ToString();
            sPrintToPrinterArr = Request.Form["printToPrinter"].ToString();
            sPrintSummaryToPrinterArr = Request.Form["printSummaryToPrinter"].ToString();
            sSummaryPrinterArr = Request.Form["summary_printer"].ToString();
            sInsertDataToKDSArr = Request.Form["insertDataToKDS"].ToString();
            sKDSSummaryArr = Request.Form["kdsSummary"].ToString();
            // Each hidden value has the form "shopID_saleModeID", for example "12_3", which splits
            // on '_' into the shop ID and the sale mode ID.
            rowIDArr = sRowID.Split(',');
            // A typed "1,5" stays a single entry here, and toSqlNumber reads it as 15 because it
            // treats the comma as a thousands separator.
            warningArr = Request.Form.GetValues("txtWarning");
            criticalArr = Request.Form.GetValues("txtCritical");
            timeAfterFinishArr = Request.Form.GetValues("txtTimeAfterFinish");
            printToPrinterArr = sPrintToPrinterArr.Split(',');
            printSummaryToPrinterArr = sPrintSummaryToPrinterArr.Split(',');
            summaryPrinterArr = sSummaryPrinterArr.Split(',');
            insertDataToKDSArr = sInsertDataToKDSArr.Split(',');
            kdsSummaryArr = sKDSSummaryArr.Split(',');
            idList = "";
            saleModeIdList = "";

            // Builds the two IN lists from the same row IDs: rows "12_3", "12_4" and "15_3" give
            // idList "12,12,15" and saleModeIdList "3,4,3". Repeated values inside IN do not
            // change which rows match.
            for (int i = 0; i < rowIDArr.Length; i++)
            {
                rowIDElem = rowIDArr[i].Split('_');
                
                if (i != 0)
                {
                    idList = idList + ",";
                }
                
                idList = idList + this.toSqlNumber(rowIDElem[0]);

                if (i != 0)
                {
                    saleModeIdList = saleModeIdList + ",";
                }
                
                saleModeIdList = saleModeIdList + this.toSqlNumber(rowIDElem[1]);
            }

            // The DELETE removes every stored pair whose shop is in the first list and whose sale
            // mode is in the second, which is a cross product. The grid renders every sale mode
            // for each shop on the page, so that cross product equals the rendered pairs, and
            // shops on other pages keep their settings. The INSERTs below then recreate one row
            // per pair, so updating a saved pair and adding a new one work the same way.
            sb.Append("\r\n DELETE FROM kds_salemodepropertysetting WHERE 1=1 AND ProductLevelID IN(" + idList + ") AND SaleMode IN(" + saleModeIdList + ");");

            for (int i = 0; i < rowIDArr.Length; i++)
            {
                rowIDElem = rowIDArr[i].Split('_');

                // Blank times fall back to defaults: 0 for the warning and critical times and 2
                // for the time after finish. Any text that is not blank must parse as a number.
                if (warningArr[i] != "")
                {
                    warning = this.toSqlNumber(warningArr[i]);
                }
                else
                {
                    warning = "0";
                }

                if (criticalArr[i] != "")
                {
                    critical = this.toSqlNumber(criticalArr[i]);
                }
                else
                {
                    critical = "0";
                }

                if (timeAfterFinishArr[i] != "")
                {
                    timeAfterFinish = this.toSqlNumber(timeAfterFinishArr[i]);
                }
                else
                {
                    timeAfterFinish = "2"; 
                }

                // Statements are only appended here. Nothing runs until the whole batch is built,
                // so a value that fails to parse in any row throws before the DELETE is sent.
                sb.Append("\r\n INSERT INTO kds_salemodepropertysetting(ProductLevelID,SaleMode,KDSHeaderWarningTime,KDSHeaderCriticalTime,DisplayTimeInScreenAfterFinish,IsPrintToPrinter,IsPrintSummaryToPrinter,SummaryPrinterID,InsertDataToKDSTransactionAfterPaid,KDSSummaryType)");
                // The summary printer ID is written as a quoted literal, while all other values
                // are bare numbers; every value passes through toSqlNumber first.
                sb.Append("\r\n VALUES(" + this.toSqlNumber(rowIDElem[0]) + "," + this.toSqlNumber(rowIDElem[1]) + "," + warning + "," + critical + "," + timeAfterFinish + "," + this.toSqlNumber(printToPrinterArr[i]) + "," + this.toSqlNumber(printSummaryToPrinterArr[i]) + ",'" + this.toSqlNumber(summaryPrinterArr[i]) + "'," + this.toSqlNumber(insertDataToKDSArr[i]) + "," + this.toSqlNumber(kdsSummaryArr[i]) + ");");

            }

            if (sb.ToString() != "")
            {
                // The DELETE and all the INSERTs are sent together in one call on the shared
                // connection.
                this.db.sqlExecute(sb.ToString(), this.conn);

                if (lang == 2)
                {
                    this.script = string.Format("alert('{0}');window.location.href='settingKDSSaleModeProperty.aspx?page=1';", "แก้ไขข้อมูลสำเร็จ");
                }
                else
                {
                    this.script = string.Format("alert('{0}');window.location.href='settingKDSSaleModeProperty.aspx?page=1';", "Update Success.");
                }

                // The registered script shows a confirmation and then reloads the page with
                // page=1, which makes Page_Load rebuild the grid for the session's shop so that
                // the saved values are shown.
                this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "Alert", this.script, true);
            }
        }
        catch (Exception ex)
        {
            // The save path puts the stack trace into the error label as well as the message.
            this.lbError.Text = ex.Message + " : " + ex.StackTrace;
        }
    }

    /// <summary>
    /// Returns the shops that are not deleted: all of them for -1, or only the given one otherwise.
    /// toSqlNumber throws on an ID that is not numeric before any query runs.
    /// </summary>
    protected DataTable getProductLevelData(string shopId)
    {
        string sql = "SELECT * FROM productlevel WHERE deleted=0";

        if (shopId != "-1")
        {
            sql = sql + "\r\n AND ProductLevelID IN(" + this.toSqlNumber(shopId) + ")";
        }

        sql = sql + "\r\n AND IsShop = 1";

        return this.db.List(sql, this.conn);
    }

    protected DataTable getPrinterData()
    {
        // AND binds tighter than OR, so this returns the printers that are not deleted and have a
        // positive ID, plus the row with ID -1 whatever its Deleted flag. The result fills the
        // summary printer drop-downs in the order returned.
        string sql = "SELECT * FROM printers WHERE Deleted = 0 AND PrinterID > 0 OR PrinterID = -1";

        return this.db.List(sql, this.conn);
    }

    protected DataTable getSaleModeData()
    {
        string sql = "SELECT * FROM salemode WHERE deleted = 0";

        return this.db.List(sql, this.conn);
    }

    /// <summary>
    /// Loads the stored settings joined to their sale mode and shop, limited to one shop unless
    /// shopId is -1, and to the given sale modes. For sale modes 1, 2 and 5 the filter becomes "AND
    /// smps.SaleMode IN(1,2,5)". With no sale modes the filter is left out, so the IN list is never
    /// empty. The grid builder later picks rows from this table by shop and sale mode.
    /// </summary>
    protected DataTable getKDSSaleModePropertySettingData(string shopId, DataTable rsSaleMode)
    {
        string sql = "";
        string saleModeCollect = "";

        sql = "SELECT *";
        sql = sql + "\r\n FROM kds_salemodepropertysetting AS smps";
        sql = sql + "\r\n LEFT JOIN salemode AS sm ON(smps.SaleMode = sm.SaleModeID)";
        sql = sql + "\r\n LEFT JOIN productlevel AS p ON(smps.ProductLevelID = p.ProductLevelID)";
        sql = sql + "\r\n WHERE 1=1";

        if (shopId != "-1")
        {
            sql = sql + "\r\n AND smps.ProductLevelID = " + this.toSqlNumber(shopId);
        }

        if (rsSaleMode.Rows.Count > 0)
        {
            for (int i = 0; i < rsSaleMode.Rows.Count; i++)
            {
                if (i != 0)
                {
                    saleModeCollect = saleModeCollect + ",";
                }

                saleModeCollect = saleModeCollect + rsSaleMode.Rows[i]["SaleModeID"].ToString();
            }

            sql = sql + "\r\n AND smps.SaleMode IN(" + saleModeCollect + ")";
        }

        sql = sql + "\r\n ORDER BY smps.ProductLevelID,smps.SaleMode";

        return this.db.List(sql, this.conn);
    }

    /// <summary>
    /// Builds the HTML grid as a string, paging shops at 50 per page. Each shop on the current page
    /// gets a header row followed by one row per sale mode holding the editable settings, and the
    /// input names written here are the names saveData reads back. Pairs that have a stored setting
    /// get their values and selections filled in; the other pairs get blanks and the default lists.
    /// </summary>
    protected StringBuilder genKDSSaleModePropertySettingTable(DataTable rsShop, DataTable rsSaleMode, DataTable rsPrinter, DataTable rs, int lang, int page, string shopName)
    {
        StringBuilder sb = new StringBuilder();
        string noData = "No data.";
        string condition = "";
        string printToPrinterList = "";
        string printSummaryToPrinterList = "";
        string printerList = "";
        string insertDataToKDSList = "";
        string kdsShopSummaryList = "";
        string selectStr = "";
        string warning = "";
        string critical = "";
        string timeAfterFinish = "";
        string rowColor = "";
        int numberPerPage = 50;
        int numOfPage = 0;
        int showPageOfStart = 0;
        int showPageOfEnd = 0;
        // With 50 per page, page 1 covers shop indexes 0 to 49 and page 3 covers 100 to 149;
        // endOfData is exclusive.
        int startOfData = (page * numberPerPage) - numberPerPage;
        int endOfData = (page * numberPerPage);
        DataRow[] dtRows = null;

        this.property.getProperty(this.db, this.conn);

        // Rounds the page count up: 120 shops give 2 full pages plus 1 for the remaining 20, so 3
        // pages.
        numOfPage = rsShop.Rows.Count / numberPerPage;

        if ((rsShop.Rows.Count % numberPerPage) != 0)
        {
            numOfPage = numOfPage + 1;
        }

        if (lang == 2)
        {
            noData = "ไม่มีข้อมูล";
        }

        // These option lists serve pairs that have no stored setting. No option is marked
        // selected, so the browser shows and posts the first one: No, No, the first printer, No
        // and Cannot Click.
        printToPrinterList = printToPrinterList + "<option value='0'>No</option>";
        printToPrinterList = printToPrinterList + "<option value='1'>Yes</option>";

        printSummaryToPrinterList = printSummaryToPrinterList + "<option value='0'>No</option>";
        printSummaryToPrinterList = printSummaryToPrinterList + "<option value='1'>Print When Finish Process</option>";
        printSummaryToPrinterList = printSummaryToPrinterList + "<option value='2'>Print When Send to KDS</option>";

        for (int i = 0; i < rsPrinter.Rows.Count; i++)
        {
            printerList = printerList + "<option value='" + rsPrinter.Rows[i]["PrinterID"].ToString() + "'>" + rsPrinter.Rows[i]["PrinterName"].ToString() + "</option>";
        }

        insertDataToKDSList = insertDataToKDSList + "<option value='0'>No</option>";
        insertDataToKDSList = insertDataToKDSList + "<option value='1'>Yes</option>";

        kdsShopSummaryList = kdsShopSummaryList + "<option value='0'>Cannot Click</option>";
        kdsShopSummaryList = kdsShopSummaryList + "<option value='1'>Can Click</option>";

        sb.Append("<table>");

        if (lang == 2)
        {
            sb.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            sb.Append("<th align='center' style='min-width: 40px;'>#</th>");
            sb.Append("<th align='center' style='min-width: 150px;'>ชื่อ Sale Mode</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Warning Time(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Critical Time(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Time After Finish(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Print to Printer</th>");
            sb.Append("<th align='center' style='min-width: 180px;'>Print Summary to Printer</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Summary Printer</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Insert to KDS Transaction</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>KDS Summary Type</th>");
            sb.Append("</tr>");
        }
        else
        {
            sb.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            sb.Append("<th align='center' style='min-width: 40px;'>#</th>");
            sb.Append("<th align='center' style='min-width: 150px;'>Sale Mode</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Warning Time(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Critical Time(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 60px;'>Time After Finish(Min.)</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Print to Printer</th>");
            sb.Append("<th align='center' style='min-width: 180px;'>Print Summary to Printer</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Summary Printer</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>Insert to KDS Transaction</th>");
            sb.Append("<th align='center' style='min-width: 120px;'>KDS Summary Type</th>");
            sb.Append("</tr>");
        }

        // With no shops the table has a single message row and no inputs, so nothing can be
        // posted.
        if (rsShop.Rows.Count == 0)
        {
            sb.Append("<tr style='min-width:980px;height: 23px;'>");
            sb.Append("<td colspan='10' align='center'>" + noData + "</td>");
            sb.Append("</tr>");
        }
        else
        {
            for (int i = 0; i < rsShop.Rows.Count; i++)
            {
                // Only the shops of the current page are written.
                if (i >= startOfData && i < endOfData)
                {
                    sb.Append("<tr style='min-width:980px;height: 23px; color: White; background-color: #507093;'>");
                    sb.Append("<td colspan='10' align='left'>Shop : " + rsShop.Rows[i]["ProductLevelCode"].ToString() + " " + rsShop.Rows[i]["ProductLevelName"].ToString() + "</td>");
                    sb.Append("</tr>");
                }

                // The sale mode loop runs for every shop, but rows are written only for shops on
                // the current page.
                for (int j = 0; j < rsSaleMode.Rows.Count; j++)
                {
                    // Even indexes are shaded, so the displayed rows 1, 3 and 5 get the light blue
                    // background, and rows 2, 4 and 6 stay plain.
                    if ((j % 2) != 0)
                    {
                        rowColor = "";
                    }
                    else
                    {
                        rowColor = "style='background-color:#ADD8E6;'";
                    }

                    if (i >= startOfData && i < endOfData)
                    {
                        // Filters the in-memory settings table with a condition such as
                        // "ProductLevelID = 12 AND SaleMode = 3". An empty result means the pair
                        // has never been saved, and only the first match is used.
                        condition = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                        condition = condition + " AND SaleMode = " + rsSaleMode.Rows[j]["SaleModeID"].ToString();
                        dtRows = rs.Select(condition);

                        if (dtRows.GetUpperBound(0) >= 0)
                        {
                            // The stored numbers are displayed in the invariant culture, so that
                            // toSqlNumber reads them back as the same numbers when the grid is saved.
                            warning = Convert.ToDecimal(dtRows[0]["KDSHeaderWarningTime"]).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            critical = Convert.ToDecimal(dtRows[0]["KDSHeaderCriticalTime"]).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            timeAfterFinish = Convert.ToDecimal(dtRows[0]["DisplayTimeInScreenAfterFinish"]).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            warning = "";
                            critical = "";
                            timeAfterFinish = "";
                        }

                        sb.Append("<tr " + rowColor + ">");
                        sb.Append("<td align='center' valign='top'>" + (j + 1) + "</td>");
                        sb.Append("<td align='left' valign='top'>" + rsSaleMode.Rows[j]["SaleModeName"].ToString() + "</td>");
                        // The hidden hdRowID field sits in the same cell as the warning box, one
                        // per row, so its posted values line up index by index with those of every
                        // other input. Shop header rows hold no inputs and so add nothing to the
                        // posted lists.
                        sb.Append("<td align='center' valign='top'><input type='text' id='txtWarning' name='txtWarning' style='width:60px;' value='" + warning + "' /><input type='hidden' id='hdRowID' name='hdRowID' value='" + rsShop.Rows[i]["ProductLevelID"].ToString() + "_" + rsSaleMode.Rows[j]["SaleModeID"].ToString() + "' /></td>");
                        sb.Append("<td align='center' valign='top'><input type='text' id='txtCritical' name='txtCritical' style='width:60px;' value='" + critical + "' /></td>");
                        sb.Append("<td align='center' valign='top'><input type='text' id='txtTimeAfterFinish' name='txtTimeAfterFinish' style='width:60px;' value='" + timeAfterFinish + "' /></td>");

                        /* Dropdown List */
                        if (dtRows.GetUpperBound(0) >= 0)
                        {
                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='printToPrinter' style='width:120px;'>");

                            // Stored flags are compared as text, so any value other than the ones
                            // checked selects the first option, No or Cannot Click.
                            if (dtRows[0]["IsPrintToPrinter"].ToString() == "1")
                            {
                                sb.Append("<option value='0'>No</option>");
                                sb.Append("<option value='1' selected>Yes</option>");
                            }
                            else
                            {
                                sb.Append("<option value='0' selected>No</option>");
                                sb.Append("<option value='1'>Yes</option>");
                            }

                            sb.Append("</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='printSummaryToPrinter' style='width:180px;'>");

                            if (dtRows[0]["IsPrintSummaryToPrinter"].ToString() == "1")
                            {
                                sb.Append("<option value='0'>No</option>");
                                sb.Append("<option value='1' selected>Print When Finish Process</option>");
                                sb.Append("<option value='2'>Print When Send to KDS</option>");
                            }
                            else if (dtRows[0]["IsPrintSummaryToPrinter"].ToString() == "2")
                            {
                                sb.Append("<option value='0'>No</option>");
                                sb.Append("<option value='1'>Print When Finish Process</option>");
                                sb.Append("<option value='2' selected>Print When Send to KDS</option>");
                            }
                            else
                            {
                                sb.Append("<option value='0' selected>No</option>");
                                sb.Append("<option value='1'>Print When Finish Process</option>");
                                sb.Append("<option value='2'>Print When Send to KDS</option>");
                            }

                            sb.Append("</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='left' valign='top'>");
                            sb.Append("<select name='summary_printer' style='width:120px;'>");

                            for (int k = 0; k < rsPrinter.Rows.Count; k++)
                            {
                                selectStr = "";

                                // IDs are compared as text. If the stored printer is not in the
                                // printer list, no option is marked and the browser shows the
                                // first printer.
                                if (dtRows[0]["SummaryPrinterID"].ToString() == rsPrinter.Rows[k]["PrinterID"].ToString())
                                {
                                    selectStr = "selected";
                                }

                                sb.Append("<option value='" + rsPrinter.Rows[k]["PrinterID"].ToString() + "' " + selectStr + ">" + rsPrinter.Rows[k]["PrinterName"].ToString() + "</option>");
                            }

                            sb.Append("</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='insertDataToKDS' style='width:120px;'>");

                            if (dtRows[0]["InsertDataToKDSTransactionAfterPaid"].ToString() == "1")
                            {
                                sb.Append("<option value='0'>No</option>");
                                sb.Append("<option value='1' selected>Yes</option>");
                            }
                            else
                            {
                                sb.Append("<option value='0' selected>No</option>");
                                sb.Append("<option value='1'>Yes</option>");
                            }

                            sb.Append("</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='kdsSummary' style='width:120px;'>");

                            if (dtRows[0]["KDSSummaryType"].ToString() == "1")
                            {
                                sb.Append("<option value='0'>Cannot Click</option>");
                                sb.Append("<option value='1' selected>Can Click</option>");
                            }
                            else
                            {
                                sb.Append("<option value='0' selected>Cannot Click</option>");
                                sb.Append("<option value='1'>Can Click</option>");
                            }

                            sb.Append("</select><br />");
                            sb.Append("</td>");
                        }
                        else
                        {
                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='printToPrinter' style='width:120px;'>" + printToPrinterList + "</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='printSummaryToPrinter' style='width:180px;'>" + printSummaryToPrinterList + "</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='left' valign='top'>");
                            sb.Append("<select name='summary_printer' style='width:120px;'>" + printerList + "</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='insertDataToKDS' style='width:120px;'>" + insertDataToKDSList + "</select><br />");
                            sb.Append("</td>");

                            sb.Append("<td align='center' valign='top'>");
                            sb.Append("<select name='kdsSummary' style='width:120px;'>" + kdsShopSummaryList + "</select><br />");
                            sb.Append("</td>");
                        }
                        /* End Dropdown List */

                        sb.Append("</tr>");
                    }
                }
            }

            // The pager is written only when there is more than one page of shops.
            if (rsShop.Rows.Count > numberPerPage)
            {
                // Pages are grouped in windows of five. Page 7 gives 7 % 5 = 2, so the window is 6
                // to 10; page 5 gives 0, so the window is 1 to 5 rather than 6 to 10. This keeps
                // the window starts at 1, 6, 11 and so on.
                if ((page % 5) != 0)
                {
                    showPageOfStart = (5 * (page / 5)) + 1;
                    showPageOfEnd = (5 * (page / 5)) + 5;
                }
                else
                {
                    showPageOfStart = page - 5 + 1;
                    showPageOfEnd = page;
                }

                sb.Append("<tr><td align='right' colspan='11'>");

                for (int j = 1; j <= numOfPage; j++)
                {
                    // The "first" and back "..." links appear only when the window does not start
                    // at page 1, and they are placed just before the window's first page. The back
                    // link goes to the last page of the preceding window.
                    if (j > 5)
                    {
                        if (j == showPageOfStart)
                        {
                            sb.Append("<a href='settingKDSSaleModeProperty.aspx?page=1' onClick='submitForm();'>first </a>");
                            sb.Append("<a href='settingKDSSaleModeProperty.aspx?page=" + (showPageOfStart - 1) + "' onClick='submitForm();'>... </a>");
                        }
                    }

                    if (j >= showPageOfStart && j <= showPageOfEnd)
                    {
                        if (j != page)
                        {
                            sb.Append("<a href='settingKDSSaleModeProperty.aspx?page=" + j + "' onClick='submitForm();'>" + j + "</a>");
                        }
                        else
                        {
                            sb.Append(j);
                        }
                    }

                    // The forward "..." and "last" links follow the window's last page when more
                    // pages exist. When the window runs past numOfPage, j never equals
                    // showPageOfEnd, and these links are left out.
                    if (j == showPageOfEnd && j != numOfPage)
                    {
                        sb.Append("<a href='settingKDSSaleModeProperty.aspx?page=" + (showPageOfEnd + 1) + "' onClick='submitForm();'> ...</a>");
                        sb.Append("<a href='settingKDSSaleModeProperty.aspx?page=" + numOfPage + "' onClick='submitForm();'> last</a>");
                    }

                    if (j != numOfPage)
                    {
                        sb.Append(" ");
                    }
                }

                sb.Append("</td></tr>");
            }
        }

        sb.Append("</table>");

        return sb;
    }
}
