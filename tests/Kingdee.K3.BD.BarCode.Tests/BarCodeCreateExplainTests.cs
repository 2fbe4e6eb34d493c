/*
 * Tests barcode creation and explanation on rule 1, whose entries are material, lot and a 4-digit
 * serial joined by "/". For form PUR, the material item is mapped to field FItem, and rule 1 is
 * the default rule of form SAL. Barcodes built from bill rows must explain back to the same field
 * values, and rule lookup must fall back from a stored barcode to the form's default rule.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.K3.BD.BarCode.Tests;

public class BarCodeCreateExplainTests : BarCodeTestBase
{
    private IBarCodeExplainService Explain => ServiceFactory.GetService<IBarCodeExplainService>(ctx);

    public BarCodeCreateExplainTests()
    {
        Sql(@"INSERT INTO T_BD_BARCODERULE VALUES (1, 'R1', '', '/'); INSERT INTO T_BD_BARCODEDEFFORM VALUES (1, 'SAL');
            INSERT INTO T_BD_BARCODERULEENTRY VALUES (1, 2, 'FLOT', 0), (1, 1, 'FMATERIALID', 0), (1, 3, 'FSERIAL', 4);
            INSERT INTO T_BD_BARCODEITEMFIELD VALUES (1, 'PUR', 'FMATERIALID', 'FItem')");
    }

    /// <summary>
    /// Builds two rows of bill P1 with FItem 100 and 200 and lots L100 and L200, and creates
    /// barcodes for them on the given rule.
    /// </summary>
    private Core.BarCodeCreateResult Create(long ruleId)
    {
        var rows = new[] { 100, 200 }.Select(i => new ExtendedDataEntity { DataEntity = new DynamicObject { ["FBillNo"] = "P1", ["FItem"] = i, ["FLOT"] = "L" + i } });
        return ServiceFactory.GetService<IBarCodeCreateService>(ctx).BarCodeCreateByRule(ctx, new BusinessInfo { FormId = "PUR" }, ruleId, rows.ToArray());
    }

    [Fact]
    public void CreatesBarCodesThatExplainBack()
    {
        // Segments follow entry sequence (material, lot, serial). The material value is read from
        // FItem through the mapping, and the serial counts 0001 and 0002.
        Assert.Equal(new[] { "100/L100/0001", "200/L200/0002" }, Create(1).BarCodes);
        Assert.Equal(new[] { "P1", "P1" }, ServiceFactory.GetCommonService(ctx).GetBarCodeMainFile(ctx).Select(r => r["FBILLNO"]));
        var values = Explain.ExplainBarCode(ctx, "200/L200/0002", 1, "PUR", "P1");
        // Segments come back under the form's field keys, so the material lands in FItem, and the
        // bill number is taken from the argument.
        Assert.Equal(("200", "L200", "0002", "P1"), (values["FItem"], values["FLOT"], values["FSERIAL"], values["FBillNo"]));
    }

    [Fact]
    public void ExplainNewFindsRuleOfBarCodeThenOfForm()
    {
        Create(1);
        long ruleOfBarCode = 0, ruleOfForm = 0;
        // With rule 0, the rule is found from the stored barcode for PUR.
        Assert.Equal("100", Explain.ExplainBarCode_New(ctx, "100/L100/0001", 0, "PUR", "", ref ruleOfBarCode)["FItem"]);
        // An unseen barcode on SAL uses SAL's default rule. SAL has no field mapping, so the key
        // stays FMATERIALID.
        Assert.Equal("3", Explain.ExplainBarCode_New(ctx, "3/L3/0009", 0, "SAL", "", ref ruleOfForm)["FMATERIALID"]);
        Assert.Equal((1L, 1L), (ruleOfBarCode, ruleOfForm));
        Assert.Contains("\"FLOT\":\"L3\"", Explain.ExplainBarCodeToJsonString(ctx, "3/L3/0009", 1, "SAL", null));
    }

    [Fact]
    public void RefusesOtherShapeAndUnknownRule()
    {
        // A barcode with two segments, where rule 1 has three, must be refused with a KDException.
        Assert.Throws<KDException>(() => Explain.ExplainBarCode(ctx, "100/L1", 1, "PUR", ""));
        var result = Create(9);
        // An unknown rule gives a failed result whose message names the rule id.
        Assert.Equal((false, "条码规则不存在：9"), (result.IsSuccess, result.Message));
    }
}
