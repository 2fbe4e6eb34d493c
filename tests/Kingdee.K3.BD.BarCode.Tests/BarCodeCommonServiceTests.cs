/*
 * Tests the common service against a fresh SQLite database per test, taken from BarCodeTestBase.
 * Each test seeds tables with Sql and checks the service's answers on barcode rules, default rules
 * per form, cache removal, system parameters, note templates, the barcode main file, outbound
 * order checks and stock locations. The expected values encode the behaviour that the service must
 * keep.
 */
using Kingdee.BOS.Cache;

namespace Kingdee.K3.BD.BarCode.Tests;

public class BarCodeCommonServiceTests : BarCodeTestBase
{
    /// <summary>
    /// A service is resolved through ServiceFactory with the test context on every access.
    /// </summary>
    private IBarCodeCommonService Service => ServiceFactory.GetService<IBarCodeCommonService>(ctx);

    [Fact]
    public void ServiceFactoryGivesServicesAndRefusesNullContext()
    {
        Assert.IsType<App.Core.BarCodeCommonService>(ServiceFactory.GetCommonService(ctx));
        Assert.IsType<App.Core.BarCodeScanService>(ServiceFactory.GetLocalService<IBarCodeScanService>());
        // Assert.Throws needs exactly Exception, not a subclass, when the context is null.
        Assert.Throws<Exception>(() => ServiceFactory.GetService<IBarCodePrintService>(null));
    }

    [Fact]
    public void ReadsRuleItemsAndFieldsAndTurnsSlashSeparator()
    {
        // Rule 1's entries are inserted in sequence order 2 then 1, and both rules start with "/"
        // as separator.
        Sql(@"INSERT INTO T_BD_BARCODERULE VALUES (1, 'R1', '', '/'), (2, 'R2', '', '/');
            INSERT INTO T_BD_BARCODERULEENTRY VALUES (1, 2, 'FSERIAL', 4), (1, 1, 'FLOT', 0), (2, 1, 'FLOT', 0);
            INSERT INTO T_BD_BARCODEITEMFIELD VALUES (1, 'PUR', 'FLOT', 'FLot'), (1, 'PUR', 'FQTY', 'FQty'), (1, 'SAL', 'FLOT', 'F')");
        // Only rule 1 is listed, so only its separator becomes "#", while rule 2 keeps "/". Items
        // come back ordered by sequence, with FLOT first.
        Service.UpdateRuleSep(ctx, new List<int> { 1 });
        var items = Service.GetBarCodeRuleById(ctx, 1);
        Assert.Equal(("FLOT", "FSERIAL", "R1", "#", "/"), (items[0]["FITEMKEY"], items[1]["FITEMKEY"], items[1]["FNUMBER"], items[0]["FSEP"], Service.GetBarCodeRuleById(ctx, 2)[0]["FSEP"]));
        // The SAL field row is not counted for form PUR, and the dictionary maps item key FLOT to
        // field key FLot.
        Assert.Equal((2, "FLot"), (Service.GetBarCodeItemFieldInfo(ctx, "PUR", 1).Count, Service.GetBarCodeItemFieldDic(ctx, "PUR", 1)["FLOT"]));
    }

    [Fact]
    public void KeepsOneDefaultRulePerForm()
    {
        Service.UpdateDefFormToRule(ctx, new Dictionary<int, List<string>> { [1] = new() { "PUR", "SAL" } });
        // The second call gives SAL to rule 2, so SAL's default moves from 1 to 2 while PUR keeps
        // 1. A form with no default gives 0.
        Service.UpdateDefFormToRule(ctx, new Dictionary<int, List<string>> { [2] = new() { "SAL" } });
        Assert.Equal((1, 2, 0), (Service.GetDefRuleIdbyFormId(ctx, "PUR"), Service.GetDefRuleIdbyFormId(ctx, "SAL"), Service.GetDefRuleIdbyFormId(ctx, "STK")));
        // Only the listed forms that have a default rule come back, and STK is left out.
        Assert.Equal(new[] { "PUR", "SAL" }, Service.GetDefFormForRule(ctx, new List<string> { "PUR", "STK", "SAL" }));
    }

    [Fact]
    public void RemovesCacheEntryOfOrg()
    {
        ServerCache.Set(ctx, "BD", "Rule", 1);
        ServerCache.Set(ctx, "BD", "Rule_100", 2);
        // Only the entry whose key has the "_100" suffix is removed. The bare "Rule" entry stays.
        Service.RemoveCache(ctx, "BD", "Rule", 100);
        Assert.Equal((1, null), (ServerCache.Get(ctx, "BD", "Rule"), ServerCache.Get(ctx, "BD", "Rule_100")));
    }

    [Fact]
    public void ReadsParametersWithDefault()
    {
        Sql("INSERT INTO T_BAS_SYSPARAMETER VALUES (1, 'PUR', 'A', '1'), (1, 'PUR', 'B', '0'), (2, 'PUR', 'C', '1')");
        // Org 1 has A = "1", while org 2 has no A for PUR, so the passed default "9" is returned.
        Assert.Equal(("1", "9"), (Service.GetSystemProfile(ctx, 1, "PUR", "A", "0"), Service.GetSystemProfile(ctx, 2, "PUR", "A", "9")));
        // The parameter dictionary holds only org 1's PUR rows, A and B.
        Assert.Equal(new Dictionary<string, string> { ["A"] = "1", ["B"] = "0" }, Service.GetBarCodeBillSystemParameters(ctx, 1, "PUR").Parameters);
    }

    [Fact]
    public void ListsNoteTemplatesOfSubSystemAndForm()
    {
        Sql("INSERT INTO T_BAS_NOTETEMPLATE VALUES ('T1', 'A', 'PUR', 'SCM'), ('T2', 'B', 'SAL', 'SCM'), ('T3', 'C', 'PUR', 'MFG')");
        // T1 and T2 are of subsystem SCM, while the form filter PUR gives the captions A and C.
        Assert.Equal(new[] { "T1", "T2" }, Service.GetValidNoteTemplatesBySubSys(ctx, "SCM").Select(t => t.Value));
        Assert.Equal(new[] { "A", "C" }, Service.GetValidNoteTemplatesByBillId(ctx, "PUR").Select(t => t.Caption));
    }

    [Fact]
    public void SavesMainFileAndRepairsSequence()
    {
        Service.SaveBarCodeMainFile(ctx, new DynamicObject { ["FBARCODE"] = "A7", ["FRULEID"] = 1, ["FSERIAL"] = "07" });
        Service.SaveBarCodeMainFile(ctx, new DynamicObject { ["FBARCODE"] = "A12", ["FRULEID"] = 1, ["FSERIAL"] = "12" });
        // After the repair, rule 1's sequence equals its highest serial, 12, taken from "07" and
        // "12".
        Service.RepairBarCodeSeq(ctx);
        Assert.Equal(new[] { "A7", "A12" }, Service.GetBarCodeMainFile(ctx).Select(r => r["FBARCODE"]));
        Assert.Equal(12L, DBUtils.ExecuteScalar(ctx, "SELECT FSEQ FROM T_BD_BARCODESEQ WHERE FRULEID = 1", 0L));
    }

    [Fact]
    public void ChecksOutboundScanOrder()
    {
        // OLD and NEW share material 10 and stock 20, and OLD is older. X belongs to another
        // material.
        Sql(@"INSERT INTO T_BD_MATERIAL VALUES (10, 'M'); INSERT INTO T_BD_STOCK VALUES (20, 'S');
            INSERT INTO T_BD_BARCODEMAIN (FBARCODE, FMATERIALID, FSTOCKID, FCREATEDATE) VALUES ('OLD', 10, 20, '2026-01-05 08:00'), ('NEW', 10, 20, '2026-02-01'), ('X', 11, 20, '2025-01-01')");
        // NEW is not first in while the older OLD is unscanned. OLD is first in.
        Assert.Equal((false, true), (Service.IsFirstInThenOut(ctx, "NEW", "SAL"), Service.IsFirstInThenOut(ctx, "OLD", "SAL")));
        // The expected date is the date part of OLD's creation time. An unknown stock "T" gives
        // "".
        Assert.Equal(("2026-01-05", ""), (Service.GetBillDateByMaterial(ctx, "M", "S", "NEW"), Service.GetBillDateByMaterial(ctx, "M", "T", "NEW")));
        Sql("INSERT INTO T_BD_BARCODESCANINFO (FBARCODE, FBILLFORMID) VALUES ('OLD', 'SAL')");
        // Once OLD is recorded in a SAL bill, it cannot be scanned out again for SAL but still can
        // for STK, and NEW then becomes first in for SAL.
        Assert.Equal((false, true, true), (Service.IsCanOutScan(ctx, "OLD", "SAL"), Service.IsCanOutScan(ctx, "OLD", "STK"), Service.IsFirstInThenOut(ctx, "NEW", "SAL")));
    }

    [Fact]
    public void FindsStockLocationByNumberBeforeDash()
    {
        Sql("INSERT INTO T_BD_STOCKLOC VALUES (5, 20, 'L1'), (6, 21, 'L1')");
        // Only the part before the dash, "L1", is matched, and only within the given stock, so
        // stock 21 gives 6 rather than 5. The unknown "L2" gives 0.
        Assert.Equal((6L, 0L), (Service.GetStockLocIDByStockID(ctx, 21, "L1-Shelf"), Service.GetStockLocIDByStockID(ctx, 20, "L2-Shelf")));
    }
}
