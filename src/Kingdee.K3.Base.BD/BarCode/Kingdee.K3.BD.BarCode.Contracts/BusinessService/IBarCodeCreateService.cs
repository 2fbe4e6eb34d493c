using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.DynamicFormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.ConvertElement;
using Kingdee.BOS.Core.Bill.ServiceArgs;
using Kingdee.K3.BD.BarCode.Core;
using System.ServiceModel;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
    /// 条码生成数据服务(条规范化改版)
    /// </summary>
    [ServiceContract]
    public interface IBarCodeCreateService
    {
        /// <summary>
        /// 根据条码规则进行解析生成条码数据对象(条码规范化改版)
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billInfo">单据元数据</param>
        /// <param name="sRuleId">条码规则Id</param>
        /// <param name="barCodeDataEntity">条码数据对象</param>
        /// <returns>解析结果</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        BarCodeCreateResult BarCodeCreateByRule(Context ctx, BusinessInfo billInfo, long sRuleId, ExtendedDataEntity[] barCodeDataEntity);
    }
}
