/*
 * Turns a barcode string back into bill field values. It splits the code on the rule's separator
 * and maps each part, by segment position, to the bill field configured for that segment.
 * ExplainBarCode_New picks the rule when the caller has none, and the JSON variant serializes the
 * same result.
 */
using System.Text.Json;

namespace Kingdee.K3.BD.BarCode.App.Core;

/// <summary>
/// 条码解析服务
/// </summary>
public class BarCodeExplainService : IBarCodeExplainService
{
    public DynamicObject ExplainBarCode(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo)
    {
        var common = ServiceFactory.GetCommonService(ctx);
        var items = common.GetBarCodeRuleById(ctx, barcodeRule);
        // With no rule rows, values is null. The null-lifted comparison below is then true and
        // throws. A count mismatch, such as "101/L101" against three segments, also throws.
        var values = items.Length == 0 ? null : barcode.Split((string)items[0]["FSEP"]);
        if (values?.Length != items.Length)
        {
            throw new KDException("BarCode", "条码与条码规则不符：" + barcode);
        }
        var fields = common.GetBarCodeItemFieldDic(ctx, billTypeName, (int)barcodeRule);
        var result = new DynamicObject();
        for (int i = 0; i < items.Length; i++)
        {
            var key = (string)items[i]["FITEMKEY"];
            // Every value stays a string, such as "101" rather than the number 101.
            result[fields.GetValueOrDefault(key, key)] = values[i];
        }
        if (!string.IsNullOrEmpty(billNo))
        {
            // An empty billNo leaves FBillNo unset.
            result["FBillNo"] = billNo;
        }
        return result;
    }

    public DynamicObject ExplainBarCode_New(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo, ref long barCodeRuleID)
    {
        // The rule is resolved in order: the caller's positive id, then the rule recorded on the
        // code in the main table, then the form's default rule.
        if (barcodeRule <= 0)
        {
            barcodeRule = DBUtils.ExecuteScalar(ctx, "SELECT FRULEID FROM T_BD_BARCODEMAIN WHERE FBARCODE = @barcode", 0L, new { barcode });
        }
        if (barcodeRule <= 0)
        {
            barcodeRule = ServiceFactory.GetCommonService(ctx).GetDefRuleIdbyFormId(ctx, billTypeName);
        }
        // The chosen id is reported through the ref parameter before parsing, even when it is 0
        // and parsing then throws.
        barCodeRuleID = barcodeRule;
        return ExplainBarCode(ctx, barcode, barcodeRule, billTypeName, billNo);
    }

    public string ExplainBarCodeToJsonString(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo)
    {
        // Exceptions from ExplainBarCode reach the caller instead of a JSON result.
        return JsonSerializer.Serialize(ExplainBarCode(ctx, barcode, barcodeRule, billTypeName, billNo));
    }
}
