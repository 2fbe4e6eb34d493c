// 替身：条码服务引用但未使用其类型的 Kingdee BOS 命名空间，各留一个内部标记类型。
namespace Kingdee.BOS.Core.List { internal class Marker { } }
namespace Kingdee.BOS.Core.Metadata.DynamicFormElement { internal class Marker { } }
namespace Kingdee.BOS.Core.ConvertElement { internal class Marker { } }
namespace Kingdee.BOS.Core.Bill.ServiceArgs { internal class Marker { } }
namespace Kingdee.BOS.Core.DynamicForm.PlugIn { internal class Marker { } }
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args { internal class Marker { } }
