/*
 * Writes C# client source for Web API controllers using reflection and string templates. Generate
 * first collects the actions that carry an HttpGet, HttpPost, HttpDelete or HttpPut attribute. It
 * walks their return and parameter types and gathers model classes whose full names contain listed
 * names into _complexModelTypes. It then writes Models.cs from those types and Clients.cs with one
 * client class per controller. GET actions become methods that sign their query, while POST
 * actions become methods that post one request object as JSON. The collected list lives on the
 * instance and is never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;

namespace PelmeRa.Web.PosApi
{
    public class WebApiClientCodeGenerator
    {
        /// <summary>
        /// Model collection must finish before writing, since GenerateModelsFile reads
        /// _complexModelTypes; both output files are overwritten if they already exist.
        /// </summary>
        public void Generate(string outputDir, List<Type> controllerTypes)
        {
            foreach (var controllerType in controllerTypes)
            {
                var actions = GetActionList(controllerType);
                foreach (var action in actions)
                {
                    LoadComplexModelTypes(action.ReturnType);
                    foreach (var arg in action.GetParameters())
                    {
                        LoadComplexModelTypes(arg.ParameterType);
                    }
                }
            }
            string modelFileName = Path.Combine(outputDir, "Models.cs");
            string clientFileName = Path.Combine(outputDir, "Clients.cs");
            GenerateModelsFile(modelFileName);
            GenerateClientsFile(clientFileName, controllerTypes);
        }
        /// <summary>
        /// Class names come from Type.Name alone, so the collected types need distinct simple
        /// names; property types are written through GetFriendlyTypeName.
        /// </summary>
        private void GenerateModelsFile(string fileFullPath)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var modelType in _complexModelTypes)
            {
                StringBuilder propSB = new StringBuilder();
                foreach (var prop in modelType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    string propStr = modelPropTemplate.Replace("{PROP_TYPE}", GetFriendlyTypeName(prop.PropertyType))
                        .Replace("{PROP_NAME}", prop.Name);
                    propSB.AppendLine(propStr);
                }

                string modelStr = modelClassTemplate.Replace("{CLASS_NAME}", modelType.Name)
                    .Replace("{PROPS}", propSB.ToString());

                sb.AppendLine(modelStr);
            }

            // {NOW} is the local time in the current culture's default format.
            string fileContent = modelFileTemplate.Replace("{NOW}", DateTime.Now.ToString())
                .Replace("{MODELS}", sb.ToString());

            File.WriteAllText(fileFullPath, fileContent, Encoding.UTF8);
        }
        private void GenerateClientsFile(string fileFullPath, List<Type> controllerTypes)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var controllerType in controllerTypes)
            {
                sb.Append(BuildClientClassCode(controllerType));
            }

            string fileContent = clientFileTemplate.Replace("{NOW}", DateTime.Now.ToString())
                .Replace("{CLIENTS}", sb.ToString());

            File.WriteAllText(fileFullPath, fileContent, Encoding.UTF8);
        }
        private string BuildClientClassCode(Type controllerType)
        {
            // Replace removes every occurrence of Controller, so OrderController gives Order.
            string controllerName = controllerType.Name.Replace("Controller", "");
            StringBuilder sb = new StringBuilder();
            var actionList = GetActionList(controllerType);

            foreach (var action in actionList)
            {
                var attrs = action.GetCustomAttributes(false);
                List<string> httpMethods = new List<string>()
                {
                    "HttpGet",
                    "HttpPost",
                    "HttpDelete",
                    "HttpPut",
                };
                // GetActionList guarantees a matching attribute, so FirstOrDefault is not null
                // here. The first matching attribute decides, and HttpDelete or HttpPut actions
                // get no client method.
                switch (attrs.FirstOrDefault(i => httpMethods.Contains(i.GetType().Name.Replace("Attribute", ""))).GetType().Name.Replace("Attribute", ""))
                {
                    case "HttpGet":

                        sb.Append(BuildGetMethodCode(action));
                        break;
                    case "HttpPost":

                        sb.Append(BuildPostMethodCode(action));
                        break;
                }
            }

            // The template's {{METHODS} is an opening brace followed by the {METHODS} token, so
            // that brace survives the replacement and starts the class body.
            return clientClassTemplate.Replace("{QUOTATION}", "\"")
                .Replace("{CONTROLLER_NAME}", controllerName)
                .Replace("{METHODS}", sb.ToString());
        }
        /// <summary>
        /// Returns the ClientTimeoutAttribute seconds, or 30 when the method has none; the
        /// templates multiply the value by 1000 to get milliseconds.
        /// </summary>
        private int GetTimeoutByMethod(MethodInfo methodInfo)
        {
            object[] attrs = methodInfo.GetCustomAttributes(typeof(Web.PosApi.Framework.ClientTimeoutAttribute), false);
            if (attrs.Length == 0)
            {
                return 30;
            }
            else
            {
                var attr = attrs[0] as Web.PosApi.Framework.ClientTimeoutAttribute;
                return attr.Seconds;
            }
        }
        /// <summary>
        /// Builds a GET client method whose parameters mirror the action's; it signs the unescaped
        /// values and puts escaped values in the URL.
        /// </summary>
        private string BuildGetMethodCode(MethodInfo methodInfo)
        {
            string returnTypeName = GetFriendlyTypeName(methodInfo.ReturnType);
            string actionName = methodInfo.Name;
            int timeout = GetTimeoutByMethod(methodInfo);
            ParameterInfo[] argList = methodInfo.GetParameters();

            List<string> paraList = new List<string>();
            foreach (var para in argList)
            {
                string paraTypeName = GetFriendlyTypeName(para.ParameterType);
                string useDefault = string.Empty;
                // DefaultValue is DBNull for parameters without a default. Only string, numeric
                // and bool defaults are carried over: bool true becomes = true, and string x
                // becomes = "x".
                if (para.DefaultValue != System.DBNull.Value)
                {
                    string defaultValue;
                    switch (para.ParameterType.Name)
                    {
                        case "String":
                            defaultValue = string.Format("\"{0}\"", para.DefaultValue);
                            break;
                        case "Int32":
                        case "Int64":
                        case "Single":
                        case "Double":
                        case "Decimal":
                            defaultValue = para.DefaultValue.ToString();
                            break;
                        case "Boolean":
                            defaultValue = para.DefaultValue.ToString().ToLower();
                            break;
                        default:
                            defaultValue = string.Empty;
                            break;
                    }

                    if (!string.IsNullOrEmpty(defaultValue))
                    {
                        useDefault = string.Format(" = {0}", defaultValue);
                    }
                }

                paraList.Add(string.Format("{0} {1}{2}", paraTypeName, para.Name, useDefault));
            }
            string paramList = string.Join(",", paraList);
            int index = 0;
            // index advances inside the lambda as Join enumerates, ending at the parameter count.
            // Placeholders start at {1} because {0} holds the base address in the URL and an empty
            // prefix in the sign text. Example: (int id, string name) gives id={1}&name={2} and
            // leaves index at 2.
            string queryString = string.Join("&", argList.Select(i => { return string.Format("{0}={1}", i.Name, "{" + (index += 1) + "}"); }));
            string queryStringValues = string.Join(", ", argList.Select(i => { return i.Name; }));
            // Each value goes through string.Format first, so any type, including null, becomes
            // text before escaping.
            string urlValues = string.Join(", ", argList.Select(i => { return "Uri.EscapeDataString(string.Format(\"{0}\", " + i.Name + "))"; }));
            // The leading commas let these lists follow a fixed first argument; with no parameters
            // the lists stay empty.
            if (!string.IsNullOrEmpty(urlValues))
            {
                urlValues = "," + urlValues;
            }

            if (!string.IsNullOrEmpty(queryStringValues))
            {
                queryStringValues = "," + queryStringValues;
            }


            var controllerName = methodInfo.DeclaringType.Name.Replace("Controller", "");
            // The sign takes the next placeholder. For (id, name) on Order.Get this gives
            // {0}/posapi/Order/Get?id={1}&name={2}&sign={3}; with no parameters it gives
            // ...Get?&sign={1}.
            var url = @"string.Format(" + "\"{0}/posapi/" + controllerName
                    + "/" + methodInfo.Name
                    + "?" + queryString
                    + "&sign={" + (index + 1) + "}\", baseAddress" + urlValues + ",sign)";

            return getMethodTemplate.Replace("{QUOTATION}", "\"")
                .Replace("{RETURN_TYPE}", returnTypeName)
                .Replace("{ACTION_NAME}", actionName)
                .Replace("{PARAMETER_LIST}", paramList)
                .Replace("{QUERYSTRING}", queryString)
                .Replace("{QUERYSTRING_VALUES}", queryStringValues)
                .Replace("{TIMEOUT_SECONDS}", timeout.ToString())
                .Replace("{URL}", url);
        }
        /// <summary>
        /// Posts the action's first parameter as the JSON body to /posapi/{controller}/{action}
        /// without a sign, and the sign filters skip non-GET requests. POST actions must take at
        /// least one parameter, or the [0] index throws.
        /// </summary>
        private string BuildPostMethodCode(MethodInfo methodInfo)
        {
            var controllerName = methodInfo.DeclaringType.Name.Replace("Controller", "");
            var returnTypeName = GetFriendlyTypeName(methodInfo.ReturnType);
            var actionName = methodInfo.Name;
            int timeout = GetTimeoutByMethod(methodInfo);
            var parameterInfo = methodInfo.GetParameters()[0];
            return postMethodTemplate.Replace("{QUOTATION}", "\"")
                .Replace("{RETURN_TYPE}", returnTypeName)
                .Replace("{CONTROLLER_NAME}", controllerName)
                .Replace("{ACTION_NAME}", actionName)
                .Replace("{TIMEOUT_SECONDS}", timeout.ToString())
                .Replace("{PARAMETER_TYPE}", GetFriendlyTypeName(parameterInfo.ParameterType));
        }
        /// <summary>
        /// Lists the public instance methods declared on the controller itself that carry an
        /// attribute whose type name, without Attribute, is HttpGet, HttpPost, HttpDelete or
        /// HttpPut. The match is by name only, so such attributes from any namespace count; the
        /// object method names are excluded.
        /// </summary>
        private List<MethodInfo> GetActionList(Type controllerType)
        {
            var ignoreList = new List<string>()
            { 
                "ToString",
                "Equals",
                "GetHashCode",
                "GetType"
            };
            return controllerType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m =>
                    {
                        if (ignoreList.Contains(m.Name))
                        {
                            return false;
                        }
                        object[] attrs = m.GetCustomAttributes(false);
                        if (attrs == null || attrs.Length == 0)
                        {
                            return false;
                        }
                        List<string> httpMethods = new List<string>()
                        {
                            "HttpGet",
                            "HttpPost",
                            "HttpDelete",
                            "HttpPut"
                        };
                        for (int i = 0; i < attrs.Length; i++)
                        {
                            string typeName = attrs[i].GetType().Name.Replace("Attribute", "");
                            if (httpMethods.Contains(typeName))
                            {
                                return true;
                            }
                        }
                        return false;
                    }).ToList();
        }
        /// <summary>
        /// Model types collected so far, compared by FullName; LoadComplexModelTypes fills the list
        /// and GenerateModelsFile reads it.
        /// </summary>
        List<Type> _complexModelTypes = new List<Type>();
        private void LoadComplexModelTypes(Type type)
        {
            // Structs, enums and primitives are skipped; string is a class, but its full name
            // matches no listed name.
            if (!type.IsClass)
            {
                return;
            }
            if (_complexModelTypes.Any(i => i.FullName == type.FullName))
            {
                return;
            }
            // The filter is a substring test on FullName, so any namespace containing a listed
            // name passes. A constructed generic also passes when the full name of one of its
            // arguments, which appears inside its own FullName, contains a listed name.
            if (!(new List<string>() {
                "PelmeRa.Web",
                "ElleRio",
                "ElleRio.Upgrade"
            }).Exists(i => type.FullName.Contains(i)))
            {
                return;
            }
            // Generic types are not emitted, but their properties are still walked. Adding a type
            // before walking its properties stops the recursion when a class refers to itself.
            if (!type.IsGenericType)
            {
                _complexModelTypes.Add(type);
            }
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // For generic property types only the type arguments are walked, so a List<Foo>
                // property reaches Foo.
                if (prop.PropertyType.IsGenericType)
                {
                    foreach (var args in prop.PropertyType.GetGenericArguments())
                    {
                        LoadComplexModelTypes(args);
                    }
                }
                else
                {
                    LoadComplexModelTypes(prop.PropertyType);
                }
            }
        }
        /// <summary>
        /// Maps common CLR names to C# keywords and rebuilds generic names without the arity
        /// suffix, recursing into the arguments. For example, List&lt;Int32&gt; gives
        /// List&lt;int&gt; and Dictionary&lt;String,Int64&gt; gives Dictionary&lt;string,long&gt;.
        /// Other types keep their simple Name, without a namespace.
        /// </summary>
        private string GetFriendlyTypeName(Type type)
        {
            if (type.IsGenericType)
            {
                var typeArgs = type.GetGenericArguments();
                var typeArgNames = string.Join(",", typeArgs.Select(i => { return GetFriendlyTypeName(i); }));
                // A generic type's Name ends with a backtick and its arity, as in List`1, and that
                // suffix is cut here.
                var typeName = type.Name.Substring(0, type.Name.IndexOf('`'));
                return string.Format("{0}<{1}>", typeName, typeArgNames);
            }
            else
            {
                switch (type.Name)
                {
                    case "String":
                        return "string";
                    case "Int32":
                        return "int";
                    case "Int64":
                        return "long";
                    case "Decimal":
                        return "decimal";
                    case "Single":
                        return "float";
                    case "Double":
                        return "double";
                    case "Boolean":
                        return "bool";
                    case "Void":
                        return "void";
                    default:
                        return type.Name;
                }
            }
        }

        #region 模板
        /// <summary>
        /// Layout of Models.cs. It declares the ApiResponse&lt;T&gt; wrapper that the generated
        /// clients deserialize into, and {MODELS} receives the model classes.
        /// </summary>
        string modelFileTemplate = @"/*
 * 自动生成的代码，请不要手动修改
 * 生成时间：{NOW}
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Data;

namespace CybeLix
{
    public class ApiResponse<T>
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    public class SyncListResponse<T>
    {
        public List<T> List { get; set; }
        public int MaxFlowId { get; set; }
    }
    
    {MODELS}
}";
        /// <summary>
        /// One generated model class; {PROPS} receives the lines built from modelPropTemplate.
        /// </summary>
        string modelClassTemplate = @"
    public class {CLASS_NAME}
    {
{PROPS}
    }";
        string modelPropTemplate = @"        public {PROP_TYPE} {PROP_NAME} { get; set; }";
        /// <summary>
        /// As in the client class template, {{CLIENTS} yields the namespace's opening brace
        /// followed by the client classes.
        /// </summary>
        string clientFileTemplate = @"/*
 * 自动生成的代码，请不要手动修改
 * 生成时间：{NOW}
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;

namespace CybeLix
{{CLIENTS}
}";
        string clientClassTemplate = @"
    public class {CONTROLLER_NAME}Client
	{{METHODS}
    }
";
        /// <summary>
        /// {QUOTATION} becomes a double quote, which this verbatim string could not hold without
        /// doubling. The sign text is string.Format over an empty prefix and the raw values. The
        /// generated method throws with Message when Code is anything but 10, and it parses floats
        /// as decimal.
        /// </summary>
        string getMethodTemplate = @"
        public {RETURN_TYPE} {ACTION_NAME}({PARAMETER_LIST})
		{
		    string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format({QUOTATION}{0}{QUERYSTRING}{QUOTATION}, {QUOTATION}{QUOTATION}{QUERYSTRING_VALUES}));

			string path = {URL};

			var responseContent = HttpUtility.Get(path,{TIMEOUT_SECONDS} * 1000);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
			var data =  JsonConvert.DeserializeObject<ApiResponse<{RETURN_TYPE}>>(responseContent,settings);
			if (data.Code != 10)
			{
				throw new Exception(data.Message);
			}
			return data.Data;
		}
";
        /// <summary>
        /// POST client method. It sends no sign, deserializes with default settings, and throws on
        /// any Code other than 10, like the GET method.
        /// </summary>
        string postMethodTemplate = @"
        public {RETURN_TYPE} {ACTION_NAME}({PARAMETER_TYPE} request)
		{
		    string baseAddress = ClientGlobal.BaseAddress;
			string path = baseAddress + {QUOTATION}/posapi/{CONTROLLER_NAME}/{ACTION_NAME}{QUOTATION};

			string postContent = JsonConvert.SerializeObject(request);			
            string responseContent = HttpUtility.Post(path,postContent,{TIMEOUT_SECONDS} * 1000);

			var data = JsonConvert.DeserializeObject<ApiResponse<{RETURN_TYPE}>>(responseContent);
			if (data.Code != 10)
			{
				throw new Exception(data.Message);
			}
			return data.Data;
		}
";
        #endregion
    }
}
