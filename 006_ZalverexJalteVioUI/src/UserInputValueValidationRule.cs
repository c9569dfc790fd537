/*
 * A WPF binding validation rule that accepts only whole numbers within an inclusive Min to Max
 * range and returns a failure message otherwise.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Zalverex.JalteVio.UI
{
    public class UserInputValueValidationRule : ValidationRule
    {


        /// <summary>
        /// Min defaults to 0 and Max to int.MaxValue, so without settings any non-negative integer
        /// passes.
        /// </summary>
        private int _min;
        private int _max = int.MaxValue;
        private TextBox _targetObject = null;
        private string _name = string.Empty;

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public TextBox TargetObject
        {
            get { return _targetObject; }
            set { _targetObject = value; }
        }

        public string TName
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Checks run in order: empty or whitespace, then integer parsing, then range; the
        /// cultureInfo argument is not used. With Min 1 and Max 60, "60" passes, "61" fails the
        /// range check, and "2.5" fails parsing.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return new ValidationResult(false, "The thickness can't be empty.");
            }

            int number = 0;
            if (!int.TryParse(value.ToString(), out number))
            {
                return new ValidationResult(false, string.Format("{0} must contain an integer value.", this.TName));
            }

            if (number < Min || number > Max)
            {
                return new ValidationResult(false, string.Format("{0} must be between {1} and {2}.", this.TName, Min, Max));
            }

            return new ValidationResult(true, null);
        }
    }
}
