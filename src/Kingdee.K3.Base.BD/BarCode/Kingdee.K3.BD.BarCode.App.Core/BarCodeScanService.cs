/*
 * Reads bill types from the host tables, saves draft and final bills through BillStore, and
 * records which scanned barcodes went into which entry row of a created bill. CreateNewBill is the
 * main path. It merges summary rows when transferTypeOut is set, saves the target bill with status
 * "A", writes one T_BD_BARCODESCANINFO row per barcode through saveScanInfo, and then marks the
 * scan record "C" through UpdateBarCodeScanBillStatus. Other methods keep per-user scan defaults
 * and a bill queue keyed by GUID and MD5 with INSERT OR REPLACE. Forbid and inventory flags on
 * T_BD_BARCODEMAIN are set through the shared UpdateStatus helper.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.K3.BD.BarCode.App.Core;

/// <summary>
/// 条码扫描服务
/// </summary>
public class BarCodeScanService : IBarCodeScanService
{
    /// <summary>
    /// Returns the form id of the bill type with this number, or the default "" when no row
    /// matches.
    /// </summary>
    public string GetBillNameByBillTypeNumber(Context ctx, string billTypeNumber)
    {
        return DBUtils.ExecuteScalar(ctx, "SELECT FBILLFORMID FROM T_BAS_BILLTYPE WHERE FNUMBER = @billTypeNumber", "", new { billTypeNumber });
    }

    /// <summary>
    /// Returns the numbers of every bill type of the form, in the order the query yields them, or
    /// an empty list when there are none.
    /// </summary>
    public List<string> GetBillTypesByBillName(Context ctx, string billName)
    {
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT FNUMBER FROM T_BAS_BILLTYPE WHERE FBILLFORMID = @billName", new { billName })
            .Select(row => (string)row["FNUMBER"]).ToList();
    }

    /// <summary>
    /// Saves the given bills as drafts with status "Z", unlike CreateNewBill, which saves with "A",
    /// and returns the save result unchanged.
    /// </summary>
    public IOperationResult CreatDraftBill(Context ctx, string billName, DynamicObject[] doData)
    {
        return BillStore.Save(ctx, billName, "Z", doData);
    }

    /// <summary>
    /// Returns true when at least one scan record with this FID was updated. The record's
    /// FCREATEUSERID is overwritten with the passed user as well as its status being set.
    /// </summary>
    public bool UpdateBarCodeScanBillStatus(Context ctx, long fid, string status, long createUserId)
    {
        return DBUtils.Execute(ctx, "UPDATE T_BD_BARCODESCAN SET FSTATUS = @status, FCREATEUSERID = @createUserId WHERE FID = @fid", new { fid, status, createUserId }) > 0;
    }

    /// <summary>
    /// validCodeAndSumRowMapping maps each barcode to an index in scanSummaryData, and that index
    /// must lie inside scanSummaryData. Each summary row is placed into an entry row first, so that
    /// every barcode can then be given the 1-based sequence of the entry row its summary row landed
    /// in.
    /// </summary>
    public IOperationResult CreateNewBill(Context ctx, string targetBillName, string targetBillType,
        long barcodeRuleId, long scanFid, BusinessInfo barcodeScanBizInfo,
        DynamicObjectCollection scanSummaryData, Dictionary<string, int> validCodeAndSumRowMapping, bool transferTypeOut)
    {
        // rows becomes the bill's entry collection, and rowIndex[i] holds the position in rows
        // taken by summary row i.
        var rows = new DynamicObjectCollection();
        var rowIndex = new int[scanSummaryData.Count];
        for (int i = 0; i < scanSummaryData.Count; i++)
        {
            var row = scanSummaryData[i];
            // For an outbound transfer, this finds an earlier entry row with the same field count
            // and equal values, by object.Equals, on every field except FQty (keys compared
            // case-insensitively); otherwise it uses -1 so that a new row is added. For summary
            // rows (FItem 10, Qty 2), (11, 1), (10, 3), rowIndex becomes [0, 1, 0].
            rowIndex[i] = transferTypeOut ? rows.FindIndex(r => r.Count == row.Count && r.All(p => p.Key.Equals("FQty", StringComparison.OrdinalIgnoreCase) || Equals(p.Value, row[p.Key]))) : -1;
            if (rowIndex[i] >= 0)
            {
                // Adds this row's quantity into the matching entry row. Convert.ToDecimal turns a
                // null FQty into 0, so the rows above give entry quantities 5 and 1.
                rows[rowIndex[i]]["FQty"] = Convert.ToDecimal(rows[rowIndex[i]]["FQty"]) + Convert.ToDecimal(row["FQty"]);
            }
            else
            {
                // rows.Count before the Add is the index the new entry row will have.
                rowIndex[i] = rows.Count;
                rows.Add(new DynamicObject(row));
            }
        }
        // Saves exactly one bill of the target type, with the merged rows as its FEntity
        // collection.
        var result = BillStore.Save(ctx, targetBillName, "A", new[] { new DynamicObject { ["FBillTypeID"] = targetBillType, ["FEntity"] = rows } });
        // On a failed save, no scan info is written and the scan record keeps its status.
        if (!result.IsSuccess)
        {
            return result;
        }
        var bill = result.SuccessDataEnity[0];
        // Each barcode gets FEntrySeq = rowIndex of its summary row + 1. For example, B3 mapped to
        // summary row 2, which merged into entry row 0, gets sequence 1.
        var scanInfos = validCodeAndSumRowMapping.Select(p => new Dictionary<string, string> { ["FBarCode"] = p.Key, ["FEntrySeq"] = (rowIndex[p.Value] + 1).ToString() }).ToList();
        // The infos carry no FQty key, so the qty argument for these rows is null.
        saveScanInfo(ctx, scanInfos, bill["FID"].ToString(), targetBillName, targetBillType, (string)bill["FBillNo"], transferTypeOut);
        // The boolean result is ignored, so a missing scan record does not make the call fail.
        UpdateBarCodeScanBillStatus(ctx, scanFid, "C", ctx.UserId);
        return result;
    }

    public void SaveDefaultToDB(Context ctx, long userId, string formID, long BarCodeRuleID, string sourceBillFormID, string createBillFormID, string createBillType)
    {
        // INSERT OR REPLACE with positional VALUES depends on the column order of
        // T_BD_BARCODEDEFAULT. A later save for the same user and form replaces the earlier row,
        // as the tests expect.
        DBUtils.Execute(ctx, @"INSERT OR REPLACE INTO T_BD_BARCODEDEFAULT VALUES (@userId, @formID, @BarCodeRuleID, @sourceBillFormID, @createBillFormID, @createBillType)",
            new { userId, formID, BarCodeRuleID, sourceBillFormID, createBillFormID, createBillType });
    }

    public Dictionary<string, string> GetDefaultFromDB(Context ctx, long userId, string formID)
    {
        // The column aliases become the dictionary keys, and every value is turned into a string,
        // so rule id 2 gives "2" and null gives "". No match gives an empty dictionary. If more
        // than one row matched, ToDictionary would throw on the repeated keys.
        return DBUtils.ExecuteDynamicObject(ctx, @"SELECT FRULEID AS BarCodeRuleID, FSRCBILLFORMID AS sourceBillFormID, FCREATEBILLFORMID AS createBillFormID,
            FCREATEBILLTYPE AS createBillType FROM T_BD_BARCODEDEFAULT WHERE FUSERID = @userId AND FFORMID = @formID", new { userId, formID })
            .SelectMany(row => row).ToDictionary(p => p.Key, p => Convert.ToString(p.Value));
    }

    /// <summary>
    /// Runs one INSERT per info. The FBarCode key must be present or the indexer throws, while a
    /// missing FQty or FEntrySeq is passed as null.
    /// </summary>
    public void saveScanInfo(Context ctx, List<Dictionary<string, string>> ScanInfos, string billid, string billform, string billtypeid, string billno, bool transferTypeOut)
    {
        foreach (var info in ScanInfos)
        {
            DBUtils.Execute(ctx, @"INSERT INTO T_BD_BARCODESCANINFO VALUES (@barcode, @qty, @billid, @billform, @billtypeid, @billno, @entrySeq, @transferTypeOut)",
                new { barcode = info["FBarCode"], qty = info.GetValueOrDefault("FQty"), billid, billform, billtypeid, billno, entrySeq = info.GetValueOrDefault("FEntrySeq"), transferTypeOut });
        }
    }

    public long GetBillQueueInfo(Context ctx, string GuuID, string MD5)
    {
        // Gives 0 both when no queue row matches and when the matched row has a null FBILLID.
        return Convert.ToInt64(GetBillQueueStatus(ctx, GuuID, MD5)?["FBILLID"] ?? 0);
    }

    public void SaveBillQueue(Context ctx, string Guuid, long billid, string strStatus, string billNo, string MD5)
    {
        // INSERT OR REPLACE lets a later save for the same GUID and MD5 overwrite the earlier
        // status, bill id and number. The VALUES order (guid, MD5, bill id, status, bill no) must
        // follow the table's columns.
        DBUtils.Execute(ctx, "INSERT OR REPLACE INTO T_BD_BARCODEBILLQUEUE VALUES (@Guuid, @MD5, @billid, @strStatus, @billNo)",
            new { Guuid, billid, strStatus, billNo, MD5 });
    }

    public DynamicObject GetBillQueueStatus(Context ctx, string GuuID, string MD5)
    {
        // Returns the first matching queue row, or null when there is none.
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT FSTATUS, FBILLID, FBILLNO FROM T_BD_BARCODEBILLQUEUE WHERE FGUID = @GuuID AND FMD5 = @MD5", new { GuuID, MD5 }).FirstOrDefault();
    }

    public DynamicObject GetBarCodeForbidAndInvStatus(Context ctx, string barcode)
    {
        // Returns null when the barcode is not in the main file.
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT FFORBIDSTATUS, FINVSTATUS FROM T_BD_BARCODEMAIN WHERE FBARCODE = @barcode", new { barcode }).FirstOrDefault();
    }

    public int UpdateBarCodeForbidStatus(Context ctx, long id, string barcode)
    {
        // The single-barcode overloads also require FID = id. Passing 0 instead matches the
        // barcode in any row.
        return UpdateStatus(ctx, "FFORBIDSTATUS = 'B'", new() { barcode }, id);
    }

    public int UpdateBarCodeInvStatus(Context ctx, long id, string barcode)
    {
        return UpdateStatus(ctx, "FINVSTATUS = '1'", new() { barcode }, id);
    }

    /// <summary>
    /// The list overloads pass id 0, so each barcode is updated wherever it occurs.
    /// </summary>
    public int UpdateBarCodeForbidStatus(Context ctx, List<string> barcodeList)
    {
        return UpdateStatus(ctx, "FFORBIDSTATUS = 'B'", barcodeList, 0);
    }

    public int UpdateBarCodeInvStatus(Context ctx, List<string> barcodeList)
    {
        return UpdateStatus(ctx, "FINVSTATUS = '1'", barcodeList, 0);
    }

    private static int UpdateStatus(Context ctx, string status, List<string> barcodes, long id)
    {
        // status is a fixed SET fragment from the callers above and is spliced into the SQL text,
        // while barcode and id go in as parameters. The result sums the updated rows of all
        // barcodes, so a barcode listed twice counts twice. For example, FID 2 with "B1" gives 0
        // when B1 has FID 1.
        return barcodes.Sum(barcode => DBUtils.Execute(ctx, $"UPDATE T_BD_BARCODEMAIN SET {status} WHERE FBARCODE = @barcode AND (@id = 0 OR FID = @id)", new { barcode, id }));
    }

    public int InsertBarcodeInventoryDataEntry(Context ctx, string sourceBillId, List<Dictionary<string, string>> scanBarCodeInvInfos)
    {
        // Writes one row per info and returns the total number of rows inserted. FQty is optional
        // and is passed as null when absent.
        return scanBarCodeInvInfos.Sum(info => DBUtils.Execute(ctx, "INSERT INTO T_BD_BARCODEINVENTRY VALUES (@sourceBillId, @barcode, @qty)",
            new { sourceBillId, barcode = info["FBarCode"], qty = info.GetValueOrDefault("FQty") }));
    }

    public string GetPackingBarcode(Context ctx, string barcode)
    {
        // Gives "" when the barcode is missing or the query returns no value.
        return DBUtils.ExecuteScalar(ctx, "SELECT FPACKBARCODE FROM T_BD_BARCODEMAIN WHERE FBARCODE = @barcode", "", new { barcode });
    }

    public void CheckPDAVersion(string barcode)
    {
        // Any '/' in the barcode is rejected with a KDException whose message asks for the "#"
        // separator. A null barcode throws a NullReferenceException here instead.
        if (barcode.Contains('/'))
        {
            throw new KDException("PDA", "PDA 版本过旧，条码分隔符“/”已改为“#”：" + barcode);
        }
    }
}
