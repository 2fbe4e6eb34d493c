/*
 * Plain result holders. Parameters holds the system parameter keys and values, and
 * BarCodeCreateResult carries success, a message and the generated codes in order.
 */
namespace Kingdee.K3.BD.BarCode.Core;

/// <summary>
/// 条码单据系统参数（参数键对参数值）
/// </summary>
public class BarCodeSysParamsModel
{
    public Dictionary<string, string> Parameters { get; } = new();
}

/// <summary>
/// 条码生成结果
/// </summary>
public class BarCodeCreateResult
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public List<string> BarCodes { get; } = new();
}
