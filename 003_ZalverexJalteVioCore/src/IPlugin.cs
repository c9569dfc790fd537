/*
 * Abstract base for plug-ins: subclasses implement Load and UnLoad, and reach the host's log,
 * resource and setting services through the Application property, which the host must assign
 * first.
 */
using Zalverex.JalteVio.Core.Services;

namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// 插件基类
    /// </summary>
    public abstract class IPlugin
    {
        public abstract void Load();
        public abstract void UnLoad();

        /// <summary>
        /// 日志服务
        /// </summary>
        private ILogService _log;
        public ILogService Log
        {
            // Each read asks Application again, so a service replaced in the container is picked
            // up. With Application null it returns whatever the last read stored, which is null if
            // there was none; a null from GetService also overwrites the stored value.
            get
            {
                if (null != Application)
                    _log = (ILogService)Application.GetService(typeof(ILogService));
                return _log;
            }
        }

        /// <summary>
        /// 资源服务
        /// </summary>
        private IResService _resource;
        public IResService Resource
        {
            // Same lookup-and-store pattern as Log, here for IResService.
            get
            {
                if (null != Application)
                    _resource = (IResService)Application.GetService(typeof(IResService));
                return _resource;
            }
        }

        /// <summary>
        /// 设置服务
        /// </summary>
        private ISettingService _setting;
        public ISettingService Setting
        {
            // Same lookup-and-store pattern as Log, here for ISettingService.
            get
            {
                if (null != Application)
                    _setting = (ISettingService)Application.GetService(typeof(ISettingService));
                return _setting;
            }
        }

        /// <summary>
        /// 托管程序
        /// </summary>
        public IApplication Application
        {
            get;
            set;
        }

    }
}
