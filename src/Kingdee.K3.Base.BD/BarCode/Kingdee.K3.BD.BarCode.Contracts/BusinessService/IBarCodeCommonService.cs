using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.K3.BD.BarCode.Core;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
    /// 条码公共服务接口
    /// </summary>
    [ServiceContract]
    public interface IBarCodeCommonService
    {
        /// <summary>
        /// 根据条码规则Id返回扫描规则对象
        /// </summary>
        /// <param name="ctx">基础服务上下文</param>
        /// <param name="barcodeRuleId">条码规则Id</param>
        /// <returns>动态对象数据集合</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] GetBarCodeRuleById(Context ctx, long barcodeRuleId);

        /// <summary>
        /// Removes the cached entry named by region and key. orgid defaults to -1 when a caller
        /// omits it. That default is compiled into each assembly that calls through this interface,
        /// so changing it here only takes effect once those callers are rebuilt. The default is not
        /// carried into the service contract, so a client built from the contract metadata has to
        /// pass orgid explicitly. Every method here is a WCF operation, so operation names must
        /// stay unique within the contract. Adding an overload of RemoveCache, or of any other
        /// method, would fail when the contract is loaded unless the overload is given its own
        /// operation name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void RemoveCache(Context ctx, string region, string key, long orgid = -1);

        /// <summary>
        /// 获取条码单据系统参数
        /// </summary>
        /// <param name="ctx">基础服务上下文</param>
        /// <param name="orgId">组织Id</param>
        /// <param name="billNo">单据编码</param>
        /// <returns>条码参数集合</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        BarCodeSysParamsModel GetBarCodeBillSystemParameters(Context ctx, long orgId, string billNo);

        /// <summary>
        /// 获取系统配置参数值
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ID</param>
        /// <param name="category">参数项类别</param>
        /// <param name="key">key名称</param>
        /// <param name="defvalue">默认值</param>
        /// <returns>参数值</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue);

        /// <summary>
        /// 获取可用单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="fSubSysID">子系统ID</param>
        /// <returns>可用单据列表</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<EnumItem> GetValidNoteTemplatesBySubSys(Context ctx, string fSubSysID);

        /// <summary>
        /// 根据单据Id获取可用单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billId">单据Id</param>
        /// <returns>可用单据列表</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<EnumItem> GetValidNoteTemplatesByBillId(Context ctx, string billId);

        /// <summary>
        /// 根据默认单据ID获取条码规则
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="formId">单据Id</param>
        /// <returns>条码规则Id</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetDefRuleIdbyFormId(Context ctx, string formId);

        /// <summary>
        /// 根据条码数据对象
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="doBarCode">条码数据对象</param>
        /// <returns>true成功/false失败</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool SaveBarCodeMainFile(Context ctx, DynamicObject doBarCode);

        /// <summary>
        /// 获取条码规则分录信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="sformid">单据ID</param>
        /// <param name="sruleid">规则ID</param>
        /// <returns>分录信息数据集</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBarCodeItemFieldInfo(Context ctx, string sformid, int sruleid);

        /// <summary>
        /// 修改默认单据（条码规则选择）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dBilllList">默认参数数据集</param>
        /// <returns>true成功/false失败</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool UpdateDefFormToRule(Context ctx, Dictionary<int, List<string>> dBilllList);

        /// <summary>
        /// 获取条码规则分录数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="sformid">单据ID</param>
        /// <param name="sruleid">规则ID</param>
        /// <returns>分录数据集</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<string, string> GetBarCodeItemFieldDic(Context ctx, string sformid, int sruleid);

        /// <summary>
        /// 获取默认单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lFormIds">单据ID数据集</param>
        /// <returns>默认单据数据集</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetDefFormForRule(Context ctx, List<string> lFormIds);

        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="bill">单据ID</param>
        /// <param name="id">单据数据ID</param>
        /// <returns>单据数据</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] LoadBillData(Context ctx, string bill, int id);

        /// <summary>
        /// 获取条码主数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns>条码主数据集</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBarCodeMainFile(Context ctx);

        /// <summary>
        /// 修改规则条码间隔符号（单据解析规则值为“/”时，存储到数据库时更改为“#”）
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool UpdateRuleSep(Context ctx, List<int> ruleids);

        /// <summary>
        /// 根据条码是否已扫描出库
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barCode">条码</param>
        /// <returns>true (是)| false 否)</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsCanOutScan(Context ctx, string barCode, string tarBillFormID);

        /// <summary>
        /// 根据条码，判断先进先出模式（true/先进先出 false/后进先出）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barCode">条码</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsFirstInThenOut(Context ctx, string barCode, string tarBillFormID);

        /// <summary>
        /// Looks up a bill date from a material number, a stock number and a barcode. All three are
        /// text codes rather than Ids, unlike GetStockLocIDByStockID below, which takes a stock Id.
        /// The date comes back as a string, not a DateTime, so parsing and format handling are left
        /// to the caller. As with the other operations here, the declared fault contract means a
        /// service-side failure reaches the client as a FaultException of ServiceFault. Callers
        /// should handle it the same way they do for the rest of this contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetBillDateByMaterial(Context ctx, string materialnumber, string stocknumber, string barcode);

        /// <summary>
        /// 根据仓库编码获取仓位KeyID
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lStockID">仓库ID</param>
        /// <param name="stockLocNumber">仓位编码（与名称之间用“-”分割）</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        long GetStockLocIDByStockID(Context ctx, long lStockID, string stockLocNumber);

        /// <summary>
        /// 修复条码生成号
        /// </summary>
        /// <param name="ctx">上下文</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void RepairBarCodeSeq(Context ctx);
    }
}
