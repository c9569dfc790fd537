namespace Zalverex.JalteVio.Core.Services
{
    /// <summary>
    /// Plugins are registered by name, and the name is the key used by every other member.
    /// </summary>
    public interface IPluginService : IBaseService
    {
        /// <summary>
        /// 增加插件
        /// </summary>
        /// <param name="pluginName">插件的名称</param>
        /// <param name="pluginType">插件类型</param>
        /// <param name="Assembly">插件Assembly名称</param>
        /// <param name="pluginDescription">描述</param>
        void AddPlugin(string pluginName, string pluginType, string Assembly, string pluginDescription);

        /// <summary>
        /// 移除插件
        /// </summary>
        /// <param name="pluginName">插件的名称</param>
        void RemovePlugin(string pluginName);

        /// <summary>
        /// 获取所有插件的名称
        /// </summary>
        /// <returns>返回数组</returns>
        string[] GetAllPluginNames();

        /// <summary>
        /// 检测是否包含指定的插件
        /// </summary>
        /// <param name="pluginName">指定的插件名称</param>
        /// <returns>若指定的插件包含在集合中,则返回true,反之,返回false.</returns>
        bool Contains(string pluginName);

        /// <summary>
        /// 加载某个插件
        /// </summary>
        /// <param name="pluginName">插件名称</param>
        /// <returns>成功加载则返回true</returns>
        bool LoadPlugin(string pluginName);

        /// <summary>
        /// 注销插件
        /// </summary>
        /// <param name="pluginName">插件的名称</param>
        /// <returns>成功注销则返回true.失败或插件没有被加载成功,则返回false</returns>
        bool UnLoadPlugin(string pluginName);

        /// <summary>
        /// 获取指定插件的实例对象
        /// </summary>
        /// <param name="pluginName">插件的名称</param>
        /// <returns>返回指定插件的对象</returns>
        IPlugin GetPluginInstance(string pluginName);

        /// <summary>
        /// 加载所有包含的插件
        /// </summary>
        void LoadAllPlugin();
    }
}
