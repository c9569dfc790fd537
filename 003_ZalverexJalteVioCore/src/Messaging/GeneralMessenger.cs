namespace Zalverex.JalteVio.Core.Messaging
{
    /// <summary>
    /// 基于Object的消息收发器
    /// (备注:如果采用自定义对象做Message，请采用TypeMessenger，因为底层坐了类型处理的优化)
    /// </summary>
    public class GeneralMessenger : Messenger<object>
    {
    }
}
