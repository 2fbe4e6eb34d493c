/*
 * Groups the database lookups that the create, explain and print services share: barcode rules and
 * their ordered segments, item-to-field mappings, default rules per form, system parameters, the
 * barcode main table, scan checks and the serial counter table. Every method runs its own
 * statement through DBUtils against the context's database, and no state is kept between calls.
 * GetBarCodeRuleById and GetBarCodeItemFieldDic drive both creating and parsing codes.
 * SaveBarCodeMainFile writes the rows that the scan, print and sequence-repair queries later read.
 */
using Kingdee.BOS.Cache;
using Kingdee.BOS.Core.Metadata;
using Kingdee.K3.BD.BarCode.Core;

namespace Kingdee.K3.BD.BarCode.App.Core;

/// <summary>
/// 条码公共服务
/// </summary>
public class BarCodeCommonService : IBarCodeCommonService
{
    public DynamicObject[] GetBarCodeRuleById(Context ctx, long barcodeRuleId)
    {
        // Returns one row per rule entry, with the header columns repeated on each row and sorted
        // by FSEQ. Callers read the separator from row 0 and build segments in this order. The
        // inner join returns an empty array when the rule is missing or has no entries.
        return DBUtils.ExecuteDynamicObject(ctx, @"SELECT r.FID, r.FNUMBER, r.FSEP, e.FSEQ, e.FITEMKEY, e.FLENGTH FROM T_BD_BARCODERULE r
            JOIN T_BD_BARCODERULEENTRY e ON e.FID = r.FID WHERE r.FID = @barcodeRuleId ORDER BY e.FSEQ", new { barcodeRuleId }).ToArray();
    }

    public void RemoveCache(Context ctx, string region, string key, long orgid = -1)
    {
        // An orgid of -1 means the key has no org scope. For example, key "R" with org 5 removes
        // "R_5".
        ServerCache.Remove(ctx, region, orgid == -1 ? key : key + "_" + orgid);
    }

    public BarCodeSysParamsModel GetBarCodeBillSystemParameters(Context ctx, long orgId, string billNo)
    {
        var model = new BarCodeSysParamsModel();
        // FCATEGORY is matched against the bill number. If a key appears twice, the later row
        // overwrites the earlier one, and no rows leave the dictionary empty.
        foreach (var row in DBUtils.ExecuteDynamicObject(ctx, "SELECT FKEY, FVALUE FROM T_BAS_SYSPARAMETER WHERE FORGID = @orgId AND FCATEGORY = @billNo", new { orgId, billNo }))
        {
            model.Parameters[(string)row["FKEY"]] = (string)row["FVALUE"];
        }
        return model;
    }

    public object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue)
    {
        // defvalue is passed to ExecuteScalar as its fallback.
        return DBUtils.ExecuteScalar(ctx, "SELECT FVALUE FROM T_BAS_SYSPARAMETER WHERE FORGID = @orgId AND FCATEGORY = @category AND FKEY = @key",
            defvalue, new { orgId, category, key });
    }

    public List<EnumItem> GetValidNoteTemplatesBySubSys(Context ctx, string fSubSysID)
    {
        return GetNoteTemplates(ctx, "FSUBSYSID", fSubSysID);
    }

    public List<EnumItem> GetValidNoteTemplatesByBillId(Context ctx, string billId)
    {
        return GetNoteTemplates(ctx, "FFORMID", billId);
    }

    private static List<EnumItem> GetNoteTemplates(Context ctx, string field, string value)
    {
        // The column name is put into the SQL text directly, and the two callers above pass only
        // fixed column names. The value is a bound parameter.
        return DBUtils.ExecuteDynamicObject(ctx, $"SELECT FID, FNAME FROM T_BAS_NOTETEMPLATE WHERE {field} = @value", new { value })
            .Select(row => new EnumItem { Value = (string)row["FID"], Caption = (string)row["FNAME"] }).ToList();
    }

    public int GetDefRuleIdbyFormId(Context ctx, string formId)
    {
        // A result of 0 means the form has no default rule. GetDefFormForRule and
        // ExplainBarCode_New depend on that.
        return DBUtils.ExecuteScalar(ctx, "SELECT FRULEID FROM T_BD_BARCODEDEFFORM WHERE FFORMID = @formId", 0, new { formId });
    }

    public bool SaveBarCodeMainFile(Context ctx, DynamicObject doBarCode)
    {
        // The column list and the parameter names both come from doBarCode.Keys in the same order,
        // so every key must be a T_BD_BARCODEMAIN column. Returns true when at least one row was
        // inserted.
        return DBUtils.Execute(ctx, $"INSERT INTO T_BD_BARCODEMAIN ({string.Join(", ", doBarCode.Keys)}) VALUES (@{string.Join(", @", doBarCode.Keys)})", doBarCode) > 0;
    }

    public DynamicObjectCollection GetBarCodeItemFieldInfo(Context ctx, string sformid, int sruleid)
    {
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT FITEMKEY, FFIELDKEY FROM T_BD_BARCODEITEMFIELD WHERE FFORMID = @sformid AND FRULEID = @sruleid", new { sformid, sruleid });
    }

    public bool UpdateDefFormToRule(Context ctx, Dictionary<int, List<string>> dBilllList)
    {
        foreach (var rule in dBilllList)
        {
            foreach (var formId in rule.Value)
            {
                // This is an upsert per form id. Whether an existing mapping is replaced depends
                // on the table's unique constraints. The method returns true whatever happens.
                DBUtils.Execute(ctx, "INSERT OR REPLACE INTO T_BD_BARCODEDEFFORM VALUES (@ruleId, @formId)", new { ruleId = rule.Key, formId });
            }
        }
        return true;
    }

    public Dictionary<string, string> GetBarCodeItemFieldDic(Context ctx, string sformid, int sruleid)
    {
        // ToDictionary throws if the same FITEMKEY is mapped twice for a form and rule.
        return GetBarCodeItemFieldInfo(ctx, sformid, sruleid).ToDictionary(row => (string)row["FITEMKEY"], row => (string)row["FFIELDKEY"]);
    }

    public List<string> GetDefFormForRule(Context ctx, List<string> lFormIds)
    {
        // Runs one query per form id and keeps the forms that have any default rule. It does not
        // check which rule that is.
        return lFormIds.Where(formId => GetDefRuleIdbyFormId(ctx, formId) != 0).ToList();
    }

    public DynamicObject[] LoadBillData(Context ctx, string bill, int id)
    {
        return BillStore.Load(ctx, bill, id);
    }

    public DynamicObjectCollection GetBarCodeMainFile(Context ctx)
    {
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT * FROM T_BD_BARCODEMAIN");
    }

    public bool UpdateRuleSep(Context ctx, List<int> ruleids)
    {
        // Only rules whose separator is still '/' switch to '#'. ExplainBarCode splits on the
        // current separator, so codes already saved with '/' split differently after this runs.
        DBUtils.Execute(ctx, $"UPDATE T_BD_BARCODERULE SET FSEP = '#' WHERE FSEP = '/' AND FID IN ({string.Join(", ", ruleids)})");
        return true;
    }

    public bool IsCanOutScan(Context ctx, string barCode, string tarBillFormID)
    {
        // True when this code has no scan record for the target form.
        return DBUtils.ExecuteScalar(ctx, "SELECT COUNT(*) FROM T_BD_BARCODESCANINFO WHERE FBARCODE = @barCode AND FBILLFORMID = @tarBillFormID",
            0, new { barCode, tarBillFormID }) == 0;
    }

    public bool IsFirstInThenOut(Context ctx, string barCode, string tarBillFormID)
    {
        // Counts older codes for the same material and stock that have not been scanned on the
        // target form. True only when that count is zero. For example, if code A is older than B
        // and A is unscanned, B is refused.
        return DBUtils.ExecuteScalar(ctx, @"SELECT COUNT(*) FROM T_BD_BARCODEMAIN b JOIN T_BD_BARCODEMAIN m ON m.FMATERIALID = b.FMATERIALID
            AND m.FSTOCKID = b.FSTOCKID AND m.FCREATEDATE < b.FCREATEDATE WHERE b.FBARCODE = @barCode AND NOT EXISTS
            (SELECT 1 FROM T_BD_BARCODESCANINFO s WHERE s.FBARCODE = m.FBARCODE AND s.FBILLFORMID = @tarBillFormID)", 0, new { barCode, tarBillFormID }) == 0;
    }

    public string GetBillDateByMaterial(Context ctx, string materialnumber, string stocknumber, string barcode)
    {
        // Returns the date part of the earliest creation time among the other codes for this
        // material and stock. The code passed in is excluded.
        return DBUtils.ExecuteScalar(ctx, @"SELECT DATE(MIN(m.FCREATEDATE)) FROM T_BD_BARCODEMAIN m JOIN T_BD_MATERIAL t ON t.FMATERIALID = m.FMATERIALID
            JOIN T_BD_STOCK s ON s.FSTOCKID = m.FSTOCKID WHERE t.FNUMBER = @materialnumber AND s.FNUMBER = @stocknumber AND m.FBARCODE <> @barcode",
            "", new { materialnumber, stocknumber, barcode });
    }

    public long GetStockLocIDByStockID(Context ctx, long lStockID, string stockLocNumber)
    {
        // Only the text before the first '-' is matched, so "A01-03" looks up location "A01".
        // Returns 0 when nothing is found.
        return DBUtils.ExecuteScalar(ctx, "SELECT FLOCID FROM T_BD_STOCKLOC WHERE FSTOCKID = @lStockID AND FNUMBER = @number",
            0L, new { lStockID, number = stockLocNumber.Split('-')[0] });
    }

    public void RepairBarCodeSeq(Context ctx)
    {
        // Sets each rule's counter to its highest numeric serial in the main table. With serials
        // 0001 and 0002 the counter becomes 2, so NextSerial returns 3 next. Rules with no serials
        // keep their counter.
        DBUtils.Execute(ctx, @"INSERT OR REPLACE INTO T_BD_BARCODESEQ (FRULEID, FSEQ) SELECT FRULEID, MAX(CAST(FSERIAL AS INTEGER))
            FROM T_BD_BARCODEMAIN WHERE FSERIAL IS NOT NULL GROUP BY FRULEID");
    }
}
