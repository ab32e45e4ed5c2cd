/*
 * Declares validation attributes that are placed on fields to describe client-side rules. The base
 * class carries an optional message; some subclasses also carry a Value, either a string naming
 * another target or an integer minimum length. ValidatorUtil maps each subclass to a rule name and
 * value text.
 */
using System;

namespace VellaVio.Web
{
    /// <summary>
    /// Only fields may carry these attributes, and AllowMultiple is false, so a field holds at most
    /// one of each attribute class; since each subclass declares its own usage, one field can still
    /// combine different validators.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class ValidatorAttribute : Attribute
    {
        private string _Message;

        /// <summary>
        /// The message may be null, as passed by the single-argument constructors of the
        /// subclasses.
        /// </summary>
        public ValidatorAttribute(string message)
        {
            _Message = message;
        }

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

    }

    //相等类型验证
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VEqualToAttribute : ValidatorAttribute
    {
        private string _Value;

        /// <summary>
        /// ValidatorUtil emits Value wrapped in single quotes, e.g. Value "Pwd" becomes
        /// equalTo:'Pwd'.
        /// </summary>
        public VEqualToAttribute(string value, string message)
            : base(message)
        {
            _Value = value;
        }

        public VEqualToAttribute(string value)
            : this(value, null)
        {
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

    }

    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VCompareDateAttribute : ValidatorAttribute
    {
        private string _Value;

        /// <summary>
        /// ValidatorUtil writes Value after a '#' inside single quotes, so Value should not include
        /// the '#' itself; e.g. "Begin" becomes compareDate:'#Begin'.
        /// </summary>
        public VCompareDateAttribute(string value, string message)
            : base(message)
        {
            _Value = value;
        }

        public VCompareDateAttribute(string value)
            : this(value, null)
        {
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

    }

    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VCompareDate2Attribute : ValidatorAttribute
    {
        private string _Value;

        /// <summary>
        /// Same shape as VCompareDateAttribute, but mapped to the compareDate2 rule with the same
        /// '#' prefix.
        /// </summary>
        public VCompareDate2Attribute(string value, string message)
            : base(message)
        {
            _Value = value;
        }

        public VCompareDate2Attribute(string value)
            : this(value, null)
        {
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

    }


    //检查某一组栏位是否必须要有一个填写的情形
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class GroupRequiredAttribute : ValidatorAttribute
    {
        private string _Value;

        /// <summary>
        /// Value is emitted in single quotes without a '#' prefix, e.g. "A" becomes
        /// GroupRequired:'A'.
        /// </summary>
        public GroupRequiredAttribute(string value, string message)
            : base(message)
        {
            _Value = value;
        }

        public GroupRequiredAttribute(string value)
            : this(value, null)
        {
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

    }

    //电子邮件类型验证
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VEmailAttribute : ValidatorAttribute
    {
        /// <summary>
        /// No parameter besides the message; ValidatorUtil always pairs this rule with the value
        /// true.
        /// </summary>
        public VEmailAttribute(string message)
            : base(message)
        {
        }

        public VEmailAttribute()
            : this(null)
        {
        }

    }


    //数字类型验证
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VNumberAttribute : ValidatorAttribute
    {

        /// <summary>
        /// Like the email rule, emitted as number:true when a value is requested.
        /// </summary>
        public VNumberAttribute(string message)
            : base(message)
        {
        }

        public VNumberAttribute()
            : this(null)
        {
        }
    }

    //必填类型验证
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VRequiredAttribute : ValidatorAttribute
    {

        /// <summary>
        /// Emitted as required, or required:true when a value is requested.
        /// </summary>
        public VRequiredAttribute(string message)
            : base(message)
        {
        }

        public VRequiredAttribute()
            : this(null)
        {
        }

    }

    //最小长度验证类型
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    public class VMinLenAttribute : ValidatorAttribute
    {
        private int _Value;

        /// <summary>
        /// Value is emitted as decimal text, e.g. 6 becomes minlength:6.
        /// </summary>
        public VMinLenAttribute(int value, string message)
            : base(message)
        {
            _Value = value;
        }

        public VMinLenAttribute(int value)
            : this(value, null)
        {
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

    }

}
