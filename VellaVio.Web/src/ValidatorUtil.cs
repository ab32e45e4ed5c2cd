/*
 * Converts a validator attribute into the text of a client-side rule: either the rule name alone
 * or "name:value".
 */
namespace VellaVio.Web
{
    public class ValidatorUtil
    {
        /// <summary>
        /// The type checks run in order and the first match wins; an attribute of none of the
        /// listed types leaves both strings null, so withValue true returns just ":" and false
        /// returns null.
        /// </summary>
        internal static string GetValidatorType(ValidatorAttribute a, bool withValue)
        {
            string validatorType = null;
            string value = null;
            if (a is VRequiredAttribute)
            {
                validatorType = "required";
                if (withValue)
                    value = "true";
            }
            else if (a is VMinLenAttribute)
            {
                validatorType = "minlength";
                value = (a as VMinLenAttribute).Value.ToString();
            }
            else if (a is VEmailAttribute)
            {
                validatorType = "email";
                value = "true";
            }
            else if (a is VNumberAttribute)
            {
                validatorType = "number";
                value = "true";
            }
            else if (a is VEqualToAttribute)
            {
                validatorType = "equalTo";
                // Value is inserted between quotes as is, with no escaping.
                value = "'" + (a as VEqualToAttribute).Value + "'";
            }
            else if (a is VCompareDateAttribute)
            {
                validatorType = "compareDate";
                value = "'#" + (a as VCompareDateAttribute).Value + "'";
            }
            else if (a is VCompareDate2Attribute)
            {
                validatorType = "compareDate2";
                value = "'#" + (a as VCompareDate2Attribute).Value + "'";
            }
            else if (a is GroupRequiredAttribute)
            {
                validatorType = "GroupRequired";
                value = "'" + (a as GroupRequiredAttribute).Value + "'";
            }

            // Only this branch uses value, e.g. VMinLenAttribute(6) gives "minlength:6" here and
            // "minlength" when withValue is false.
            if (withValue)
                return validatorType + ":" + value;

            return validatorType;
        }
    }
}
