using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
    /// 条码扫描服务
    /// </summary>
    [ServiceContract]
    public interface IBarCodeScanService
    {
        /// <summary>
        /// 根据单据类型编码获取单据名称
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billTypeNumber">单据类型编码</param>
        /// <returns>单据名称</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetBillNameByBillTypeNumber(Context ctx, string billTypeNumber);

        /// <summary>
        /// 根据单据类型名称获取单据类型集合
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billName">单据类型名称</param>
        /// <returns>单据类型集合</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetBillTypesByBillName(Context ctx, string billName);

        /// <summary>
        /// 创建单据草稿对象
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billName">单据标识</param>
        /// <param name="doData">DynamicObject</param>
        /// <returns>操作结果</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        IOperationResult CreatDraftBill(Context ctx, string billName, DynamicObject[] doData);

        /// <summary>
        /// 更新扫描任务状态
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="fid">任务Id</param>
        /// <param name="status">状态值</param>
        /// <param name="createUserId">条码开启用户Id</param>
        /// <returns>true|成功 false|失败</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool UpdateBarCodeScanBillStatus(Context ctx, long fid, string status, long createUserId);

        /// <summary>
        /// 根据扫描参数生成单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="targetBillName">目标单名称</param>
        /// <param name="targetBillType">单据类型</param>
        /// <param name="barcodeRuleId">规则Id</param>
        /// <param name="scanFid">扫描任务Id</param>
        /// <param name="barcodeScanBizInfo">扫描业务对象</param>
        /// <param name="scanSummaryData">明细数据(UI不会考虑明细合并问题)</param>
        /// <param name="validCodeAndSumRowMapping">条码 对应 合计子项行的关系映射</param>
        /// <param name="transferTypeOut">判断是否是外部转换类型True|表示根据规则生成单据 false|表示导入目标单</param>
        /// <returns>操作结果</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        IOperationResult CreateNewBill(Context ctx, string targetBillName, string targetBillType,
            long barcodeRuleId, long scanFid, BusinessInfo barcodeScanBizInfo,
            DynamicObjectCollection scanSummaryData, Dictionary<string, int> validCodeAndSumRowMapping, bool transferTypeOut);

        /// <summary>
        /// 保存默认单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="userId">用户ID</param>
        /// <param name="formID">实例ID</param>
        /// <param name="BarCodeRuleID">规则Id</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveDefaultToDB(Context ctx,long userId,string formID,long BarCodeRuleID, string sourceBillFormID, string createBillFormID, string createBillType);

        /// <summary>
        /// 读取默认单据
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<string, string> GetDefaultFromDB(Context ctx, long userId, string formID);

        /// <summary>
        /// 保存扫描条码信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="ScanInfos">扫描条码信息集合</param>
        /// <param name="billid">单据内码</param>
        /// <param name="billform">危险品库存单单据类型内码</param>
        /// <param name="billtypeid">单据类型编码</param>
        /// <param name="billno">单据编码</param>
        /// <param name="transferTypeOut">判断是否是外部转换类型True|表示根据规则生成单据 false|表示导入目标单</param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void saveScanInfo(Context ctx, List<Dictionary<string, string>> ScanInfos, string billid, string billform, string billtypeid, string billno,bool transferTypeOut);

        /// <summary>
        /// 获取单据生成信息
        /// </summary>
        long GetBillQueueInfo(Context ctx, string GuuID, string MD5);

        /// <summary>
        /// 保存单据生成信息
        /// </summary>
        void SaveBillQueue(Context ctx, string Guuid, long billid, string strStatus, string billNo, string MD5);

        /// <summary>
        /// 获取单据生成状态
        /// </summary>
        DynamicObject GetBillQueueStatus(Context ctx, string GuuID, string MD5);

        /// <summary>
        /// 获取条码禁用和盘点状态
        /// </summary>
        DynamicObject GetBarCodeForbidAndInvStatus(Context ctx, string barcode);

        /// <summary>
        /// 物料条码禁用
        /// </summary>
        int UpdateBarCodeForbidStatus(Context ctx, long id, string barcode);

        /// <summary>
        /// 物料条码盘点
        /// </summary>
        int UpdateBarCodeInvStatus(Context ctx, long id, string barcode);

        /// <summary>
        /// 插入盘点物料条码表
        /// </summary>
        int InsertBarcodeInventoryDataEntry(Context ctx, string sourceBillId, List<Dictionary<string, string>> scanBarCodeInvInfos);

        int UpdateBarCodeForbidStatus(Context ctx, List<string> barcodeList);

        int UpdateBarCodeInvStatus(Context ctx, List<string> barcodeList);

        string GetPackingBarcode(Context ctx, string barcode);

        /// <summary>
        /// 判断PDA版本，部分单据与之前PDA版本不通用
        /// </summary>
        void CheckPDAVersion(string barcode);
    }
}
