/*
 * Resolves printers and tracks printing on barcodes. The user, org and IP triple is linked to a
 * printer address, which is joined to the printer table to list names or pick the default. Print
 * count, user, date and number are written onto the main barcode row. The printed checks read that
 * count back, for one code or by bill and material lists.
 */
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.K3.BD.BarCode.App.Core;

/// <summary>
/// 条码打印服务
/// </summary>
public class BarCodePrintService : IBarCodePrintService
{
    public List<EnumItem> GetLocalPrinters(Context ctx, long userId, long orgId, string ip)
    {
        // The printer name serves as both value and caption.
        return GetPrinters(ctx, userId, orgId, ip, "").Select(row => new EnumItem { Value = (string)row["FNAME"], Caption = (string)row["FNAME"] }).ToList();
    }

    public string GetDefaultPrinter(Context ctx, long userId, long orgId, string ip)
    {
        // Returns "" when no default is found. If several printers are flagged, the first row is
        // used.
        return (string)GetPrinters(ctx, userId, orgId, ip, " AND p.FISDEFAULT = 1").FirstOrDefault()?["FNAME"] ?? "";
    }

    private static DynamicObjectCollection GetPrinters(Context ctx, long userId, long orgId, string ip, string filter)
    {
        // filter is appended to the SQL as raw text. The callers pass either "" or a fixed clause.
        return DBUtils.ExecuteDynamicObject(ctx, @"SELECT p.FNAME FROM T_BAS_PRINTER p JOIN T_BD_BARCODEPRINTADDR a ON a.FADDRESS = p.FADDRESS
            WHERE a.FUSERID = @userId AND a.FORGID = @orgId AND a.FIP = @ip" + filter, new { userId, orgId, ip });
    }

    public void UpdatePrintCountToMain(Context ctx, string barcode, long userId, DateTime printDt, long ruleId, int printNumber, int printCount)
    {
        // The count is overwritten rather than added to, so callers pass the new total. Only the
        // row matching both code and rule changes.
        DBUtils.Execute(ctx, @"UPDATE T_BD_BARCODEMAIN SET FPRINTCOUNT = @printCount, FPRINTUSERID = @userId, FPRINTDATE = @printDt,
            FPRINTNUMBER = @printNumber WHERE FBARCODE = @barcode AND FRULEID = @ruleId", new { barcode, userId, printDt, ruleId, printNumber, printCount });
    }

    public void SavePrintAddress(Context ctx, string printAddress, long userId, long orgId, string ip)
    {
        // Whether an earlier address for this user, org and IP is replaced depends on the table's
        // unique constraints.
        DBUtils.Execute(ctx, "INSERT OR REPLACE INTO T_BD_BARCODEPRINTADDR VALUES (@userId, @orgId, @ip, @printAddress)",
            new { printAddress, userId, orgId, ip });
    }

    public int GetPrintCountByBarCode(Context ctx, string barCode)
    {
        // Returns 0 for an unknown code as well as for an unprinted one.
        return DBUtils.ExecuteScalar(ctx, "SELECT FPRINTCOUNT FROM T_BD_BARCODEMAIN WHERE FBARCODE = @barCode", 0, new { barCode });
    }

    public bool IsPrintedBarCode(Context ctx, string billNo, long lItemID, string formID)
    {
        // The single item id becomes a one-entry list for the list query below.
        return IsPrintedBarCodes(ctx, billNo, lItemID.ToString(), formID).Count > 0;
    }

    public DynamicObjectCollection IsPrintedBarCodes(Context ctx, string billNos, string itemIDs, string formID)
    {
        // Both lists are comma-separated and wrapped in commas, so only whole entries match.
        // ",RK001,RK002," matches "RK001", but RK00 would not match it. Entries with spaces after
        // the commas, such as "RK001, RK002", do not match.
        return DBUtils.ExecuteDynamicObject(ctx, @"SELECT DISTINCT FBILLNO, FMATERIALID FROM T_BD_BARCODEMAIN WHERE FPRINTCOUNT > 0 AND FBILLFORMID = @formID
            AND ',' || @billNos || ',' LIKE '%,' || FBILLNO || ',%' AND ',' || @itemIDs || ',' LIKE '%,' || FMATERIALID || ',%'", new { billNos, itemIDs, formID });
    }
}
