/*
 * Each test instance gets its own context, whose DBId is a SQLite connection string to a new
 * temporary file with user 7. The constructor builds the schema from Host.sql followed by
 * BarCode.sql. Sql runs any batch of statements on that database, so seeded rows never reach
 * another test.
 */
namespace Kingdee.K3.BD.BarCode.Tests;

/// <summary>
/// 测试基类：每个测试一个新建的 SQLite 账套库和指向它的上下文
/// </summary>
public abstract class BarCodeTestBase
{
    protected readonly Context ctx = new Context { ServerUrl = "local", UserId = 7, DBId = "Data Source=" + Path.GetTempFileName() };

    protected BarCodeTestBase()
    {
        // Host.sql is placed before BarCode.sql, and both run as one batch.
        Sql(File.ReadAllText(AppContext.BaseDirectory + "Sql/Host.sql") + File.ReadAllText(AppContext.BaseDirectory + "Sql/BarCode.sql"));
    }

    protected void Sql(string sql)
    {
        DBUtils.Execute(ctx, sql);
    }

}
