// 替身：Kingdee BOS 宿主平台的数据访问（SQLite）与单据存取，只含被调用的成员。
using System.Text.Json;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Microsoft.Data.Sqlite;

namespace Kingdee.BOS.App.Data;

/// <summary>
/// 数据访问：在 ctx.DBId 的库上执行 SQL，参数取自对象的属性
/// </summary>
public static class DBUtils
{
    public static DynamicObjectCollection ExecuteDynamicObject(Context ctx, string sql, object args = null)
    {
        return Run(ctx, sql, args, cmd =>
        {
            var rows = new DynamicObjectCollection();
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                var row = new DynamicObject();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                rows.Add(row);
            }
            return rows;
        });
    }

    public static int Execute(Context ctx, string sql, object args = null)
    {
        return Run(ctx, sql, args, cmd => cmd.ExecuteNonQuery());
    }

    public static T ExecuteScalar<T>(Context ctx, string sql, T defaultValue, object args = null)
    {
        var value = Run(ctx, sql, args, cmd => cmd.ExecuteScalar());
        return value == null || value is DBNull ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
    }

    private static T Run<T>(Context ctx, string sql, object args, Func<SqliteCommand, T> action)
    {
        using var connection = new SqliteConnection(ctx.DBId);
        connection.Open();
        using var cmd = new SqliteCommand(sql, connection);
        var values = args as IDictionary<string, object> ?? args?.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(args));
        foreach (var pair in values ?? new Dictionary<string, object>())
        {
            cmd.Parameters.AddWithValue("@" + pair.Key, pair.Value ?? DBNull.Value);
        }
        return action(cmd);
    }
}

/// <summary>
/// 单据存取（JSON 存于 T_BOS_BILL）
/// </summary>
public static class BillStore
{
    public static IOperationResult Save(Context ctx, string formId, string status, DynamicObject[] bills)
    {
        foreach (var bill in bills)
        {
            bill["FID"] = DBUtils.ExecuteScalar<long>(ctx, "SELECT IFNULL(MAX(FID), 0) + 1 FROM T_BOS_BILL", 0);
            if (string.IsNullOrEmpty(bill["FBillNo"] as string))
            {
                bill["FBillNo"] = formId + bill["FID"];
            }
            bill["FDocumentStatus"] = status;
            DBUtils.Execute(ctx, "INSERT INTO T_BOS_BILL VALUES (@id, @formId, @billNo, @status, @data)",
                new { id = bill["FID"], formId, billNo = bill["FBillNo"], status, data = JsonSerializer.Serialize(bill) });
        }
        return new OperationResult { IsSuccess = true, SuccessDataEnity = new DynamicObjectCollection(bills) };
    }

    public static DynamicObject[] Load(Context ctx, string formId, long id)
    {
        return DBUtils.ExecuteDynamicObject(ctx, "SELECT FDATA FROM T_BOS_BILL WHERE FFORMID = @formId AND FID = @id", new { formId, id })
            .Select(row => (DynamicObject)Read(JsonDocument.Parse((string)row["FDATA"]).RootElement)).ToArray();
    }

    private static object Read(JsonElement element)
    {
        return element.ValueKind switch
        {
            JsonValueKind.Object => element.EnumerateObject().Aggregate(new DynamicObject(), (obj, property) => { obj[property.Name] = Read(property.Value); return obj; }),
            JsonValueKind.Array => new DynamicObjectCollection(element.EnumerateArray().Select(item => (DynamicObject)Read(item))),
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Number => element.GetDecimal(),
            JsonValueKind.Null => null,
            _ => element.GetBoolean()
        };
    }
}
