/*
 * Static helpers for ASP.NET Web Forms pages. They read attributes and wire clicks across button
 * types, bind list controls, inject client-side script into onclick attributes and give buttons
 * image backgrounds. They also add stylesheet links and check text length in GB2312 bytes. Several
 * helpers take a general Control and branch on its runtime type, either throwing or doing nothing
 * for unsupported types depending on the method. The script helpers build JavaScript by string
 * formatting, so message, hint and condition text is inserted exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace GalvaVio.Web
{
    /// <summary>
    /// 泛化的Web控件的操作
    /// </summary>
    public class WebUI
    {
        /// <summary>
        /// The control must be an HtmlControl or a WebControl. For anything else the second cast
        /// yields null and reading Attributes throws NullReferenceException.
        /// </summary>
        public static AttributeCollection GetAttrs(Control c)
        {
            if (c is HtmlControl) return (c as HtmlControl).Attributes;
            else return (c as WebControl).Attributes;
        }
        /// <summary>
        /// Lets a caller supply the data source and both field names in one object for the adapter
        /// overloads of BindList and BindListBox.
        /// </summary>
        public interface IListAdapter
        {
            string GetTextField();
            string GetValueField();
            object GetItems();
        }

        #region button

        /// <summary>
        /// Each button type needs its own branch because the casts expose different event types
        /// (ImageButton raises ImageClickEventHandler). The sender and event arguments are
        /// discarded, and the action runs on every click. Any other control type throws.
        /// </summary>
        internal static void AddClickHandler(Control c, Action click)
        {
            if (c is Button) (c as Button).Click += (s, e) => click();
            else if (c is LinkButton) (c as LinkButton).Click += (s, e) => click();
            else if(c is ImageButton) (c as ImageButton).Click += (s, e) => click();
            else throw new Exception("Not Button!");
        }

        /// <summary>
        /// A plain Button is not accepted and throws like any other type. The assignment replaces
        /// any earlier client script.
        /// </summary>
        internal static void AddClientClick(WebControl c, string click)
        {
            if (c is LinkButton) (c as LinkButton).OnClientClick = click;
            else if(c is ImageButton) (c as ImageButton).OnClientClick = click;
            else throw new Exception("Not Button!");
        }

        internal static string GetPageName(Page p)
        {
            return Common.GetFirstWord(p.GetType().Name, '_');
        }
        #endregion button

        #region Binding

        /// <summary>
        /// 找到Cell中的列表控件
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns>列表控件</returns>
        public static ListControl FindList(TableCell cell)
        {
            // Only direct children of the cell are searched, and the first ListControl found is
            // returned; the result is null when there is none.
            ListControl ctl = null;

            foreach (Control c in cell.Controls)
            {
                if (c is ListControl)
                {
                    ctl = c as ListControl;
                    break;
                }
            }
            return ctl;
        }

        public static void BindList(ListControl selector, IList listSource, string valueField, string textField)
        {
            // The source and field names are set before DataBind, which reads them when it builds
            // the items.
            selector.DataSource = listSource;
            selector.DataValueField = valueField;
            selector.DataTextField = textField;
            selector.DataBind();
        }

        public static bool IsCachedList(Object list,string valueField, string textField)
        {
            // For a ListControl, sets the field names and reports false; any other object is left
            // untouched and reported as true.
            if (list is ListControl)
            {
                (list as ListControl).DataValueField = valueField;
                (list as ListControl).DataTextField = textField;
                return false;
            }
            else return true;
        }

        public static void BindList(Object listView, IList list)
        {
            // Objects that are not ListControls are ignored without error.
            if (listView is ListControl)
            {
                (listView as ListControl).DataSource = list;
                (listView as ListControl).DataBind();
            }
        }

        public static void BindList(ListControl listControl, IListAdapter listAdapter)
        {
            // Same steps as the BindList overload with explicit fields, but all three values come
            // from the adapter.
            listControl.DataSource = listAdapter.GetItems();
            listControl.DataValueField = listAdapter.GetValueField();
            listControl.DataTextField = listAdapter.GetTextField();
            listControl.DataBind();
        }

        public static void BindListBox(ListBox listBox, IListAdapter listAdapter)
        {
            // Identical to the adapter overload of BindList, typed to ListBox.
            listBox.DataSource = listAdapter.GetItems();
            listBox.DataValueField = listAdapter.GetValueField();
            listBox.DataTextField = listAdapter.GetTextField();
            listBox.DataBind();
 
        }

        /// <summary>
        /// 在一个列表项的最顶端插入一项
        /// </summary>
        /// <param name="c">列表控件</param>
        /// <param name="aname">项目名称</param>
        /// <param name="avalue">项目值</param>
        public static void ListTop(ListControl c, string aname, int avalue)
        {
            ListItem t = new ListItem();
            t.Value = avalue.ToString();
            t.Text = aname;
            // The item goes in at position 0. DataBind rebuilds the Items collection unless
            // AppendDataBoundItems is set, so call this after binding.
            c.Items.Insert(0,t);
        }

        /// <summary>
        /// 在一个列表项的最顶端插入一个 ------
        /// </summary>
        /// <param name="c"></param>
        public static void ListTop(ListControl c)
        {
            // Inserts "----" with value "0".
            ListTop(c, "----", 0);
        }
        #endregion Binding

        #region control helper

        /// <summary>
        /// 给控件增加一个需要确认的属性，用于附加信息
        /// </summary>
        /// <param name="control"></param>
        /// <param name="message"></param>
        public static void Confirm(Control control,string aevent, string message)
        {
            var c = (control as System.Web.UI.WebControls.WebControl);
            // The script first checks a hasConfirmed attribute on the control; when it is true,
            // the handler returns true and the click goes ahead. Otherwise it calls confirm with
            // the message and a callback, then returns false. The callback sets hasConfirmed and
            // clicks the control again, and that second click passes the check. The message sits
            // inside single quotes as written, and the control must be a WebControl.
            c.Attributes.Add(aevent, string.Format("if($('#{1}').attr('hasConfirmed')==true||$('#{1}').attr('hasConfirmed')=='true') return true; else confirm('{0}',function(){{    $('#{1}').attr('hasConfirmed',true);$('#{1}').click();}},null,null,false,$('#{1}'));return false;",message, control.ClientID));
        }

        /// <summary>
        /// Every listed control gets the same Enabled value; an empty list does nothing.
        /// </summary>
        public static void SetControlEnabled(bool enbaled, params WebControl[] list)
        {
            foreach(WebControl w in list)
                w.Enabled = enbaled;
        }
        #endregion control helper

        #region Web按钮的美化

        /// <summary>
        /// 将LinkButton控件的onclick事件脚本重新编写
        /// 一般用于自定义确认对话框
        /// </summary>
        /// <param name="btn">服务器端LinkButton控件</param>
        /// <param name="script">脚本</param>
        public static void FixLinkButton(LinkButton btn, string script)
        {
            // The prefix runs before the caller's script and points the link's href at
            // javascript:void(0). Following the link afterwards therefore no longer runs the
            // postback that a LinkButton renders in its href. The whole OnClientClick value is
            // replaced.
            string newscript = 
                     string.Format("document.getElementById('{0}').href = 'javascript:void(0);';", btn.ClientID)
                     + script;
            btn.OnClientClick = newscript;
        }


        public static void FixImageButton(ImageButton btn,string script)
        {
            // Same prefix and replacement as FixLinkButton, built from the image button's client
            // ID.
            string newscript = 
                     string.Format("document.getElementById('{0}').href = 'javascript:void(0);';", btn.ClientID)
                     + script;
            btn.OnClientClick = newscript;
        }

        public static void FixWebButton(Control btn, string script)
        {
            // An HtmlInputButton gets the script as its onclick attribute, without the href
            // prefix; controls of any other type are left unchanged.
            if(btn is LinkButton)  FixLinkButton(btn as LinkButton, script);
            else if (btn is ImageButton) FixImageButton(btn as ImageButton, script);
            else if (btn is HtmlInputButton)
            {
                (btn as HtmlInputButton).Attributes["onclick"] = script;
            }
        }

        #endregion Web按钮的美化

        #region 美化

        public static void FillLinkButton(LinkButton linkBtn,string imgName, string width = "64px", string heigh = "25px")
        {
            // View state is switched off for the button, and its text is cleared so only the
            // background image shows.
            linkBtn.EnableViewState = false;
            string image_url = HttpContext.Current.Request.ApplicationPath + "/Res/Quanerel/Images/"+imgName;
            linkBtn.Text = "";
            // Each dimension is removed before it is added, so the new width and height replace
            // any earlier values.
            linkBtn.Style.Remove("Width");
            linkBtn.Style.Remove("Height");
            linkBtn.Style.Add("Width", width);
            linkBtn.Style.Add("Height", heigh);
            if (linkBtn.Enabled)
            {

                // imgName is a stem without extension. For "save", the URLs become save-blue.gif,
                // save-yellow.gif and save-gray.gif under /Res/Quanerel/Images/.
                linkBtn.Style.Add("background-image", string.Format("url({0})", image_url + "-blue.gif"));
                GetAttrs(linkBtn).Add("onmouseover", string.Format("this.style.backgroundImage='url({0})'", image_url + "-yellow.gif"));
                GetAttrs(linkBtn).Add("onmouseout", string.Format("this.style.backgroundImage='url({0})'", image_url + "-blue.gif"));

            }
            else
            {

                // When the button is disabled, the starting image is the gray one; the mouse-over
                // and mouse-out handlers match the enabled branch.
                linkBtn.Style.Add("background-image", string.Format("url({0})", image_url + "-gray.gif"));
                GetAttrs(linkBtn).Add("onmouseover", string.Format("this.style.backgroundImage='url({0})'", image_url + "-yellow.gif"));
                GetAttrs(linkBtn).Add("onmouseout", string.Format("this.style.backgroundImage='url({0})'", image_url + "-blue.gif"));
            }

        }

        public static void FillImageButton(ImageButton btn, string imgName, string width = "64px", string heigh = "25px")
        {
            // Unlike FillLinkButton, the images come from the skin.blue subfolder and are swapped
            // through the element's src rather than a CSS background. For "save", the starting
            // image is .../skin.blue/save-blue.gif.
            string image_url = HttpContext.Current.Request.ApplicationPath + "/Res/Quanerel/Images/skin.blue/"+imgName;
            btn.Style.Remove("Width");
            btn.Style.Remove("Height");
            btn.Style.Add("Width", width);
            btn.Style.Add("Height", heigh);
            if (btn.Enabled)
            {
                btn.ImageUrl = image_url + "-blue.gif";
                GetAttrs(btn).Add("onmouseover", string.Format("this.src='{0}'", image_url + "-yellow.gif"));
                GetAttrs(btn).Add("onmouseout", string.Format("this.src='{0}'", image_url + "-blue.gif"));
            }
            else
            {
                btn.ImageUrl = image_url + "-gray.gif";
                GetAttrs(btn).Add("onmouseover", string.Format("this.src='{0}'", image_url + "-yellow.gif"));
                GetAttrs(btn).Add("onmouseout", string.Format("this.src='{0}'", image_url + "-blue.gif"));
            }

        }

        public static void FillWebButton(WebControl btn, string imgName, string width = "64px", string heigh = "25px" )
        {
            // Controls of other types are left unchanged.
            if (btn is ImageButton)
                FillImageButton(btn as ImageButton, imgName, width, heigh);
            else if (btn is LinkButton)
                FillLinkButton(btn as LinkButton, imgName, width, heigh);

        }

        /// <summary>
        /// 去掉控件中TextBox的常用meta属性
        /// </summary>
        /// <param name="container">容器控件</param>
        public static void RemoveTextBoxEvents(System.Web.UI.Control container)
        {
            // Walks the whole control tree depth first, because the recursive call runs for every
            // child whether or not it is a TextBox.
            foreach (System.Web.UI.Control c in container.Controls)
            {
                if (c is TextBox)
                {
                    // Only read-only or disabled text boxes lose their onfocus and onblur
                    // attributes; editable ones keep them.
                    if ((c as TextBox).ReadOnly || !(c as TextBox).Enabled)
                    {
                        (c as TextBox).Attributes.Remove("onfocus");
                        (c as TextBox).Attributes.Remove("onblur");

                    }
                }
                RemoveTextBoxEvents(c);
            }
        }

        #endregion 美化

        #region Javascript
        /// <summary>
        /// 将执行对话框判断条件的js脚本写进Control的onclick属性
        /// 用if-else的方法写的js，对话框不提交postback
        /// </summary>
        /// <param name="cLaunch"></param>
        /// <param name="hint"></param>
        /// <param name="condition"></param>
        public static void PackJsConditionForDialog(Control cLaunch, string hint, string condition)
        {
            // The existing onclick is wrapped in braces so it runs as one block in the else
            // branch. With onclick "go();", condition "x==''" and hint "Empty", the result is "if
            // (x=='') alert('Empty'); else {go();}". Calling this twice nests the earlier wrapping
            // inside the new else block.
            string s = "{" + GetAttrs(cLaunch)["onclick"] + "}";

            GetAttrs(cLaunch)["onclick"]
                = string.Format("if ({0}) alert('{1}'); else {2}", condition, hint, s);
        }

        public static void PackJsConditionForDialogNotPostBack(Control cLaunch, string hint, string condition)
        {
            string s = "{" + GetAttrs(cLaunch)["onclick"] + "}";

            // Arguments 3 and 4 supply literal braces, so the same inputs as above give "if
            // (x==''){ alert('Empty');return false; } else {go();}". The return false cancels the
            // click's default action when the condition holds.
            string scrp = string.Format("if ({0}){3} alert('{1}');return false; {4} else {2}", condition, hint, s, "{", "}");
             
             GetAttrs(cLaunch)["onclick"] =scrp;
        }
        #endregion Javascript
        public static ImageButton AddSelImage()
        {
            ImageButton btn = new ImageButton();
            // The image path is relative to the current page's URL, not to the application root.
            btn.ImageUrl = "../images/Select.gif";
            btn.Width = Unit.Pixel(16);
            btn.Height = Unit.Pixel(15);
            return btn;
        }
        public static TextBox AddTextBox(int width)
        {
            TextBox tb = new TextBox();
            tb.CssClass = "SearchInput";
            tb.Width = Unit.Pixel(width);
            return tb;
        }
        /// <summary>
        /// Produces the same text box as AddTextBox(70).
        /// </summary>
        public static TextBox AddDateInput()
        {
            TextBox tb = new TextBox();
            tb.CssClass = "SearchInput";
            tb.Width = Unit.Pixel(70);
            return tb;
        }
        
        /// <summary>
        /// 像页面Header注册CSS资源
        /// 此函数已经要求本地定义的CSS，必需要有非法xml字符的转换，比如 ‘点’ 要转换为 ‘_’
        /// </summary>
        /// <param name="page">要注册的页面</param>
        /// <param name="cssResource">CSS路径</param>
        public static void RegisterClientCSSResource(Page page, string cssResource)
        {
            if (string.IsNullOrEmpty(cssResource)) return;
            string controlId;
            // A page without a server-side head element has a null Header, and both CSS helpers
            // throw NotSupportedException for it.
            if (page.Header != null)
            {
                // Duplicates are detected by control ID: "App.css" becomes "App_css", and if a
                // header child already has that ID, nothing is added.
                controlId = cssResource.Replace('.', '_');
                IEnumerator enumerator = page.Header.Controls.GetEnumerator();
                while (enumerator.MoveNext())
                    if (((System.Web.UI.Control)enumerator.Current).ID == controlId) return;

                // GetWebResourceUrl builds the URL for an embedded resource looked up through the
                // page's runtime type.
                string httpPath = page.ClientScript.GetWebResourceUrl(page.GetType(), cssResource);

                HtmlLink lnk = new HtmlLink();
                lnk.Href = httpPath;
                lnk.Attributes.Add("type", "text/css");
                lnk.Attributes.Add("rel", "stylesheet");

                // The link is added to the page's own control collection.
                page.Controls.Add(lnk);
            }
            else throw new NotSupportedException("页面没有Header对象");
        }

        public static void RegisterCssLink(Page page, string url)
        {
            // There is no duplicate check here, so each call adds another link element.
            if (page.Header != null)
            {
                HtmlLink lnk = new HtmlLink();
                lnk.Href = url;
                lnk.Attributes.Add("type", "text/css");
                lnk.Attributes.Add("rel", "stylesheet");
                page.Controls.Add(lnk);
            }
            else throw new NotSupportedException("页面没有Header对象");
        }

        public static Literal AddLiteral(string text)
        {
            Literal l = new Literal();
            l.Text = text;
            return l;
        }
        
        /// <summary>
        /// 得到应用的绝对根目录
        /// 如：c:\inetpub\wwwroot\xxx...
        /// </summary>
        /// <returns></returns>
        public static string GetAppAbsoluteRoot()
        {
            // Maps the application's virtual root to its physical folder.
            return HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath);
        }

        /// <summary>
        /// 验证文本框中的内容长度
        /// </summary>
        /// <param name="txt">检验文本框</param>
        /// <returns>超出返回false 否则返回 true</returns>
        public static bool LenValidate(TextBox txt)
        {
            // Length is counted in GB2312 bytes, so a Chinese character counts 2 and an ASCII
            // character counts 1. For example, "ab中文" is 6 bytes and fails a MaxLength of 5.
            int LenOfTX = System.Text.Encoding.GetEncoding("gb2312").GetBytes(Common.VarToStr(txt.Text)).Length;
            // A MaxLength of 0 or less means no limit, and the text always passes.
            if (txt.MaxLength > 0)
            {
                if (LenOfTX > txt.MaxLength)
                {
                    return false; 
                }
            }

            return true;
        }

        /// <summary>
        /// 验证字符串长度
        /// </summary>
        /// <param name="txt">检验的字符串</param>
        /// <param name="length">长度限制</param>
        /// <returns>超出返回false 否则返回 true</returns>
        public static bool LenValidate(string txt, int length)
        {
            // Same byte count as the TextBox overload, but the limit always applies, so a length
            // of 0 accepts only text that encodes to zero bytes.
            int LenOfTX = System.Text.Encoding.GetEncoding("gb2312").GetBytes(Common.VarToStr(txt)).Length;
            if (LenOfTX > length)
            {
                return false;
            }
            return true;
        }
    }

}
