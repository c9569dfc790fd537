/*
 * Common contract of these services: each carries the hosting application it belongs to.
 */
namespace Zalverex.JalteVio.Core.Services
{
    using System.Windows.Forms;
    using Zalverex.JalteVio.Core;

    public interface IBaseService
    {
        IApplication Application { get; set; }
    }
}
