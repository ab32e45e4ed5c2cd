/*
 * Generates typed client code for the POS Web API by reflecting over this assembly. It collects
 * each type whose name ends in "Controller" and that derives from BaseApiController, which leaves
 * this ApiController-based class out. The collected types are then passed to
 * WebApiClientCodeGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.IO;

namespace PelmeRa.Web.PosApi.Controllers
{
    public class ToolsController : ApiController
    {
        /// <summary>
        /// 生成客户端代码
        /// </summary>
        [HttpGet]
        public string GeneratClientCode()
        {
            // The first target is a client project folder, reached by climbing several parent
            // directories from the application's base directory.
            string path = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.Parent.Parent.Parent.Parent.FullName + "\\Client\\QuanerelNewFx\\BravoVoProjs\\CybeLix";
            var types = this.GetType().Assembly.GetTypes().Where(i => i.Name.EndsWith("Controller")).ToList();

            var types2 = new List<Type>();

            foreach (var type in types)
            {
                if (type.IsSubclassOf(typeof(BaseApiController)))
                {
                    types2.Add(type);
                }
            }
            var generator = new WebApiClientCodeGenerator();
            generator.Generate(path, types2);
            //ApiClient目录必须存在
            string path2 = @"D:\Projects\practices\POSAPITEST\POSAPITEST\ApiClient";
            // The second target folder is written to only if it already exists.
            if (Directory.Exists(path2))
            {
                generator.Generate(path2, types2);
            }
            return "生成成功！";
        }
    }
}
