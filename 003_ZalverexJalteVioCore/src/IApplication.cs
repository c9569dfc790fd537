using System;
using System.ComponentModel.Design;

using Zalverex.JalteVio.Core.Messaging;

namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// Services are registered and looked up through IServiceContainer. Plugins resolve log,
    /// resource and setting services this way.
    /// </summary>
    public interface IApplication : IServiceContainer, IServiceProvider
    {
        /// <summary>
        /// 获取程序安装根路径
        /// </summary>
        string AppPath { get; }

        /// <summary>
        /// 获取插件路径
        /// </summary>
        string PluginPath { get; }

        /// <summary>
        /// 获取全局消息
        /// </summary>
        GeneralMessenger GM { get; }

        /// <summary>
        /// 程序启动
        /// </summary>
        void Startup();

        /// <summary>
        /// 程序退出
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Separate from Shutdown; its behaviour is left to the implementation.
        /// </summary>
        void Close();
    }
}
