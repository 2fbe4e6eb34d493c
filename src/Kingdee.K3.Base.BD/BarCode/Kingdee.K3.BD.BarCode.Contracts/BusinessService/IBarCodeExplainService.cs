using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
    /// 条码解析(条码规范化改版)
    /// </summary>
    [ServiceContract]
    public interface IBarCodeExplainService
    {
        /// <summary>
        /// 条码解析(条码规范化改版)
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barcode">条码</param>
        /// <param name="barcodeRule">条码规则ID</param>
        /// <param name="billTypeName">单据名称/标识</param>
        /// <param name="billNo">单据编码</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject ExplainBarCode(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject ExplainBarCode_New(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo, ref long barCodeRuleID);

        /// <summary>
        /// 条码解析(从FBarcode_F生成)
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barcode">条码</param>
        /// <param name="barcodeRule">条码规则ID</param>
        /// <param name="billTypeName">扫描规则的表单ID</param>
        /// <param name="billNo">FBarcode_F中的FBillNo</param>
        /// <returns>解析结果</returns>
        string ExplainBarCodeToJsonString(Context ctx, string barcode, long barcodeRule, string billTypeName, string billNo);
    }
}
