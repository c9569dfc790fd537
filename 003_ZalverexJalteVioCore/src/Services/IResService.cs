/*
 * Service contract that looks up strings, icons and images by key.
 */
using System.Drawing;

namespace Zalverex.JalteVio.Core.Services
{
    public interface IResService: IBaseService
    {
        string GetString(string key);
        Icon GetIcon(string key);
        Image GetImage(string key);
    }
}
