/*
 * Tests the scan service on a fresh database per test. The tests cover bill type lookup, draft
 * saving, creating a bill from scan summary rows with and without merging, per-user defaults, the
 * bill queue, and barcode status updates. CreateNewBillMergesRowsAndRecordsBarCodes traces how
 * summary rows become entry rows and how each barcode's entry sequence is recorded.
 */
namespace Kingdee.K3.BD.BarCode.Tests;

public class BarCodeScanServiceTests : BarCodeTestBase
{
    private IBarCodeScanService Service => ServiceFactory.GetService<IBarCodeScanService>(ctx);

    [Fact]
    public void ReadsBillTypes()
    {
        Sql("INSERT INTO T_BAS_BILLTYPE VALUES ('t1', 'RK01', '', 'STK'), ('t2', 'RK02', '', 'STK')");
        Assert.Equal("STK", Service.GetBillNameByBillTypeNumber(ctx, "RK02"));
        Assert.Equal(new[] { "RK01", "RK02" }, Service.GetBillTypesByBillName(ctx, "STK"));
    }

    [Fact]
    public void CreatesDraftBillThatLoadsBack()
    {
        var id = Service.CreatDraftBill(ctx, "PUR", new[] { new DynamicObject { ["FQty"] = 5 } }).SuccessDataEnity[0]["FID"];
        var bill = ServiceFactory.GetCommonService(ctx).LoadBillData(ctx, "PUR", Convert.ToInt32(id))[0];
        // The first bill's number is form id plus FID, "PUR1". The quantity loads back as the
        // decimal 5m.
        Assert.Equal(("PUR1", "Z", 5m), (bill["FBillNo"], bill["FDocumentStatus"], bill["FQty"]));
    }

    [Fact]
    public void CreateNewBillMergesRowsAndRecordsBarCodes()
    {
        // Scan record 5 starts with status A and user 0.
        Sql("INSERT INTO T_BD_BARCODESCAN VALUES (5, 'A', 0)");
        // Summary rows 0 and 2 share FItem 10, so an outbound transfer merges them.
        var rows = new DynamicObjectCollection(new[] { (10, 2m), (11, 1m), (10, 3m) }.Select(r => new DynamicObject { ["FItem"] = r.Item1, ["FQty"] = r.Item2 }));
        var mapping = new Dictionary<string, int> { ["B1"] = 0, ["B2"] = 1, ["B3"] = 2 };
        var bill = Service.CreateNewBill(ctx, "STK", "RK01", 1, 5, null, rows, mapping, true).SuccessDataEnity[0];
        // Merging gives entry quantities 5 (2 + 3) and 1.
        Assert.Equal(new object[] { 5m, 1m }, ((DynamicObjectCollection)bill["FEntity"]).Select(r => r["FQty"]));
        // B3's summary row 2 merged into entry row 1, so B3 records sequence 1 like B1.
        Assert.Equal(new[] { "B1:1", "B2:2", "B3:1" }, DBUtils.ExecuteDynamicObject(ctx,
            "SELECT FBARCODE || ':' || FENTRYSEQ AS V FROM T_BD_BARCODESCANINFO WHERE FBILLNO = 'STK1' AND FBILLTYPEID = 'RK01'").Select(r => r["V"]));
        // The scan record becomes "C" under the context's user 7.
        Assert.Equal("C", DBUtils.ExecuteScalar(ctx, "SELECT FSTATUS FROM T_BD_BARCODESCAN WHERE FCREATEUSERID = 7", ""));
        // Without an outbound transfer, no rows merge, so all 3 entry rows remain.
        Assert.Equal(3, ((DynamicObjectCollection)Service.CreateNewBill(ctx, "STK", "RK01", 1, 5, null, rows, mapping, false).SuccessDataEnity[0]["FEntity"]).Count);
    }

    [Fact]
    public void KeepsUserDefaultsPerForm()
    {
        Service.SaveDefaultToDB(ctx, 7, "SCAN", 1, "PUR", "STK", "T1");
        // The second save for user 7 and form SCAN replaces the first.
        Service.SaveDefaultToDB(ctx, 7, "SCAN", 2, "PUR", "STK", "T2");
        var values = Service.GetDefaultFromDB(ctx, 7, "SCAN");
        // Every value comes back as a string, and user 8 has no defaults.
        Assert.Equal(("2", "PUR", "STK", "T2", 0), (values["BarCodeRuleID"], values["sourceBillFormID"], values["createBillFormID"], values["createBillType"], Service.GetDefaultFromDB(ctx, 8, "SCAN").Count));
    }

    [Fact]
    public void TracksBillQueue()
    {
        Service.SaveBillQueue(ctx, "g1", 0, "A", "", "m1");
        Service.SaveBillQueue(ctx, "g1", 12, "C", "SO12", "m1");
        // The second save overwrites g1/m1, while MD5 m2 finds no queue row and gives 0.
        Assert.Equal((12L, 0L, "C"), (Service.GetBillQueueInfo(ctx, "g1", "m1"), Service.GetBillQueueInfo(ctx, "g1", "m2"), Service.GetBillQueueStatus(ctx, "g1", "m1")["FSTATUS"]));
    }

    [Fact]
    public void SetsForbidAndCountStatuses()
    {
        Sql("INSERT INTO T_BD_BARCODEMAIN (FID, FBARCODE, FPACKBARCODE) VALUES (1, 'B1', 'P'), (2, 'B2', NULL), (3, 'B3', NULL)");
        // FID 2 does not hold B1, so 0 rows are updated, while FID 1 updates 1. The list updates
        // both B2 and B3. An already set flag still counts as an updated row.
        Assert.Equal((0, 1, 2, 1, 1), (Service.UpdateBarCodeForbidStatus(ctx, 2, "B1"), Service.UpdateBarCodeForbidStatus(ctx, 1, "B1"),
            Service.UpdateBarCodeInvStatus(ctx, new List<string> { "B2", "B3" }), Service.UpdateBarCodeInvStatus(ctx, 3, "B3"), Service.UpdateBarCodeForbidStatus(ctx, new List<string> { "B3" })));
        var status = Service.GetBarCodeForbidAndInvStatus(ctx, "B1");
        // B1 keeps inventory status "0", and B2's NULL packing barcode gives "".
        Assert.Equal(("B", "0", "P", ""), (status["FFORBIDSTATUS"], status["FINVSTATUS"], Service.GetPackingBarcode(ctx, "B1"), Service.GetPackingBarcode(ctx, "B2")));
    }

    [Fact]
    public void InsertsCountRowsAndRefusesOldPdaBarCode()
    {
        // Each info adds one row, including the one without FQty.
        Assert.Equal(2, Service.InsertBarcodeInventoryDataEntry(ctx, "INV1", new() { new() { ["FBarCode"] = "B1" }, new() { ["FBarCode"] = "B2", ["FQty"] = "4" } }));
        Assert.Throws<KDException>(() => Service.CheckPDAVersion("1/L1"));
        Service.CheckPDAVersion("1#L1");
    }
}
