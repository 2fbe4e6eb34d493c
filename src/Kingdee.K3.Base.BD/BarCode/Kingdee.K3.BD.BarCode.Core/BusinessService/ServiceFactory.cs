/*
 * Resolves the barcode service interfaces to implementation types through one shared
 * ServicesContainer, keyed by each interface's assembly-qualified name. Both lookup methods
 * register the mappings on first use. GetService also passes the context's server URL and throws
 * if the context is null or nothing resolves; GetLocalService passes an empty string and returns
 * the container's result unchecked. Callers release services through CloseService.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.ServiceArgs;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.K3.BD.BarCode.Contracts;
using System;
using System.Runtime.CompilerServices;
using Kingdee.BOS.Cache;

namespace Kingdee.K3.BD.BarCode.Contracts
{
    /// <summary>
	/// 服务工厂创建类
	/// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// Null until RegisterService runs, so code that reads this public field before any Get
        /// call sees null.
        /// </summary>
        public static ServicesContainer _mapServer;

        /// <summary>
        /// Volatile so that the unlocked checks in the Get methods see the value RegisterService
        /// writes; it is cleared only after all five mappings are added.
        /// </summary>
        private static volatile bool notRegistered = true;

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx">上下文</param>
        /// <returns>服务对象</returns>
        public static T GetService<T>(Context ctx)
        {
            //直接用url做标识
            return GetService<T>(ctx, ctx?.ServerUrl);
        }

        public static T GetLocalService<T>()
        {
            //缓存服务对象容器
            if (notRegistered)
            {
                RegisterService();
            }
            // Unlike GetService, the second key is an empty string rather than the context's
            // ServerUrl.
            return _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx">上下文</param>
        /// <param name="url">服务地址</param>
        /// <returns>服务对象</returns>
        private static T GetService<T>(Context ctx, string url)
        {
            //校验
            if (ctx == null)
            {
                // The context is checked before registration, so a null context never triggers it.
                throw new Exception("{ctx == null}");
            }

            T instance;

            //缓存服务对象容器
            if (notRegistered)
            {
                RegisterService();
            }

            instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            // A null lookup result becomes a KDException here rather than reaching the caller.
            if (instance == null)
                throw new KDException("???", "instance==null");
            return instance;
        }

        /// <summary>
        /// 关闭服务（被约定为在finally中使用）
        /// </summary>
        /// <param name="service">服务</param>
        public static void CloseService(object service)
        {
            // Null and non-disposable services fall through without any action.
            var disposable = service as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// 注册服务
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void RegisterService()
        {
            // Checked again under the type-wide lock taken by Synchronized, so concurrent first
            // callers that all saw true build the container only once.
            if (notRegistered)
            {
                // Each value is a "type name, assembly name" string for that interface's
                // implementation.
                _mapServer = new ServicesContainer();
                //条码服务
                _mapServer.Add(typeof(IBarCodeScanService).AssemblyQualifiedName, "Kingdee.K3.BD.BarCode.App.Core.BarCodeScanService,Kingdee.K3.BD.BarCode.App.Core");
                _mapServer.Add(typeof(IBarCodeExplainService).AssemblyQualifiedName, "Kingdee.K3.BD.BarCode.App.Core.BarCodeExplainService,Kingdee.K3.BD.BarCode.App.Core");
                _mapServer.Add(typeof(IBarCodeCommonService).AssemblyQualifiedName, "Kingdee.K3.BD.BarCode.App.Core.BarCodeCommonService,Kingdee.K3.BD.BarCode.App.Core");
                _mapServer.Add(typeof(IBarCodeCreateService).AssemblyQualifiedName, "Kingdee.K3.BD.BarCode.App.Core.BarCodeCreateService,Kingdee.K3.BD.BarCode.App.Core");
                _mapServer.Add(typeof(IBarCodePrintService).AssemblyQualifiedName, "Kingdee.K3.BD.BarCode.App.Core.BarCodePrintService,Kingdee.K3.BD.BarCode.App.Core");
                notRegistered = false;
            }
        }

        public static IBarCodeCommonService GetCommonService(Context ctx)
        {
            return GetService<IBarCodeCommonService>(ctx);
        }

    }
}
