// 替身：Kingdee BOS 宿主平台的类型与服务器缓存，按条码服务的调用写成，只含被调用的成员。
using System.Collections.Concurrent;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS
{
    /// <summary>
    /// 上下文（DBId 为 SQLite 连接串）
    /// </summary>
    public class Context
    {
        public string ServerUrl { get; set; }
        public long UserId { get; set; }
        public string DBId { get; set; }
    }

    /// <summary>
    /// 业务异常
    /// </summary>
    public class KDException : Exception
    {
        public KDException(string code, string message) : base(message)
        {
        }
    }
}

namespace Kingdee.BOS.Rpc
{
    /// <summary>
    /// 服务故障
    /// </summary>
    public class ServiceFault
    {
    }
}

namespace Kingdee.BOS.Util
{
    /// <summary>
    /// 服务容器：按注册的类型名创建服务
    /// </summary>
    public class ServicesContainer
    {
        private static readonly ConcurrentDictionary<string, string> typeNames = new();

        public void Add(string key, string typeName)
        {
            typeNames[key] = typeName;
        }

        public T GetService<T>(string key, string url)
        {
            return typeNames.TryGetValue(key, out var typeName) ? (T)Activator.CreateInstance(Type.GetType(typeName, true)) : default;
        }
    }
}

namespace Kingdee.BOS.Orm.DataEntity
{
    /// <summary>
    /// 动态对象：属性名不区分大小写，未知属性为 null
    /// </summary>
    public class DynamicObject : Dictionary<string, object>
    {
        public DynamicObject() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public DynamicObject(IDictionary<string, object> values) : base(values, StringComparer.OrdinalIgnoreCase)
        {
        }

        public new object this[string name]
        {
            get { return TryGetValue(name, out var value) ? value : null; }
            set { base[name] = value; }
        }
    }

    /// <summary>
    /// 动态对象集合
    /// </summary>
    public class DynamicObjectCollection : List<DynamicObject>
    {
        public DynamicObjectCollection()
        {
        }

        public DynamicObjectCollection(IEnumerable<DynamicObject> items) : base(items)
        {
        }
    }
}

namespace Kingdee.BOS.Core
{
    /// <summary>
    /// 单据行数据包
    /// </summary>
    public class ExtendedDataEntity
    {
        public DynamicObject DataEntity { get; set; }
    }
}

namespace Kingdee.BOS.Core.Metadata
{
    /// <summary>
    /// 枚举项
    /// </summary>
    public class EnumItem
    {
        public string Value { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// 单据元数据
    /// </summary>
    public class BusinessInfo
    {
        public string FormId { get; set; }
    }
}

namespace Kingdee.BOS.Core.DynamicForm
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public interface IOperationResult
    {
        bool IsSuccess { get; }
        DynamicObjectCollection SuccessDataEnity { get; }
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    public class OperationResult : IOperationResult
    {
        public bool IsSuccess { get; set; }
        public DynamicObjectCollection SuccessDataEnity { get; set; }
    }
}

namespace Kingdee.BOS.Cache
{
    /// <summary>
    /// 服务器缓存
    /// </summary>
    public static class ServerCache
    {
        private static readonly ConcurrentDictionary<string, object> items = new();

        public static void Set(Context ctx, string region, string key, object value)
        {
            items[ctx.DBId + "|" + region + "|" + key] = value;
        }

        public static object Get(Context ctx, string region, string key)
        {
            return items.TryGetValue(ctx.DBId + "|" + region + "|" + key, out var value) ? value : null;
        }

        public static void Remove(Context ctx, string region, string key)
        {
            items.TryRemove(ctx.DBId + "|" + region + "|" + key, out _);
        }
    }
}
