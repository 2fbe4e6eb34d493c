using System;
using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
    /// 条码打印服务
    /// </summary>
    [ServiceContract]
    public interface IBarCodePrintService
    {
        /// <summary>
        /// 获取服务器所有的打印机
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns>打印机列表</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<EnumItem> GetLocalPrinters(Context ctx, long userId, long orgId, string ip);

        /// <summary>
        /// 获取默认打印机
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns>打印机名称</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetDefaultPrinter(Context ctx, long userId, long orgId, string ip);

        /// <summary>
        /// 更新条码打印信息至条码主档
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barcode">条码</param>
        /// <param name="userId">打印用户Id</param>
        /// <param name="printDt">打印时间</param>
        /// <param name="ruleId">条码规则Id</param>
        /// <param name="printNumber">打印机编号</param>
        /// <param name="printCount">条码总打印次数</param>
         
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdatePrintCountToMain(Context ctx, string barcode, long userId, DateTime printDt, long ruleId, int printNumber, int printCount);

        /// <summary>
        /// 保存打印地址
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="printAddress">打印地址</param>
        /// <param name="userId">用户Id</param>
        /// <param name="orgId">组织Id</param>
        /// <param name="ip">手机端IP</param>
         
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SavePrintAddress(Context ctx, string printAddress, long userId, long orgId, string ip);

        /// <summary>
        /// 获取条码打印总数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="barCode">条码</param>
        /// <returns>条码打印总数</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetPrintCountByBarCode(Context ctx, string barCode);

        /// <summary>
        /// 判断条码是否已打印过
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billNo">单据编码</param>
        /// <param name="lItemID">物料ID</param>
        /// <param name="formID">单据ID</param>
        /// <returns>true 是/false 否</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsPrintedBarCode(Context ctx, string billNo, long lItemID, string formID);

        /// <summary>
        /// 打印
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection IsPrintedBarCodes(Context ctx, string billNos, string itemIDs, string formID);
    }
}
