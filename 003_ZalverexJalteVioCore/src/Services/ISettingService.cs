/*
 * Settings contract: values read and written by section and key, reads taking a default value.
 */
namespace Zalverex.JalteVio.Core.Services
{
    public interface ISettingService: IBaseService
    {
        string ConfigFile { get; set; }
        string Get(string section, string key, string defaultValue);
        void Set(string section, string key, string value);
    }
}
