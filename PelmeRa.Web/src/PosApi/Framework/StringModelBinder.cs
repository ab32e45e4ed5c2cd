/*
 * Binds string action parameters so that missing, null or empty values become an empty string
 * instead of null. The provider returns this binder for every model type, and the binder declines
 * any type other than string.
 */
using System;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.ModelBinding;

namespace PelmeRa.Web.PosApi.Framework
{
    public class StringModelBinderProvider : ModelBinderProvider
    {
        #region IModelBinderProvider Members

        public override IModelBinder GetBinder(System.Web.Http.HttpConfiguration configuration, Type modelType)
        {
            return new StringModelBinder();
        }

        #endregion
    }

    public class StringModelBinder : IModelBinder
    {
        #region IModelBinder Members

        public bool BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            if (bindingContext.ModelType != typeof(string))
            {
                return false;
            }

            var val = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);

            // Example: both ?name= and a request with no name parameter bind name as an empty
            // string.
            if (val == null || val.RawValue == null || val.RawValue.ToString() == "")
            {
                bindingContext.Model = string.Empty;
            }
            else
            {
                bindingContext.Model = val.RawValue;
            }

            return true;
        }

        #endregion
    }
}
