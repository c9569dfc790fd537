/*
 * Holds one configuration name with its value; both stay settable after construction and are not
 * checked.
 */
namespace Zalverex.QClick.Common.DataType
{
    /// <summary>
    /// A named configuration value.
    /// </summary>
    public class NameValuePair
    {
        public NameValuePair(string sName, string sValue)
        {
            Name = sName;
            Value = sValue;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
