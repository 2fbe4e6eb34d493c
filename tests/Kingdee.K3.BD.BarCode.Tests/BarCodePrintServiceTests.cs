/*
 * Tests print settings and print counts. Printers are listed for the last saved print address, and
 * print counts written to the barcode main file are read back per barcode and per bill.
 */
namespace Kingdee.K3.BD.BarCode.Tests;

public class BarCodePrintServiceTests : BarCodeTestBase
{
    private IBarCodePrintService Service => ServiceFactory.GetService<IBarCodePrintService>(ctx);

    [Fact]
    public void ListsPrintersOfSavedAddress()
    {
        Sql("INSERT INTO T_BAS_PRINTER VALUES ('PC1', 'Zebra', 0), ('PC1', 'TSC', 1), ('PC2', 'Other', 1)");
        Service.SavePrintAddress(ctx, "PC2", 7, 100, "pda");
        // The second save replaces PC2 with PC1, so only PC1's printers are listed.
        Service.SavePrintAddress(ctx, "PC1", 7, 100, "pda");
        Assert.Equal(new[] { "Zebra", "TSC" }, Service.GetLocalPrinters(ctx, 7, 100, "pda").Select(p => p.Caption));
        // The default printer is PC1's printer flagged 1. With 200 as the second number, no
        // address was saved, so the result is "".
        Assert.Equal(("TSC", ""), (Service.GetDefaultPrinter(ctx, 7, 100, "pda"), Service.GetDefaultPrinter(ctx, 7, 200, "pda")));
    }

    [Fact]
    public void WritesPrintCountAndFindsPrintedBills()
    {
        Sql("INSERT INTO T_BD_BARCODEMAIN (FBARCODE, FRULEID, FBILLFORMID, FBILLNO, FMATERIALID) VALUES ('B1', 1, 'PUR', 'P1', 10), ('B2', 1, 'PUR', 'P2', 11), ('B3', 1, 'PUR', 'P3', 10)");
        Service.UpdatePrintCountToMain(ctx, "B1", 7, DateTime.Now, 1, 3, 2);
        Service.UpdatePrintCountToMain(ctx, "B2", 7, DateTime.Now, 1, 3, 1);
        // B1's count is 2, the last argument given for B1. B3 was never printed, so its count is
        // 0.
        Assert.Equal((2, 0), (Service.GetPrintCountByBarCode(ctx, "B1"), Service.GetPrintCountByBarCode(ctx, "B3")));
        Assert.Equal((true, false), (Service.IsPrintedBarCode(ctx, "P1", 10, "PUR"), Service.IsPrintedBarCode(ctx, "P3", 10, "PUR")));
        // The comma-separated bill and material lists return only the bills that have a printed
        // barcode, P1 and P2.
        Assert.Equal(new[] { "P1", "P2" }, Service.IsPrintedBarCodes(ctx, "P1,P2,P3", "10,11", "PUR").Select(r => r["FBILLNO"]));
    }
}
