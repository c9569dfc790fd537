/*
 * Plain data holder for a device's IP address, name and account credentials, with no behavior.
 */
namespace Zalverex.QCamera.Q100WHelper
{
    public class Q100DeviceInfo
    {
        public string ipAddress { get; set; }
        public string devName { get; set; }
        public string acctnam { get; set; }
        public string acctpwd { get; set; }
    }
}
