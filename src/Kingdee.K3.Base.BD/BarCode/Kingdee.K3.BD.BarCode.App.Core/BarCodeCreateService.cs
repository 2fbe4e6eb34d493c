/*
 * Turns bill rows into barcodes using a stored rule. The rule's ordered segments are loaded once,
 * and each segment is filled from the row's mapped field or from a per-rule serial counter. The
 * segment values are joined with the separator from the first rule row, and the record is saved to
 * the main table with its code. Each saved code is collected in order into the result.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.K3.BD.BarCode.Core;

namespace Kingdee.K3.BD.BarCode.App.Core;

/// <summary>
/// 条码生成服务：按规则为单据行生成条码
/// </summary>
public class BarCodeCreateService : IBarCodeCreateService
{
    public BarCodeCreateResult BarCodeCreateByRule(Context ctx, BusinessInfo billInfo, long sRuleId, ExtendedDataEntity[] barCodeDataEntity)
    {
        var common = ServiceFactory.GetCommonService(ctx);
        var items = common.GetBarCodeRuleById(ctx, sRuleId);
        // An unknown rule returns with IsSuccess left false and nothing saved.
        if (items.Length == 0)
        {
            return new BarCodeCreateResult { Message = "条码规则不存在：" + sRuleId };
        }
        // Maps rule item keys to bill field names. An unmapped key reads the bill field with the
        // same name.
        var fields = common.GetBarCodeItemFieldDic(ctx, billInfo.FormId, (int)sRuleId);
        var result = new BarCodeCreateResult { IsSuccess = true };
        foreach (var row in barCodeDataEntity)
        {
            var main = new DynamicObject { ["FRULEID"] = sRuleId, ["FBILLFORMID"] = billInfo.FormId, ["FBILLNO"] = row.DataEntity["FBillNo"], ["FCREATEDATE"] = DateTime.Now };
            foreach (var item in items)
            {
                var key = (string)item["FITEMKEY"];
                // PadLeft only adds zeros and never cuts, so serial 12345 with length 4 stays
                // "12345".
                main[key] = key == "FSERIAL" ? NextSerial(ctx, sRuleId).ToString().PadLeft(Convert.ToInt32(item["FLENGTH"]), '0')
                    : row.DataEntity[fields.GetValueOrDefault(key, key)];
            }
            // Segments follow FSEQ order. The FMATERIALID=100, FLOT=L100, serial 0001 row gives
            // "100/L100/0001".
            main["FBARCODE"] = string.Join((string)items[0]["FSEP"], items.Select(item => main[(string)item["FITEMKEY"]]));
            // The save result is not checked, and the code is added to the result either way.
            common.SaveBarCodeMainFile(ctx, main);
            result.BarCodes.Add((string)main["FBARCODE"]);
        }
        return result;
    }

    private static long NextSerial(Context ctx, long ruleId)
    {
        // An atomic upsert that returns the new counter: 1 the first time a rule is used, then 2,
        // 3 and so on. The counter is shared across all bills and forms using the rule.
        return DBUtils.ExecuteScalar(ctx, @"INSERT INTO T_BD_BARCODESEQ (FRULEID, FSEQ) VALUES (@ruleId, 1)
            ON CONFLICT (FRULEID) DO UPDATE SET FSEQ = FSEQ + 1 RETURNING FSEQ", 0L, new { ruleId });
    }
}
