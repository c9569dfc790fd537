namespace Zalverex.QClick.Common.DataType
{
    /// <summary>
    /// A function argument and the function's value at that argument.
    /// </summary>
    public class FunctionPoint
    {
        public FunctionPoint(double dArgument, double dValue)
        {
            Argument = dArgument;
            Value = dValue;
        }

        public double Argument { get; set; }
        public double Value { get; set; }
    }
}
