/*
 * Builds a sample database in a temporary file, seeds barcode rule 1 with three segments joined by
 * '/', creates barcodes for two stock-in rows through the create service, then decodes the second
 * code back into field values. If no item-field mapping or sequence row is seeded for rule 1, the
 * output is "100/L100/0001, 101/L101/0002".
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.K3.BD.BarCode.Contracts;

var ctx = new Context { ServerUrl = "local", DBId = "Data Source=" + Path.GetTempFileName() };
var sql = AppContext.BaseDirectory + "Sql/";
// The schema scripts run first because the seed inserts need their tables. FSERIAL's FLENGTH of 4
// makes the serial zero-padded to four digits.
DBUtils.Execute(ctx, File.ReadAllText(sql + "Host.sql") + File.ReadAllText(sql + "BarCode.sql") + @"INSERT INTO T_BD_BARCODERULE VALUES (1, 'R01', 'Rule', '/');
    INSERT INTO T_BD_BARCODERULEENTRY VALUES (1, 1, 'FMATERIALID', 0), (1, 2, 'FLOT', 0), (1, 3, 'FSERIAL', 4)");
var rows = new[] { 100, 101 }.Select(id => new ExtendedDataEntity { DataEntity = new DynamicObject { ["FBillNo"] = "RK001", ["FMATERIALID"] = id, ["FLOT"] = "L" + id } });
var barCodes = ServiceFactory.GetService<IBarCodeCreateService>(ctx).BarCodeCreateByRule(ctx, new BusinessInfo { FormId = "STK_InStock" }, 1, rows.ToArray()).BarCodes;
Console.WriteLine("Created: " + string.Join(", ", barCodes));
// barCodes[1] is the second row's code, so it splits into 101, L101 and 0002, and FBillNo is added
// as RK001.
var values = ServiceFactory.GetService<IBarCodeExplainService>(ctx).ExplainBarCode(ctx, barCodes[1], 1, "STK_InStock", "RK001");
Console.WriteLine("Explained " + barCodes[1] + ": " + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)));
